/*
 * xUnit tests of the public PckgWorker calls and the progress dialog, run one at a time because
 * all tests share one help folder under the temp folder and process-wide environment variables.
 * Each test starts with that help folder deleted and with the help viewer pointed at a script and
 * a log in the test's own folder. MakeHelpPackages writes English and German pages and packs them
 * to the locations in the appSettings keys "Help.en-US" and "Help.de-DE". ShownPage then reads
 * which page a ShowHelp call opened.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using PRIRETIA.ACE.PCKGHLP;
using PRIRETIA.ACE.PCKGHLP.Foundation.Private;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PCKGHLP.Tests
{
    public class PckgWorkerTests : TempFolderTest
    {
        /// <summary>
        /// Same root that PckgWorkerImpl.HelpFolder builds on, outside the per-test folder, so it
        /// outlives each test.
        /// </summary>
        private static readonly string HelpRoot_ = Path.Combine(Path.GetTempPath(), "PCKGHLP", "Help");

        public PckgWorkerTests()
        {
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help-viewer.sh"));
            Environment.SetEnvironmentVariable("HELP_VIEWER_LOG", PathOf("viewer.log"));
            if (Directory.Exists(HelpRoot_))
            {
                // Without this, help opened by an earlier test could make a later assertion pass.
                Directory.Delete(HelpRoot_, true);
            }
        }

        /// <summary>
        /// Packs help pages to where the settings name the help packages: index.htm in both
        /// languages, faq.htm in English only.
        /// </summary>
        private void MakeHelpPackages()
        {
            Write("en/index.htm", "Help");
            Write("en/faq.htm", "FAQ");
            Write("de/index.htm", "Hilfe");
            // ZipFiles takes the package path first and the folder to pack second.
            ZipUtils.ZipFiles(ConfigurationManager.AppSettings["Help.en-US"], PathOf("en"), null);
            ZipUtils.ZipFiles(ConfigurationManager.AppSettings["Help.de-DE"], PathOf("de"), null);
        }

        /// <summary>
        /// Waits for the stand-in viewer that the last ShowHelp started and returns the page it showed.
        /// </summary>
        private string ShownPage()
        {
            string log = PathOf("viewer.log");
            // The viewer runs apart from the test, so this polls up to 100 times, 100 ms apart
            // (about 10 s), until the log exists and is non-empty.
            for (int i = 0; i < 100 && !(File.Exists(log) && new FileInfo(log).Length > 0); i++)
            {
                Thread.Sleep(100);
            }
            string page = File.ReadAllText(log).Trim();
            // Deleting the log makes the next ShownPage call wait for a new write and not read the
            // old page.
            File.Delete(log);
            return page;
        }

        [Fact]
        public void CreateFileThenOpenFileBringsTheFolderBack()
        {
            Write("in/a.txt", "A");
            Write("in/sub/b.txt", "B");

            // A null worker means no progress is reported.
            PckgWorker.CreateFile(PathOf("in"), PathOf("p.pckg"), null);
            PckgWorker.OpenFile(PathOf("p.pckg"), PathOf("out"), null);

            Assert.Equal("A", File.ReadAllText(PathOf("out/a.txt")));
            Assert.Equal("B", File.ReadAllText(PathOf("out/sub/b.txt")));
        }

        [Fact]
        public void TheProgressDialogCreatesThenOpensAPackageAndClosesByItself()
        {
            Write("in/a.txt", "A");

            // The Open step reads p.pckg, so it must come after the Create step; ShowDialog
            // returns without any user action.
            foreach (var step in new[] { new PckgHlpProgressForm(PathOf("in"), PathOf("p.pckg"), PackageProcessingType.Create), new PckgHlpProgressForm(PathOf("p.pckg"), PathOf("out"), PackageProcessingType.Open) })
            {
                step.ShowDialog();
                Assert.Null(step.ExceptionThrown);
            }

            Assert.Equal("A", File.ReadAllText(PathOf("out/a.txt")));
        }

        [Fact]
        public void TheProgressDialogKeepsAFailureAndStillCloses()
        {
            var progressForm = new PckgHlpProgressForm(PathOf("missing"), PathOf("p.pckg"), PackageProcessingType.Create);

            progressForm.ShowDialog();

            // The missing source folder fails the work, yet the exception is only stored and
            // ShowDialog still returns.
            Assert.IsType<DirectoryNotFoundException>(progressForm.ExceptionThrown);
        }

        [Fact]
        public void PrepareHelpFilesOpensTheLocalizedAndTheEnglishHelp()
        {
            MakeHelpPackages();

            // showProgress false opens the packages without a dialog; only the German location is
            // passed, yet the English faq.htm is asserted too.
            PckgWorker.PrepareHelpFiles("de-DE", false, null, ConfigurationManager.AppSettings["Help.de-DE"]);

            Assert.Equal("Hilfe", File.ReadAllText(Path.Combine(HelpRoot_, "de-DE", "index.htm")));
            Assert.Equal("FAQ", File.ReadAllText(Path.Combine(HelpRoot_, "en-US", "faq.htm")));
        }

        [Fact]
        public void ShowHelpShowsTheLocalizedPageElseTheEnglishOne()
        {
            MakeHelpPackages();
            PckgWorker.PrepareHelpFiles("de-DE", false, null, ConfigurationManager.AppSettings["Help.de-DE"]);

            PckgWorker.ShowHelp("index.htm", "de-DE");
            // index.htm exists in the German help, so that copy is shown.
            Assert.Equal(Path.Combine(HelpRoot_, "de-DE", "index.htm"), ShownPage());

            PckgWorker.ShowHelp("faq.htm", "de-DE");
            // faq.htm is only in the English package, so ShowHelpImpl falls back to the en-US
            // folder.
            Assert.Equal(Path.Combine(HelpRoot_, "en-US", "faq.htm"), ShownPage());
        }

        [Fact]
        public void ShowHelpWithProgressOpensThePackagesThatTheSettingsNameAndShowsThePage()
        {
            MakeHelpPackages();

            // No PrepareHelpFiles call comes first: this overload opens the packages itself, as
            // the German index.htm asserted below shows.
            PckgWorker.ShowHelp("faq.htm", "de-DE", true, null);

            Assert.Equal(Path.Combine(HelpRoot_, "en-US", "faq.htm"), ShownPage());
            Assert.Equal("Hilfe", File.ReadAllText(Path.Combine(HelpRoot_, "de-DE", "index.htm")));
        }

        [Fact]
        public void HelpFailuresReachTheCaller()
        {
            MakeHelpPackages();

            // MakeHelpPackages made no package for fr-FR, and the call ends in
            // ApplicationException.
            Assert.Throws<ApplicationException>(() => PckgWorker.ShowHelp("index.htm", "fr-FR", true, null));
            // With showProgress true, OpenHelpPackage rethrows the exception that the dialog kept,
            // so the missing package's FileNotFoundException reaches the caller.
            Assert.Throws<FileNotFoundException>(() => PckgWorker.PrepareHelpFiles("de-DE", true, null, PathOf("missing.pckg")));
        }
    }
}
