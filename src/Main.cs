/*
 * Waits for the process whose id is in Tools.PID to exit, downloads an update on a background
 * thread through Tools, and then applies it. Control runs from Main_Load to DownloadUpdate and
 * RunThread, which start Tools.StartDownload and add a callback to Tools.PubEvent. That callback
 * switches to the UI thread and checks Tools.GetFileFromFTPResult. On success it calls
 * ApplyUpdate, which unpacks the archive on another thread, copies it into Tools.AppPath, starts
 * Tools.StartApp and exits. The tray handlers hide the form instead of closing it when the user
 * closes it.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Threading;
using log4net;
using Updater.Ziper;
using System.Net;

namespace Updater
{
    public partial class Main : Form
    {
        public Main()
        {
            InitializeComponent();
        }

        private void Main_Load(object sender, EventArgs e)
        {        
            Logger.InitLogger();
            Logger.Log.Info("++++++++++++++++++++++++++++++++++++++++");
            Logger.Log.Info("Starting App [Ver: " + Assembly.GetExecutingAssembly().GetName().Version + "]");
                            
            try
            {
                // Ожидаем завершения главного процесса
                try
                {                    
                    // GetProcessById throws if no process has this id, and the inner catch only
                    // logs a warning, so an already finished process does not stop the update.
                    Process prc = Process.GetProcessById(Tools.PID);
                    if (prc.ProcessName != string.Empty)
                    {
                        Logger.Log.Info("Waiting for process... PID=" + Tools.PID);
                        // Blocks the UI thread with no timeout until that process exits; the
                        // download starts only afterwards.
                        prc.WaitForExit();
                        Logger.Log.Info("Process is down, continue to work");
                    }
                }
                catch (Exception err)
                {
                    Logger.Log.Warn(err.Message + "\nStack:" + err.StackTrace);
                }

                //скачиваем файл
                Tools.DownloadProgress += new DownloadFileProgressHandler(Tools_DownloadProgress);
                // The marquee runs until the first progress event with a known total switches the
                // bar to Blocks.
                dloadProgress.MarqueeAnimationSpeed = 30;
                dloadProgress.Style = ProgressBarStyle.Marquee;
                DownloadUpdate(new ThreadStart(Tools.StartDownload));
            }
            catch (Exception err)
            {
                string mess = "Error: " + err.Message + "\nStack:" + err.StackTrace;
                MsgErr(mess);
                Logger.Log.Error(mess + "\r\n");
                Application.Exit();
            }
        }

        private void Tools_DownloadProgress(DownloadFileProgressEventArgs e) 
        {
            // Invoke runs the control updates on the UI thread, since the event can come from the
            // download thread started in RunThread.
            this.Invoke(new Action(() => 
            {
                // With a known total, for example ByteTotal 2048000 and RunningByteTotal 1024000,
                // the label shows "1000Кб из 2000Кб" and the bar is half full; with a total of
                // zero or less only the running count is shown.
                if ((int)e.ByteTotal > 0)
                {
                    dloadInfo.Text = String.Format("Скачано {0}Кб из {1}Кб", e.RunningByteTotal / 1024, e.ByteTotal / 1024);
                    if (dloadProgress.Style != ProgressBarStyle.Blocks) dloadProgress.Style = ProgressBarStyle.Blocks;
                    // Maximum is set before Value so that Value stays within the bar's range on
                    // each event.
                    dloadProgress.Maximum = (int)e.ByteTotal;
                    dloadProgress.Value = (int)e.RunningByteTotal;
                }
                else
                {
                    dloadInfo.Text = String.Format("Скачано {0}Кб", e.RunningByteTotal / 1024);
                }
            })); 

        }

        private void DownloadUpdate(ThreadStart proc)
        {
            RunThread(proc, new Tools.ReturnResult(() =>
            {
                this.Invoke(new EventHandler((sender, args) =>
                {
                    // Only these three FTP status names count as success; any other result,
                    // including null, shows an error and exits.
                    if (Tools.GetFileFromFTPResult == FtpStatusCode.CommandOK.ToString() ||
                        Tools.GetFileFromFTPResult == FtpStatusCode.ClosingData.ToString() ||
                        Tools.GetFileFromFTPResult == FtpStatusCode.FileActionOK.ToString())
                    {
                        string mess = "Download Complete, status " + Tools.GetFileFromFTPResult;
                        Logger.Log.Info(mess);
                        // ApplyUpdate moves the unpacking and copying off the UI thread.
                        ApplyUpdate();
                    }
                    else
                    {
                        string mess = "Download Failed, status " + Tools.GetFileFromFTPResult;
                        MsgErr(mess);
                        Logger.Log.Error(mess + "\r\n");
                        Application.Exit();
                    }  
                }));
            }));
        }

        private void RunThread(ThreadStart proc, Tools.ReturnResult returnresult)
        {
            Thread thr = new Thread(proc);      // запускаем  в еще 1-м потоке
            // The callback is added before the thread starts, so it is in place before
            // StartDownload runs; each call adds another subscription and none is removed.
            Tools.PubEvent += returnresult;
            thr.IsBackground = true;
            thr.Start();
        }

        private void ApplyUpdate()
        {
            Thread thr = new Thread(new ThreadStart(RunUpdate));
            thr.IsBackground = true;
            thr.Start();
        }
        
        public void RunUpdate()
        {
            try
            {               
                //проверяем наличие файла на диске
                if (!File.Exists(Tools.resFileName))
                    throw new Exception("File not found: " + Tools.resFileName);
                //действия с файлом
                FileInfo info = new FileInfo(Tools.resFileName);
                // An empty archive is rejected before unpacking, and the catch below reports it.
                if (info.Length == 0)
                    throw new Exception("File length is zero: " + Tools.resFileName);
                // The temporary folder is created if it is missing, but existing contents are not
                // cleared here, so old files in it are copied along.
                string tmp = Tools.DloadPath + "\\tmp";
                if (!Directory.Exists(tmp)) Directory.CreateDirectory(tmp);
                Logger.Log.Info(String.Format("Trying to unpack: {0} to {1} ({2} bytes)", Tools.resFileName, tmp, info.Length));
                ZipHelper.UnZipFile(Tools.resFileName, tmp);
                Logger.Log.Info("Unpacking is completed successfully");
                
                //копируем временную папку в основную
                Tools.CopyFolder(tmp, Tools.AppPath);
                Logger.Log.Info("Update process is Complete");
                //запускаем приложение
                Process.Start(Tools.StartApp, "WAIT" + Process.GetCurrentProcess().Id);
            }
            catch (Exception err)
            {
                string mess = "Update process is Fail, status Error: "+ err.Message + "\nStack:" + err.StackTrace;
                // This runs on the worker thread, so the message box blocks only that thread until
                // it is dismissed.
                MsgErr(mess);
                Logger.Log.Error(mess);
            }
            finally
            {
                Logger.Log.Info("Closing App...\r\n");
                // The finally block exits on both success and failure, and Invoke is needed
                // because Application.Exit is called from the worker thread.
                this.Invoke(new Action(() => Application.Exit()));
            }
        }
        
        private void MsgInf(string mess)
        {
            MessageBox.Show(mess, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void MsgErr(string mess)
        {
            MessageBox.Show(mess, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void Baloon(string mess)
        {
            notifyIcon.BalloonTipText = mess;
            notifyIcon.BalloonTipTitle = Application.ProductName;
            notifyIcon.ShowBalloonTip(1);
        }

        private void btnCancelDownload_Click(object sender, EventArgs e)
        {
            Tools.CancelDownload();
        }

        #region tray

        private void Main_Resize(object sender, EventArgs e)
        {
            // With ShowInTaskbar false, minimizing hides the form and leaves only the tray icon.
            if (FormWindowState.Minimized == WindowState)
            {
                this.Hide();
            }
        }

        private void DoShow()
        {
            // Show, restore and Activate are done in this order so a hidden, minimized form comes
            // back in front.
            if (!this.Visible) Show();
            if (this.WindowState == FormWindowState.Minimized)
                this.WindowState = FormWindowState.Normal;
            this.Activate();
        }

        private void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            DoShow();
        }

        private void RestoreToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DoShow();
        }

        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The assignment cancels only a close by the user, which hides the form instead. Other
            // reasons, such as Application.Exit, let the close go on and hide the tray icon.
            if (e.Cancel = (e.CloseReason == CloseReason.UserClosing))
            {
                this.Hide();
            }
            else
            {
                notifyIcon.Visible = false;
            }
        }

        private void CloseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Application.Exit closes with a reason other than UserClosing, so FormClosing does
            // not cancel it.
            Logger.Log.Info("Closing App...\r\n");
            Application.Exit();
        }

        #endregion

    }
}
