/*
 * Starts the updater by deriving working paths from the executable's location into shared Tools
 * fields and resetting the download folder. It then reads the process id, download URL and start
 * target from the command line and takes a named system mutex so a second copy refuses to run. All
 * Tools values are set before the Main form is built and run. Any startup or run failure is shown
 * in a message box, and the finally block releases the mutex and disposes the form.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Updater
{
    internal static class Program
    {
        /// <summary>
        /// Held at class level so the finally block can dispose it whether Application.Run returns
        /// or throws.
        /// </summary>
        private static Main form;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var mutex = IntPtr.Zero;
            var mutexAttributes = IntPtr.Zero;
            // Reports exceptions that escape the try block below, including those on other
            // threads.
            AppDomain.CurrentDomain.UnhandledException +=
                CurrentDomain_UnhandledException;
            try
            {
                var args = Environment.GetCommandLineArgs();
                // The first element from GetCommandLineArgs is the program's own path.
                Tools.FullExeName = args[0];

                var fi = new System.IO.FileInfo(Tools.FullExeName);
                // The trailing backslash lets later paths be built by plain concatenation, e.g.
                // "C:\App\" + "dload".
                Tools.AppPath = fi.Directory.FullName + "\\";
                Tools.DloadPath = Tools.AppPath + "dload";
                Tools.LogsPath = Tools.AppPath + "ulogs";
                Tools.ProxyFileName = Tools.AppPath + "ProxyParams.xml";
                Tools.resFileName = Tools.DloadPath + "\\update.zip";
                Tools._dloadInProcess = false;
                if (!System.IO.Directory.Exists(Tools.LogsPath))
                {
                    System.IO.Directory.CreateDirectory(Tools.LogsPath);
                }
                // A recursive delete followed by a recreate leaves an empty download folder on
                // every start.
                if (System.IO.Directory.Exists(Tools.DloadPath))
                {
                    System.IO.Directory.Delete(Tools.DloadPath,true);
                }
                System.IO.Directory.CreateDirectory(Tools.DloadPath);
                if (System.IO.File.Exists(Tools.resFileName))
                {
                    System.IO.File.Delete(Tools.resFileName);
                }
                // Expects four elements: executable path, PID, URL and start target. The error
                // lists every received argument, one per line.
                if (args.Length != 4)
                {
                    string argList = "";
                    for (int i = 0; i <= args.Length - 1; i++)
                    {
                        argList = argList + args[i] + "\r\n";
                    }
                    throw new Exception("Number of required arguments is wrong: " +
                                        args.Length.ToString() + "\r\n" + argList);
                }
                // A non-numeric argument leaves Tools.PID at 0 without raising an error.
                int.TryParse(args[1], out Tools.PID);
                Tools.dloadURL = args[2];
                Tools.StartApp = args[3];
                // Passing true makes this process the owner if it creates the mutex; the name is
                // visible to other processes.
                mutex = Win32Calls.CreateMutex(mutexAttributes, true, "RENSARIXUpdaterMutexID");
                if (mutex == IntPtr.Zero)
                {
                    throw new Exception("CreateMutex() failed");
                }
                // CreateMutex still returns a handle when the named mutex already exists, so only
                // the last error reveals a running instance.
                int uError = Marshal.GetLastWin32Error();
                if (uError != 0)
                {
                    // The mutex already exists, meaning another copy holds it.
                    if (uError == Win32Calls.ERROR_ALREADY_EXISTS)
                    {
                        // The message reports that another instance is already running.
                        throw new Exception("Приложение уже запущено!");
                    }
                    // A parameterless Win32Exception picks up the message for the last Win32
                    // error.
                    throw new Exception((new Win32Exception()).Message);
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                form = new Main();
                Application.Run(form);
            }
            catch (Exception exception)
            {
                MessageBox.Show("Error: " + exception.Message + "\nStack:" + exception.StackTrace,"Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                if (mutex != IntPtr.Zero)
                {
                    Win32Calls.ReleaseMutex(mutex);
                }
                // The form is null if setup threw before construction, hence the null-conditional
                // call.
                form?.Dispose();
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            MessageBox.Show("Updater_UnhandledException:\r\n" + sender + "\r\n" + e.ExceptionObject + "\r\n" + e.IsTerminating,"Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            Application.Exit();
        }
    }
}
