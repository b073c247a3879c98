/*
 * Packs files into a zip archive and extracts zip archives from a byte array or a file onto disk,
 * reporting percent progress to an optional BackgroundWorker. To zip a folder, the code first
 * walks it recursively and builds ArhiveEntry items, each pairing a source file with its folder
 * relative to the root, then writes each file under that folder. Each entry that ZipFiles writes
 * carries the total entry count as four bytes of extra data, and extraction reads that count back
 * to scale its progress. Before writing, extraction checks every target folder and file against
 * the resolved destination root.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;

using ICSharpCode.SharpZipLib.Zip;
using PRIRETIA.ACE.LOG.Foundation;

namespace PRIRETIA.ACE.PCKGHLP
{
    public static class ZipUtils
    {
        /// <summary>
        /// Copy chunk of 102400 bytes, used in both directions; each call allocates its own buffer.
        /// </summary>
        private static readonly int BUFFER_SIZE = 1024*100;

        #region Public methods

        /// <summary>
        /// Wraps the bytes in a MemoryStream and extracts into path; the stream is disposed once
        /// extraction ends or throws.
        /// </summary>
        public static void UnZipBytes(byte[] bytes, string path, BackgroundWorker backgroundWorker)
        {
            if (bytes == null)
            {
                LogMessages.ReportErrorAndThrowException("bytes");
            }
            if (path == null)
            {
                LogMessages.ReportErrorAndThrowException("path");
            }
            using (MemoryStream memoryStream = new MemoryStream(bytes))
            {
                UnzipStream(memoryStream, path, backgroundWorker);
            }
        }
    
        public static void UnZipFiles(string zipFileName, string path, BackgroundWorker backgroundWorker)
        {
            if (zipFileName == null)
            {
                LogMessages.ReportErrorAndThrowException("zipFileName");
            }
            if (path == null)
            {
                LogMessages.ReportErrorAndThrowException("path");
            }
            using(FileStream fileStream = File.OpenRead(zipFileName))
            {
                UnzipStream(fileStream, path, backgroundWorker);
            }
        }

        /// <summary>
        /// Creates or overwrites zipFileName and stops with a SystemException at the first listed
        /// source file that does not exist.
        /// </summary>
        public static void ZipFiles(string zipFileName, ArhiveEntry[] files, BackgroundWorker backgroundWorker)
        {
            if (zipFileName == null)
            {
                LogMessages.ReportErrorAndThrowException("zipFileName");
            }
            if (files == null)
            {
                LogMessages.ReportErrorAndThrowException("files");
            }
            byte[] buffer = new byte[BUFFER_SIZE];
            using (ZipOutputStream outputStream = new ZipOutputStream(File.Create(zipFileName))) {
                // i counts from 1 before each report, so 4 files report 25, 50, 75 and 100
                // percent.
                int i = 0;
                foreach(ArhiveEntry entry in files) {
                    i++;
                    if (backgroundWorker != null)
                    {
                        ReportProgress(i, files.Length, backgroundWorker);
                    }
                    FileInfo fi = new FileInfo(entry.FileName);
                    if (!fi.Exists)
                    {
                        throw new SystemException("Failed to add file (file does not exist) " + entry.FileName);
                    }
                    // Only the bare file name is kept, and ArchivePath supplies the folder:
                    // ArchivePath "\b" with "C:\a\b\f.txt" gives the entry "\b\f.txt"; a null
                    // ArchivePath makes Path.Combine throw.
                    string fileName = Path.GetFileName(entry.FileName);
                    
                    ZipEntry zipEntry=new ZipEntry(Path.Combine(entry.ArchivePath, fileName));
                    zipEntry.DateTime = DateTime.Now;
                    // The total entry count goes in as 4 bytes in machine byte order; UnzipStream
                    // decodes it with BitConverter.ToInt32 to know the total for progress.
                    zipEntry.ExtraData = BitConverter.GetBytes(files.Length);
                    zipEntry.Size = fi.Length;
                    outputStream.PutNextEntry(zipEntry);
                    using (FileStream fs = File.OpenRead(entry.FileName))
                    {
                        int sourceBytes = 0;
                        // Read returns 0 only at end of file, so the whole file is copied in
                        // chunks of at most BUFFER_SIZE.
                        while ((sourceBytes = fs.Read(buffer, 0, BUFFER_SIZE)) != 0)
                        {
                            outputStream.Write(buffer, 0, sourceBytes);
                        }
                    }
                }
                // Finish completes the archive before the using block disposes the stream.
                outputStream.Finish();
            }
        }

        /// <summary>
        /// Zips every file under dir at any depth, placing each under its folder relative to dir;
        /// an empty folder gives an archive with no entries.
        /// </summary>
        public  static void ZipFiles(string zipFileName, string dir, BackgroundWorker backgroundWorker)
        {
            if (zipFileName == null)
            {
                LogMessages.ReportErrorAndThrowException("zipFileName");
            }
            if (dir == null)
            {
                LogMessages.ReportErrorAndThrowException("dir");
            }
            List<ArhiveEntry> filesToZip=ListFiles(dir);
            ZipFiles(zipFileName, filesToZip.ToArray(), backgroundWorker);
        }

        #endregion

        #region Private methods

        private static List<ArhiveEntry> ListFiles(string dir)
        {
            List<ArhiveEntry> files = new List<ArhiveEntry>();
            ListAllFilesInDir(dir,files);
            // Files directly in dir get an empty ArchivePath: for dir "C:\a" the file "C:\a\f.txt"
            // has folder "C:\a", and Substring(4) gives "", so its entry is just "f.txt".
            foreach (ArhiveEntry file in files)
            {
                string fileName = file.FileName;
                // ArchivePath is the file's folder with the dir prefix cut off, so for dir "C:\a"
                // (or "C:\a\") the file "C:\a\b\f.txt" gets "\b".
                string subPath = Path.GetDirectoryName(fileName).Substring(dir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length);
                file.ArchivePath = subPath;
            }
            return files;
        }

        /// <summary>
        /// Depth-first: a folder's own files are listed before those of its subfolders, and this
        /// order becomes the entry order in the archive.
        /// </summary>
        private static void ListAllFilesInDir(string dir,List<ArhiveEntry> list)
        {
            string[] files = Directory.GetFiles(dir);
            foreach (string file in files)
            {
                list.Add(new ArhiveEntry(file));
            }
            string[] dirs = Directory.GetDirectories(dir);
            foreach (string subDir in dirs)
            {
                ListAllFilesInDir(subDir,list);
            }

        }

        private  static void UnzipStream(Stream stream, string path, BackgroundWorker backgroundWorker)
        {
            // An empty path resolves to the current directory.
            string basePath = Path.GetFullPath(path.Length == 0 ? "." : path);
            // The trailing separator keeps the prefix test in EnsureInsideFolder from accepting a
            // sibling such as "C:\out2" for the root "C:\out".
            string baseRoot = basePath.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? basePath
                : basePath + Path.DirectorySeparatorChar;
            using (ZipInputStream zipInputStream = new ZipInputStream(stream))
            {
                byte[] buffer = new byte[BUFFER_SIZE];
                ZipEntry zipEntry = null;
                // -1 means the total is unknown; no progress is reported until an entry supplies
                // it.
                int fileCount = -1;
                int i = 0;
                while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                {
                    i++;
                    // The count is taken from the first entry whose extra data is exactly 4 bytes,
                    // and it is not read again after that.
                    if (fileCount == -1)
                    {
                        byte[] extraBuffer = zipEntry.ExtraData;
                        if (extraBuffer != null && extraBuffer.Length == 4)
                        {
                            fileCount = BitConverter.ToInt32(extraBuffer, 0);
                        }
                    }
                    if ((backgroundWorker != null) && (fileCount != -1))
                    {
                        ReportProgress(i, fileCount, backgroundWorker);
                    }
                    // Directory entries create nothing themselves; folders are made only on the
                    // way to file entries.
                    if (!zipEntry.IsDirectory)
                    {
                        string directoryName;

                        string fullName = zipEntry.Name;
                        // A leading separator is dropped because Path.Combine returns a rooted
                        // second argument alone and would discard path: "\b\f.txt" becomes
                        // "b\f.txt".
                        if (fullName[0] == Path.DirectorySeparatorChar)
                            fullName = fullName.Substring(1);

                        directoryName = Path.Combine(path, Path.GetDirectoryName(fullName));
                        string fileName = Path.GetFileName(zipEntry.Name);
                        // Checked before CreateDirectory, so an entry such as "..\x\f.txt" throws
                        // before any folder is made outside the root.
                        EnsureInsideFolder(baseRoot, directoryName);
                        Directory.CreateDirectory(directoryName);
                        if (fileName != String.Empty)
                        {
                            string filePath = Path.Combine(directoryName, fileName);
                            EnsureInsideFolder(baseRoot, filePath);
                            using (FileStream fileStream = File.Create(filePath))
                            {

                                // An entry with no compressed data leaves an empty file; continue
                                // still disposes fileStream because it leaves the using block.
                                if (zipEntry.CompressedSize == 0)
                                {
                                     continue;
                                }
                                 
                                while (true)
                                {
                                    // ZipInputStream.Read yields only the current entry's data and
                                    // returns 0 at its end.
                                    int sourceBytes = zipInputStream.Read(buffer, 0, BUFFER_SIZE);
                                    if (sourceBytes <= 0)
                                    {
                                        break;
                                    }
                                    fileStream.Write(buffer, 0, sourceBytes);
                                }
                            }
                        }
                    }
                }
            }    
        }
    
        /// <summary>
        /// Appending a separator lets the root itself pass and compares by folder boundary,
        /// ignoring case: root "C:\out\" with target "C:\out\..\x" resolves to "C:\x\" and throws.
        /// </summary>
        private static void EnsureInsideFolder(string baseRoot, string target)
        {
            string fullTarget = Path.GetFullPath(target) + Path.DirectorySeparatorChar;
            if (!fullTarget.StartsWith(baseRoot, StringComparison.OrdinalIgnoreCase))
            {
                throw new SystemException("Failed to extract entry (path is outside the target folder) " + target);
            }
        }

        private static void ReportProgress(int current, int total,BackgroundWorker backgroundWorker)
        {
            // The product is computed in long so a large current cannot overflow, then clamped to
            // 0 to 100: 3 of 8 gives 300 / 8 = 37, and a total of 0 or less gives 0.
            int currentProc = total > 0 ? (int)((long)current * 100 / total) : 0;
            if (currentProc < 0)
                currentProc = 0;
            else if (currentProc > 100) currentProc = 100;
            backgroundWorker.ReportProgress(currentProc);
        }
        #endregion

        /// <summary>
        /// Pairs a source file path with its folder inside the archive; FileName is fixed, while
        /// ArchivePath can be set so that ListFiles fills it in after listing.
        /// </summary>
        public sealed class ArhiveEntry
        {
            private string FileName_;
            private string ArchivePath_;

            public string FileName
            {
                get { return FileName_; }
            }

            public string ArchivePath
            {
                get { return ArchivePath_; }
                set { ArchivePath_=value; }
            }

            public ArhiveEntry(string fileName, string archivePath)
            {
                FileName_ = fileName;
                ArchivePath_ = archivePath;
            }

            /// <summary>
            /// Leaves ArchivePath null, so it must be set before the entry reaches ZipFiles.
            /// </summary>
            public ArhiveEntry(string fileName)
            {
                FileName_ = fileName;
            }
        }
    }
}
