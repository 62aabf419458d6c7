/*
 * Declares the callback signature for reporting download progress through a
 * DownloadFileProgressEventArgs.
 */
using System.IO.Compression;

namespace Updater {
    public delegate void DownloadFileProgressHandler(DownloadFileProgressEventArgs e);
}
