/*
 * Per-test scratch folder: xUnit builds a new instance for each test and calls Dispose after it.
 */
using System;
using System.IO;

namespace PCKGHLP.Tests
{
    /// <summary>
    /// Gives each test a folder of its own under the temp folder, deleted afterwards.
    /// </summary>
    public abstract class TempFolderTest : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format (32 hex digits) keeps each instance's folder apart.
        /// </summary>
        private readonly string Root_ = Path.Combine(Path.GetTempPath(), "PCKGHLP.Tests", Guid.NewGuid().ToString("N"));

        protected TempFolderTest()
        {
            Directory.CreateDirectory(Root_);
        }

        public void Dispose()
        {
            Directory.Delete(Root_, true);
        }

        protected string PathOf(string relativePath)
        {
            return Path.Combine(Root_, relativePath);
        }

        protected string Write(string relativePath, string content)
        {
            string path = PathOf(relativePath);
            // Makes any missing parent folders, so nested paths such as "in/sub/b.txt" can be
            // written directly.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }
    }
}
