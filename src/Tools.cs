/*
 * Static state and control for the updater download. Callers set dloadURL, resFileName and
 * ProxyFileName, then call StartDownload. That starts GetFileFromFTP on a background thread, which
 * builds optional proxy settings and calls FTP.GetFile. It then stores the status string in
 * GetFileFromFTPResult and raises PubEvent. Progress from FTP is relayed through DownloadProgress,
 * and cancellation is coordinated with FTP through the three shared bool flags. CopyFolder copies
 * a directory tree separately from the download.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Updater
{
    internal static class Tools
    {
        //Event handling derived from here: http://msdn2.microsoft.com/en-us/library/w369ty8x.aspx ...

        public delegate void ReturnResult();

        /// <summary>
        /// Handlers run on the download thread, not the caller's thread.
        /// </summary>
        public static event DownloadFileProgressHandler DownloadProgress;

        /// <summary>
        /// The static constructor runs before Tools is first used, so the relay is attached before
        /// any download begins; it is attached once and never removed.
        /// </summary>
        static Tools() 
        {
            //hook the class' internal progress event and propagate to external event
            FTP.DownloadProgress += delegate(DownloadFileProgressEventArgs e)
            {
                OnDownloadProgress(e);
            };
        }

        private static void OnDownloadProgress(DownloadFileProgressEventArgs e)
        {
            if (DownloadProgress != null)
                DownloadProgress(e);
        }

        /// <summary>
        /// Raised once per GetFileFromFTP run, on the download thread, after GetFileFromFTPResult
        /// has been set.
        /// </summary>
        public static event ReturnResult PubEvent;

        private static void DoEvent()
        {
            if (PubEvent != null)
                PubEvent();
        }
 
        // End of event handing derived from here: http://msdn2.microsoft.com/en-us/library/w369ty8x.aspx ...

        public static string GetFileFromFTPResult;

        public static string FullExeName;

        public static string AppPath;
        
        public static string DloadPath;
        
        public static string LogsPath;
                
        public static string ProxyFileName;
        
        public static string StartApp;
        
        public static int PID;

        public static string dloadURL;

        public static string resFileName;

        /// <summary>
        /// FTP.GetFile reads this after each chunk; _cancelComplete is set by FTP after the partial
        /// file is deleted, and _dloadInProcess is cleared in FTP's finally block.
        /// </summary>
        public static bool _cancelDownload = false;

        public static bool _cancelComplete = false;

        public static bool _dloadInProcess = false;

        private static Thread _downloadThread;

        /// <summary>
        /// The flags are reset before the thread starts, so a cancel left from an earlier run does
        /// not stop the new one.
        /// </summary>
        public static void StartDownload()
        {
            _cancelComplete = true;
            _cancelDownload = false;
            _dloadInProcess = true;
            _downloadThread = new Thread(GetFileFromFTP);
            // A background thread does not keep the process alive once the foreground threads end.
            _downloadThread.IsBackground = true;
            _downloadThread.Start();
        }

        /// <summary>
        /// Blocks the caller until the download thread acknowledges the cancel or finishes; it
        /// returns at once when no download is running.
        /// </summary>
        public static void CancelDownload()
        {
            if (_dloadInProcess)
            {
                _cancelComplete = false;
                _cancelDownload = true;

                // Polls every 100 ms; the loop also ends when _dloadInProcess clears, which covers
                // a download that completed or failed before it saw the flag.
                while (_cancelComplete == false && _dloadInProcess)
                {
                    // the download thread may be waiting on this thread to show its progress
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// The inner catch records any error as the result, and the finally still raises PubEvent,
        /// so listeners hear once on every path.
        /// </summary>
        public static void GetFileFromFTP()
        {
            try
            {
                try
                {
                    Logger.Log.Info("Trying to download: " + dloadURL);

                    string szProxy = null;
                    string szProxyCredentials = null;

                    //use the proxy settings if the file exists
                    if (File.Exists(ProxyFileName))
                    {
                        ProxyReader reader = new ProxyReader();

                        reader.GetProxy(ProxyFileName);

                        if (reader.ProxyEnabled)
                        {
                            szProxy = string.Format("http://{0}:{1}", reader.ProxyServer, reader.ProxyPort);
                            if (reader.ProxyAuth)
                            {
                                //format username:password
                                szProxyCredentials = string.Format("{0}:{1}", reader.ProxyUsername, reader.ProxyPassword);
                            }
                        }
                    }

                    GetFileFromFTPResult = FTP.GetFile(dloadURL, null, szProxy, szProxyCredentials);
                }
                catch (Exception ex)
                {
                    GetFileFromFTPResult = "Error: " + ex.Message + "\nStack:" + ex.StackTrace;
                }
            }
            finally
            {
                DoEvent();
            }

        }


        //recursively walk a directory tree and copy it to another 
        public static void CopyFolder(string sourceFolder, string destFolder)
        {
            // Existing files in the destination are overwritten, and every subfolder is created
            // even when it is empty.
            if (!Directory.Exists(destFolder))
                Directory.CreateDirectory(destFolder);

            string[] files = Directory.GetFiles(sourceFolder);

            foreach (string file in files)
            {
                // The match is a case-sensitive substring test on the full path, so a folder name
                // containing either text also excludes its files.
                if (!file.Contains("Updater.exe") && !file.Contains("log4net.dll"))
                {
                    string name = Path.GetFileName(file);
                    string dest = Path.Combine(destFolder, name);
                    File.Copy(file, dest, true);
                }
            }

            string[] folders = Directory.GetDirectories(sourceFolder);

            foreach (string folder in folders)
            {
                string name = Path.GetFileName(folder);
                string dest = Path.Combine(destFolder, name);
                CopyFolder(folder, dest);
            }
        }
    }
}
