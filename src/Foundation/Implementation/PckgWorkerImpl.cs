namespace PRIRETIA.ACE.PCKGHLP.Foundation.Implementation
{
    #region Using Directives

    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;
    using PRIRETIA.ACE.PCKGHLP.Foundation.Private;

    #endregion

    /// <summary>
    /// Implementation of PckgWorker, loaded by its static constructor: packs and opens .pckg files
    /// with ZipUtils and shows help pages from one help folder per language code.
    /// </summary>
    public class PckgWorkerImpl : PckgWorker
    {
        #region Overrides

        protected override void OpenFileImpl(string source, string target, BackgroundWorker backgroundWorker)
        {
            ZipUtils.UnZipFiles(source, target, backgroundWorker);
        }

        protected override void CreateFileImpl(string source, string target, BackgroundWorker backgroundWorker)
        {
            ZipUtils.ZipFiles(target, source, backgroundWorker);
        }

        protected override void PrepareHelpFilesImpl(string languageCode, bool showProgress, IWin32Window owner, string helpPckgLocation, string helpPckgLocationEnglish)
        {
            OpenHelpPackage(helpPckgLocation, HelpFolder(languageCode), showProgress, owner);
            OpenHelpPackage(helpPckgLocationEnglish, HelpFolder("en-US"), showProgress, owner);
        }

        protected override void ShowHelpImpl(string helpURL, string languageCode)
        {
            // A page that the localized help lacks is shown from the English help.
            string page = Path.Combine(HelpFolder(languageCode), helpURL);
            if (!File.Exists(page))
            {
                page = Path.Combine(HelpFolder("en-US"), helpURL);
            }

            Help.ShowHelp(null, page);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The folder that a language's help package is opened into.
        /// </summary>
        private static string HelpFolder(string languageCode)
        {
            return Path.Combine(Path.GetTempPath(), "PCKGHLP", "Help", languageCode);
        }

        private static void OpenHelpPackage(string location, string folder, bool showProgress, IWin32Window owner)
        {
            if (!showProgress)
            {
                ZipUtils.UnZipFiles(location, folder, null);
                return;
            }

            using (PckgHlpProgressForm progressForm = new PckgHlpProgressForm(location, folder, PackageProcessingType.Open))
            {
                progressForm.ShowDialog(owner);

                // The dialog catches what the work throws; it is passed on to the caller here.
                if (progressForm.ExceptionThrown != null)
                {
                    throw progressForm.ExceptionThrown;
                }
            }
        }

        #endregion
    }
}
