/*
 * Carries the running and total byte counts for a download progress report.
 */
using System;

namespace Updater
{
    public class DownloadFileProgressEventArgs : EventArgs
    {
        public long RunningByteTotal { get; set; }
        public long ByteTotal        { get; set; }      
    }
}
