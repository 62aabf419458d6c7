/*
 * Runs the built updater under mono from start to finish. It copies the build output into a
 * temporary app folder and zips a package into the FTP fixture's folder. It then launches
 * Updater.exe with the id of a process that has already ended, the package's FTP URL and a script
 * to start. Finally it checks the unpacked files, that Updater.exe is unchanged, the arguments the
 * script received and the steps written to the log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Updater.Ziper;
using Xunit;

namespace Updater.Tests
{
    public class EndToEndTests : IClassFixture<FtpServer>
    {
        private readonly FtpServer server;

        public EndToEndTests(FtpServer server)
        {
            this.server = server;
        }

        [Fact]
        public void UpdaterCopiesThePackageAndStartsTheApplication()
        {
            // the program as built, beside its copy of the repo's stand-in for kernel32
            var testFolder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
            var root = testFolder;
            while (!Directory.Exists(Path.Combine(root.FullName, "stubs"))) root = root.Parent;
            // testFolder.Parent.Name is the configuration folder above the framework folder (Debug
            // in bin/Debug/net48), so the test copies the matching build of src.
            string built = Path.Combine(root.FullName, "src", "bin", testFolder.Parent.Name, "net48");
            string app = FtpServer.TempFolder();
            foreach (string file in Directory.GetFiles(built))
                File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
            string script = Path.Combine(app, "app.sh");
            // The script writes its arguments to started.txt beside itself, which shows both that
            // the app was started and what it was passed.
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/started.txt\"\n");
            Process.Start("chmod", "+x " + script).WaitForExit();

            string package = FtpServer.TempFolder();
            Directory.CreateDirectory(Path.Combine(package, "sub"));
            File.WriteAllText(Path.Combine(package, "new.txt"), "new");
            File.WriteAllText(Path.Combine(package, "sub", "data.txt"), "data");
            // The package carries a different Updater.exe; the check below expects the build's
            // copy to survive, so the updater must not overwrite itself.
            File.WriteAllText(Path.Combine(package, "Updater.exe"), "not the updater");
            ZipHelper.ZipDirectory(package, Path.Combine(server.Folder, "update.zip"));

            // This process exits before its id is passed on, so the updater is given a process
            // that no longer exists.
            var ended = Process.Start("true");
            ended.WaitForExit();
            var start = new ProcessStartInfo("mono", string.Join(" ", Path.Combine(app, "Updater.exe"),
                ended.Id, server.Url("update.zip"), script)) { UseShellExecute = false };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // The process is started with the stubs library preloaded.
            start.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(root.FullName, "stubs", "libkernel32.so");
            var updater = Process.Start(start);
            // After one minute the updater is killed, so a hung run fails instead of blocking the
            // suite.
            if (!updater.WaitForExit(60000))
            {
                updater.Kill();
                Assert.Fail("Updater did not end");
            }
            string started = Path.Combine(app, "started.txt");
            // The script may start after the updater exits, so this polls for up to 100 × 100 ms =
            // 10 s.
            for (int i = 0; i < 100 && !File.Exists(started); i++) Thread.Sleep(100);

            Assert.Equal("new", File.ReadAllText(Path.Combine(app, "new.txt")));
            Assert.Equal("data", File.ReadAllText(Path.Combine(app, "sub", "data.txt")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(built, "Updater.exe")), File.ReadAllBytes(Path.Combine(app, "Updater.exe")));
            // The started app must receive "WAIT" followed by the updater's own process id.
            Assert.Equal("WAIT" + updater.Id, File.ReadAllText(started).Trim());
            // Reads the first file found in the app's ulogs folder.
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(app, "ulogs"))[0]);
            foreach (string step in new[] { "Starting App", "Trying to download", "Download Complete",
                "Unpacking is completed successfully", "Update process is Complete", "Closing App..." })
                Assert.Contains(step, log);
        }
    }
}
