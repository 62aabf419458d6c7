/*
 * Runs a python3 FTP server as a child process on a loopback port, serving a new temporary folder.
 * Tests put files in that folder and use Url to address them. As an xUnit class fixture, one
 * instance is shared by a test class, and Dispose kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Updater.Tests
{
    /// <summary>
    /// Debian's pyftpdlib on a free loopback port, serving a temporary folder.
    /// </summary>
    public sealed class FtpServer : IDisposable
    {
        public readonly string Folder = TempFolder();
        private readonly int port;
        private readonly Process process;

        public FtpServer()
        {
            // Port 0 makes the OS choose a free port, and the listener is stopped so that the
            // server can bind to it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -d " + Folder)
            {
                UseShellExecute = false,
                RedirectStandardError = true
            });
            // Standard error is drained asynchronously, so a full pipe cannot block the server.
            process.BeginErrorReadLine();
            // The loop tries to connect until the server accepts. After 100 failures, about 10 s,
            // the when filter is false, so the SocketException escapes and the fixture fails.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) return;
                }
                catch (SocketException) when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public string Url(string file)
        {
            return "ftp://127.0.0.1:" + port + "/" + file;
        }

        public static string TempFolder()
        {
            // Each call returns a new folder under a random name, so tests do not share files.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
