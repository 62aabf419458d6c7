/*
 * Packs a directory tree into a System.IO.Packaging zip and extracts one back to disk.
 * ZipDirectory takes the file list from GenerateFileList and turns each path, relative to the
 * source folder, into a part URI. UnZipFile passes each part to CreateFile, which maps the URI
 * back to a path under the destination and rejects paths that resolve outside it. Both directions
 * move the bytes with CopyStream.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Packaging;

namespace Updater.Ziper
{
    public class ZipHelper
    {
        public static void ZipDirectory(string sourceDir, string destinationFile)
        {
            ArrayList files = GenerateFileList(sourceDir);
            // OpenOrCreate adds parts to an existing package rather than replacing the file.
            using (Package myPackage = Package.Open(destinationFile, FileMode.OpenOrCreate))
            {
                foreach (string file in files)
                {
                    //An empty folder is listed with a trailing '/', and a package holds no folders
                    if (file.EndsWith("/"))
                    {
                        continue;
                    }

                    // For example, sourceDir "C:\src\" trims to "C:\src" (6 characters), so
                    // "C:\src\a\b.txt" becomes "\a\b.txt" and then the part name "/a/b.txt".
                    string partName = file.Remove(0, sourceDir.TrimEnd('\\', '/').Length);
                    partName = partName.Replace("\\", "/");

                    // The content type is left empty and each part is compressed with the normal
                    // option.
                    PackagePart part = myPackage.CreatePart(new Uri(partName, UriKind.Relative), "", CompressionOption.Normal);

                    using (FileStream objFileStrm = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        CopyStream(objFileStrm, part.GetStream());
                    }

                }

                myPackage.Flush();
            }
        }

        public static void UnZipFile(string sourceZipFile, string destinationFolder)
        {
            // The destination folder is created only after the package opens, so a package that
            // cannot be opened leaves no folder behind.
            using (Package myPackage = Package.Open(sourceZipFile, FileMode.Open, FileAccess.ReadWrite))
            {
                if (!Directory.Exists(destinationFolder))
                {
                    Directory.CreateDirectory(destinationFolder);
                }

                foreach (ZipPackagePart contentFile in myPackage.GetParts())
                {
                    CreateFile(destinationFolder, contentFile);
                }

                myPackage.Flush();
            }
        }

        /// <summary>
        /// Copies in 4096-byte reads until a read returns 0; neither stream is flushed or closed
        /// here, so the caller keeps ownership of both.
        /// </summary>
        public static void CopyStream(Stream input, Stream output)
        {
            int readCount = 0;
            byte[] bytesForRead = new byte[4096];

            while ((readCount = input.Read(bytesForRead, 0, bytesForRead.Length)) > 0)
            {
                output.Write(bytesForRead, 0, readCount);
            }
        }

        /// <summary>
        /// Lists a folder's own files first and then recurses into each subfolder, depth-first.
        /// </summary>
        private static ArrayList GenerateFileList(string Dir)
        {
            var files = new ArrayList();
            bool empty = true;
            foreach (string file in Directory.GetFiles(Dir))
            {
                files.Add(file);
                empty = false;
            }

            // The marker is added only for a folder with no files and no subfolders, and
            // ZipDirectory skips it.
            if (empty && Directory.GetDirectories(Dir).Length == 0)
            {
                files.Add(Dir + "/");
            }

            foreach (string subDir in Directory.GetDirectories(Dir))
            {
                files.AddRange(GenerateFileList(subDir));
            }

            return files;
        }

        private static void CreateFile(string rootFolder, ZipPackagePart contentFile)
        {
            string relativeFile = string.Empty;

            //Replace '/' to current platform separator char
            relativeFile = contentFile.Uri.OriginalString.Replace('/', Path.DirectorySeparatorChar);

            //Trim '\' if its contains
            if (relativeFile.StartsWith(Path.DirectorySeparatorChar.ToString()))
            {
                // A part URI "/a/b.txt" becomes "a\b.txt" on Windows, which Path.Combine then
                // appends to the root instead of treating as rooted.
                relativeFile = relativeFile.TrimStart(new char[] { Path.DirectorySeparatorChar });
            }

            //Combine with root folder
            relativeFile = Path.Combine(rootFolder, relativeFile);

            //The combined path must stay inside the root folder
            string rootFullPath = Path.GetFullPath(rootFolder);
            // The trailing separator makes the prefix test exact, so root "C:\out" does not accept
            // "C:\outside\x" as a path inside it.
            if (!rootFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                rootFullPath += Path.DirectorySeparatorChar;
            }

            string fileFullPath = Path.GetFullPath(relativeFile);
            // The test ignores case, matching Windows path rules.
            if (!fileFullPath.StartsWith(rootFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Package entry '" + contentFile.Uri.OriginalString + "' is outside of the destination folder.");
            }

            if (!Directory.Exists(Path.GetDirectoryName(relativeFile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(relativeFile));
            }


            // File.Create overwrites an existing file at that path.
            using (FileStream outStream = File.Create(relativeFile))
            using (Stream partStream = contentFile.GetStream())
            {
                CopyStream(partStream, outStream);
            }
        }
    }
}
