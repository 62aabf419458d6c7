/*
 * Round-trips a folder through ZipHelper. A source with a top-level file, a file in a subfolder
 * and an empty folder is zipped into one temporary folder and unzipped into another. The test then
 * compares the contents of the two files.
 */
using System.IO;
using Updater.Ziper;
using Xunit;

namespace Updater.Tests
{
    public class ZipHelperTests
    {
        [Fact]
        public void ZipDirectoryAndUnZipFileGiveTheFolderBack()
        {
            string source = FtpServer.TempFolder();
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            // The empty folder is packed as well, but its presence after unzipping is not
            // asserted.
            Directory.CreateDirectory(Path.Combine(source, "empty"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "first");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "second");
            string zip = Path.Combine(FtpServer.TempFolder(), "update.zip");
            // The "out" folder does not exist yet, so UnZipFile has to create it.
            string target = Path.Combine(FtpServer.TempFolder(), "out");

            ZipHelper.ZipDirectory(source, zip);
            ZipHelper.UnZipFile(zip, target);

            Assert.Equal("first", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
        }
    }
}
