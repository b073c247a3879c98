/*
 * xUnit tests of ZipUtils, packing files from the per-test folder and opening them again. They
 * check the round trip, the progress steps, packing a list of entries and opening a package held
 * in memory. They also check which exceptions come from null arguments, a missing source file and
 * an entry whose path leads out of the target folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using PRIRETIA.ACE.PCKGHLP;
using Xunit;

namespace PCKGHLP.Tests
{
    public class ZipUtilsTests : TempFolderTest
    {
        [Fact]
        public void ZipFilesOfAFolderThenUnZipFilesRestoresItAndReportsProgress()
        {
            Write("in/top.txt", "top");
            Write("in/empty.txt", "");
            Write("in/sub/a.txt", "in a subfolder");
            // A 300000-byte file next to an empty one checks that both large and zero-length
            // content come back byte for byte.
            Write("in/sub/deeper/b.bin", new string('x', 300000));
            var packing = new List<int>();
            var opening = new List<int>();
            // WorkerReportsProgress must be true, or BackgroundWorker.ReportProgress throws
            // InvalidOperationException.
            var packer = new BackgroundWorker { WorkerReportsProgress = true };
            packer.ProgressChanged += (sender, e) => packing.Add(e.ProgressPercentage);
            var opener = new BackgroundWorker { WorkerReportsProgress = true };
            opener.ProgressChanged += (sender, e) => opening.Add(e.ProgressPercentage);

            ZipUtils.ZipFiles(PathOf("p.pckg"), PathOf("in"), packer);
            ZipUtils.UnZipFiles(PathOf("p.pckg"), PathOf("out"), opener);

            foreach (string name in new[] { "top.txt", "empty.txt", "sub/a.txt", "sub/deeper/b.bin" })
            {
                Assert.Equal(File.ReadAllBytes(PathOf(Path.Combine("in", name))), File.ReadAllBytes(PathOf(Path.Combine("out", name))));
            }
            // Four files give one step each: 1/4 = 25, then 50, 75 and 100, both when packing and
            // when opening.
            Assert.Equal(new[] { 25, 50, 75, 100 }, packing);
            Assert.Equal(new[] { 25, 50, 75, 100 }, opening);
        }

        [Fact]
        public void AFolderGivenWithATrailingSeparatorIsPacked()
        {
            Write("in/top.txt", "top");
            Write("in/sub/a.txt", "A");

            // With the trailing separator, entries still get paths relative to the folder: top.txt
            // lands directly in out, not a level deeper.
            ZipUtils.ZipFiles(PathOf("p.pckg"), PathOf("in") + Path.DirectorySeparatorChar, null);
            ZipUtils.UnZipFiles(PathOf("p.pckg"), PathOf("out"), null);

            Assert.Equal("top", File.ReadAllText(PathOf("out/top.txt")));
            Assert.Equal("A", File.ReadAllText(PathOf("out/sub/a.txt")));
        }

        [Fact]
        public void ZipFilesOfEntriesStoresEachUnderItsArchivePath()
        {
            // Each ArhiveEntry pairs a file on disk with the archive folder it goes under, so
            // a.txt with "docs" opens as out/docs/a.txt.
            var entries = new[]
            {
                new ZipUtils.ArhiveEntry(Write("a.txt", "A"), "docs"),
                new ZipUtils.ArhiveEntry(Write("b.txt", "B"), Path.Combine("img", "small")),
            };

            ZipUtils.ZipFiles(PathOf("p.pckg"), entries, null);
            ZipUtils.UnZipFiles(PathOf("p.pckg"), PathOf("out"), null);

            Assert.Equal("A", File.ReadAllText(PathOf("out/docs/a.txt")));
            Assert.Equal("B", File.ReadAllText(PathOf("out/img/small/b.txt")));
        }

        [Fact]
        public void UnZipBytesOpensAPackageHeldInMemory()
        {
            Write("in/a.txt", "A");
            Write("in/b.txt", "B");
            ZipUtils.ZipFiles(PathOf("p.pckg"), PathOf("in"), null);

            // The whole package is passed as a byte array, with no package file read on the
            // opening side.
            ZipUtils.UnZipBytes(File.ReadAllBytes(PathOf("p.pckg")), PathOf("out"), null);

            Assert.Equal("B", File.ReadAllText(PathOf("out/b.txt")));
        }

        [Fact]
        public void APackageOfOneFileOpens()
        {
            Write("in/only.txt", "only");
            ZipUtils.ZipFiles(PathOf("p.pckg"), PathOf("in"), null);

            // Progress reporting is on with a single file, which makes a single 100 percent step.
            ZipUtils.UnZipFiles(PathOf("p.pckg"), PathOf("out"), new BackgroundWorker { WorkerReportsProgress = true });

            Assert.Equal("only", File.ReadAllText(PathOf("out/only.txt")));
        }

        [Fact]
        public void NullArgumentsAreReportedAndThrown()
        {
            // Each null argument (package path, entry array, target folder, bytes) must throw
            // ApplicationException; PathOf("") is the test folder itself.
            Assert.Throws<ApplicationException>(() => ZipUtils.ZipFiles(null, PathOf(""), null));
            Assert.Throws<ApplicationException>(() => ZipUtils.ZipFiles(PathOf("p.pckg"), (ZipUtils.ArhiveEntry[])null, null));
            Assert.Throws<ApplicationException>(() => ZipUtils.UnZipFiles(PathOf("p.pckg"), null, null));
            Assert.Throws<ApplicationException>(() => ZipUtils.UnZipBytes(null, PathOf(""), null));
        }

        [Fact]
        public void AMissingSourceFileStopsPacking()
        {
            var entries = new[] { new ZipUtils.ArhiveEntry(PathOf("missing.txt"), "") };

            // Assert.Throws wants exactly SystemException, and its message must name the missing
            // file.
            var thrown = Assert.Throws<SystemException>(() => ZipUtils.ZipFiles(PathOf("p.pckg"), entries, null));
            Assert.Contains("missing.txt", thrown.Message);
        }

        [Fact]
        public void AnEntryLeadingOutOfTheTargetIsRefused()
        {
            // A package is built by hand with SharpZipLib because ZipFiles itself would not write
            // an entry named "../x.txt".
            using (var zip = new ZipOutputStream(File.Create(PathOf("evil.pckg"))))
            {
                zip.PutNextEntry(new ZipEntry("../x.txt"));
                zip.Write(new byte[] { 1, 2, 3 }, 0, 3);
            }

            // Opening must fail with exactly SystemException, and x.txt must not appear in the
            // test folder, which is where "../x.txt" would resolve from out.
            Assert.Throws<SystemException>(() => ZipUtils.UnZipFiles(PathOf("evil.pckg"), PathOf("out"), null));
            Assert.False(File.Exists(PathOf("x.txt")));
        }
    }
}
