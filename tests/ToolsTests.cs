/*
 * Tests the static Tools downloader against the FTP fixture. Tools keeps its paths, URL and events
 * in static members, so the constructor points resFileName and ProxyFileName at new temporary
 * paths before each test. Each test also removes its handlers in a finally block, so that later
 * tests do not receive their events.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Updater.Tests
{
    public class ToolsTests : IClassFixture<FtpServer>
    {
        private readonly FtpServer server;

        public ToolsTests(FtpServer server)
        {
            this.server = server;
            Tools.resFileName = Path.Combine(FtpServer.TempFolder(), "update.zip");
            Tools.ProxyFileName = Path.Combine(FtpServer.TempFolder(), "ProxyParams.xml");
        }

        [Fact]
        public void CancelDownloadStopsTheDownloadAndDeletesThePartialFile()
        {
            // 4 MiB of zeros keeps the download running long enough for the cancel to arrive part
            // way through.
            File.WriteAllBytes(Path.Combine(server.Folder, "big.zip"), new byte[4 * 1024 * 1024]);
            Tools.dloadURL = server.Url("big.zip");
            var started = new ManualResetEventSlim();
            var done = new ManualResetEventSlim();
            int events = 0;
            bool shown = false;
            // the progress is shown on the thread that cancels, as the form does
            var form = new Control();
            // Creating the control gives it a handle, which BeginInvoke needs.
            form.CreateControl();
            DownloadFileProgressHandler hold = e =>
            {
                events++;
                started.Set();
                // The handler blocks for up to 10 s until the control's thread runs an empty
                // delegate, and shown records whether it did.
                shown = form.BeginInvoke(new Action(() => { })).AsyncWaitHandle.WaitOne(10000);
            };
            Tools.ReturnResult finished = () => done.Set();
            Tools.DownloadProgress += hold;
            Tools.PubEvent += finished;
            try
            {
                Tools.StartDownload();
                Assert.True(started.Wait(30000));
                Tools.CancelDownload();
                Assert.True(done.Wait(30000));
            }
            finally
            {
                Tools.DownloadProgress -= hold;
                Tools.PubEvent -= finished;
            }

            Assert.Equal("User cancelled", Tools.GetFileFromFTPResult);
            // Only one progress event may arrive, so no progress may be raised after the cancel.
            Assert.Equal(1, events);
            Assert.True(shown);
            // The partly downloaded file must be deleted after cancelling.
            Assert.False(File.Exists(Tools.resFileName));
        }

        [Fact]
        public void GetFileFromFTPReturnsTheErrorOfAFailedDownload()
        {
            Tools.dloadURL = server.Url("missing.zip");
            bool fired = false;
            Tools.ReturnResult finished = () => fired = true;
            Tools.PubEvent += finished;
            try
            {
                // This is called synchronously. A missing file must still raise PubEvent and leave
                // a result that starts with "Error:".
                Tools.GetFileFromFTP();
            }
            finally
            {
                Tools.PubEvent -= finished;
            }

            Assert.StartsWith("Error:", Tools.GetFileFromFTPResult);
            Assert.True(fired);
        }
    }
}
