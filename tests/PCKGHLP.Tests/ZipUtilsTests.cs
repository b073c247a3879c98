using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using PRIRETIA.ACE.PCKGHLP;
using Xunit;

namespace PCKGHLP.Tests
{
    public class ZipUtilsTests : IDisposable
    {
        private readonly string Root_ = Path.Combine(Path.GetTempPath(), "PCKGHLP.Tests", Guid.NewGuid().ToString("N"));

        public ZipUtilsTests()
        {
            Directory.CreateDirectory(Root_);
        }

        public void Dispose()
        {
            Directory.Delete(Root_, true);
        }

        private string Write(string relativePath, string content)
        {
            string path = Path.Combine(Root_, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void ZipFilesOfAFolderThenUnZipFilesRestoresItAndReportsProgress()
        {
            Write("in/top.txt", "top");
            Write("in/empty.txt", "");
            Write("in/sub/a.txt", "in a subfolder");
            Write("in/sub/deeper/b.bin", new string('x', 300000));
            var packing = new List<int>();
            var opening = new List<int>();
            var packer = new BackgroundWorker { WorkerReportsProgress = true };
            packer.ProgressChanged += (sender, e) => packing.Add(e.ProgressPercentage);
            var opener = new BackgroundWorker { WorkerReportsProgress = true };
            opener.ProgressChanged += (sender, e) => opening.Add(e.ProgressPercentage);

            ZipUtils.ZipFiles(Path.Combine(Root_, "p.pckg"), Path.Combine(Root_, "in"), packer);
            ZipUtils.UnZipFiles(Path.Combine(Root_, "p.pckg"), Path.Combine(Root_, "out"), opener);

            foreach (string name in new[] { "top.txt", "empty.txt", "sub/a.txt", "sub/deeper/b.bin" })
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(Root_, "in", name)), File.ReadAllBytes(Path.Combine(Root_, "out", name)));
            }
            Assert.Equal(new[] { 25, 50, 75, 100 }, packing);
            Assert.Equal(new[] { 25, 50, 75, 100 }, opening);
        }

        [Fact]
        public void ZipFilesOfEntriesStoresEachUnderItsArchivePath()
        {
            var entries = new[]
            {
                new ZipUtils.ArhiveEntry(Write("a.txt", "A"), "docs"),
                new ZipUtils.ArhiveEntry(Write("b.txt", "B"), Path.Combine("img", "small")),
            };

            ZipUtils.ZipFiles(Path.Combine(Root_, "p.pckg"), entries, null);
            ZipUtils.UnZipFiles(Path.Combine(Root_, "p.pckg"), Path.Combine(Root_, "out"), null);

            Assert.Equal("A", File.ReadAllText(Path.Combine(Root_, "out", "docs", "a.txt")));
            Assert.Equal("B", File.ReadAllText(Path.Combine(Root_, "out", "img", "small", "b.txt")));
        }

        [Fact]
        public void UnZipBytesOpensAPackageHeldInMemory()
        {
            Write("in/a.txt", "A");
            Write("in/b.txt", "B");
            ZipUtils.ZipFiles(Path.Combine(Root_, "p.pckg"), Path.Combine(Root_, "in"), null);

            ZipUtils.UnZipBytes(File.ReadAllBytes(Path.Combine(Root_, "p.pckg")), Path.Combine(Root_, "out"), null);

            Assert.Equal("B", File.ReadAllText(Path.Combine(Root_, "out", "b.txt")));
        }

        [Fact]
        public void APackageOfOneFileOpens()
        {
            Write("in/only.txt", "only");
            ZipUtils.ZipFiles(Path.Combine(Root_, "p.pckg"), Path.Combine(Root_, "in"), null);

            ZipUtils.UnZipFiles(Path.Combine(Root_, "p.pckg"), Path.Combine(Root_, "out"), new BackgroundWorker { WorkerReportsProgress = true });

            Assert.Equal("only", File.ReadAllText(Path.Combine(Root_, "out", "only.txt")));
        }

        [Fact]
        public void NullArgumentsAreReportedAndThrown()
        {
            Assert.Throws<ApplicationException>(() => ZipUtils.ZipFiles(null, Root_, null));
            Assert.Throws<ApplicationException>(() => ZipUtils.ZipFiles(Path.Combine(Root_, "p.pckg"), (ZipUtils.ArhiveEntry[])null, null));
            Assert.Throws<ApplicationException>(() => ZipUtils.UnZipFiles(Path.Combine(Root_, "p.pckg"), null, null));
            Assert.Throws<ApplicationException>(() => ZipUtils.UnZipBytes(null, Root_, null));
        }

        [Fact]
        public void AMissingSourceFileStopsPacking()
        {
            var entries = new[] { new ZipUtils.ArhiveEntry(Path.Combine(Root_, "missing.txt"), "") };

            var thrown = Assert.Throws<SystemException>(() => ZipUtils.ZipFiles(Path.Combine(Root_, "p.pckg"), entries, null));
            Assert.Contains("missing.txt", thrown.Message);
        }

        [Fact]
        public void AnEntryLeadingOutOfTheTargetIsRefused()
        {
            using (var zip = new ZipOutputStream(File.Create(Path.Combine(Root_, "evil.pckg"))))
            {
                zip.PutNextEntry(new ZipEntry("../x.txt"));
                zip.Write(new byte[] { 1, 2, 3 }, 0, 3);
            }

            Assert.Throws<SystemException>(() => ZipUtils.UnZipFiles(Path.Combine(Root_, "evil.pckg"), Path.Combine(Root_, "out"), null));
            Assert.False(File.Exists(Path.Combine(Root_, "x.txt")));
        }
    }
}
