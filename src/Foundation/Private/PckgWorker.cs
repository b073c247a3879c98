namespace PRIRETIA.ACE.PCKGHLP.Foundation.Private
{
    #region Using Directives

    using System.ComponentModel;
    using PRIRETIA.ACE.LOG.Foundation;
    using PRIRETIA.ACE.LOG.Foundation.Private;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Base class for a PckgWorkerImpl, that handles Package creation, open and show help
    /// </summary>
    public abstract class PckgWorker
    {
        #region Fields

        /// <summary>
        /// Implementation of PckgWorkerImpl
        /// </summary>
        private static object PckgWorkerImpl_;

        #endregion

        #region Abstract

        /// <summary>
        /// Opens a .pckg file
        /// </summary>
        /// <param name="source">The source file to Open.</param>
        /// <param name="target">The target file where the opened files are saved.</param>
        /// <param name="backgroundWorker">Background worker for UI update purpose</param>
        protected abstract void OpenFileImpl(string source, string target, BackgroundWorker backgroundWorker);

        /// <summary>
        /// Creates a .Pckg file
        /// </summary>
        /// <param name="source">The source directory to package.</param>
        /// <param name="target">The target file.</param>
        /// <param name="backgroundWorker">Background worker for UI update purpose</param>
        protected abstract void CreateFileImpl(string source, string target, BackgroundWorker backgroundWorker);

        /// <summary>
        /// Prepare help files for show
        /// </summary>
        /// <param name="languageCode">The language code to show the Help search with Bing and k-link</param>
        /// <param name="showProgress">Show a progress bar of the decompress action.</param>
        /// <param name="owner">The parent windows for progress.</param>
        /// <param name="helpPckgLocation">Help Package Location</param>
        /// <param name="helpPckgLocationEnglish">Help package location in English</param>
        protected abstract void PrepareHelpFilesImpl(string languageCode, bool showProgress, IWin32Window owner, string helpPckgLocation, string helpPckgLocationEnglish);

        /// <summary>
        /// Show help.
        /// </summary>
        /// <param name="helpURL">The help URL to show.</param>
        /// <param name="languageCode">The language code to show the Help search with Bing and k-link</param>
        protected abstract void ShowHelpImpl(string helpURL, string languageCode);

        #endregion

        /// <summary>
        /// Initializes static members of the <see cref="PckgWorker"/> class.
        /// </summary>
        static PckgWorker()
        {
            // Runs once per AppDomain, before the first static member is used. The implementation
            // is loaded by type name from a separate assembly, so this base class has no
            // compile-time reference to it. If loading fails, the field stays null and every
            // public entry point reports and throws.
            PckgWorkerImpl_ = Services.LoadAssembly("PCKGHLP.Foundation.Implementation", ".dll", "PRIRETIA.ACE.PCKGHLP.Foundation.Implementation.PckgWorkerImpl", true);
        }

        #region Methods

        /// <summary>
        /// Opens a .pckg file
        /// </summary>
        /// <param name="source">The source file to Open.</param>
        /// <param name="target">The target file where the opened files are saved.</param>
        /// <param name="backgroundWorker">Background worker for UI update purpose</param>
        public static void OpenFile(string source, string target, BackgroundWorker backgroundWorker)
        {
            // Each entry point repeats this guard because the static constructor does not throw
            // when loading fails. Without the guard, the cast below would produce a null and fail
            // with a NullReferenceException instead of a logged error.
            if (PckgWorkerImpl_ == null)
            {
                LogMessages.ReportErrorAndThrowException("Failed instantiating PckgWorkerImpl");
            }

            (PckgWorkerImpl_ as PckgWorker).OpenFileImpl(source, target, backgroundWorker);
        }

        /// <summary>
        /// Creates a .pckg file.
        /// </summary>
        /// <param name="source">The source directory to package.</param>
        /// <param name="target">The target file.</param>
        /// <param name="backgroundWorker">Background worker for UI update purpose</param>
        public static void CreateFile(string source, string target, BackgroundWorker backgroundWorker)
        {
            // This guard keeps the same contract as OpenFile: an error is reported before the
            // implementation is touched.
            if (PckgWorkerImpl_ == null)
            {
                LogMessages.ReportErrorAndThrowException("Failed instantiating PckgWorkerImpl");
            }

            (PckgWorkerImpl_ as PckgWorker).CreateFileImpl(source, target, backgroundWorker);
        }

        /// <summary>
        /// Prepare a file to show.
        /// </summary>
        /// <param name="languageCode">The language code to show the Help search with Bing and k-link</param>
        /// <param name="showProgress">Show a progress bar of the decompress action.</param>       
        /// <param name="owner">The parent windows for progress.</param>
        /// <param name="helpPckgLocation">Help package path</param>
        public static void PrepareHelpFiles(string languageCode, bool showProgress, IWin32Window owner, string helpPckgLocation)
        {
            // The guard runs before the settings read, so a failed implementation load is reported
            // first.
            if (PckgWorkerImpl_ == null)
            {
                LogMessages.ReportErrorAndThrowException("Failed instantiating PckgWorkerImpl");
            }

            // Only the English location is read from settings here. The localized location comes
            // from the caller, while the English one always comes from the "Help"/"en-US" package
            // entry. The returned PackageInfo is used without a null check.
            PackageInfo helpEnPackage = Settings.ReadPackage("Help", "en-US");

            (PckgWorkerImpl_ as PckgWorker).PrepareHelpFilesImpl(
                                                                 languageCode, 
                                                                 showProgress, 
                                                                 owner, 
                                                                 helpPckgLocation,
                                                                 helpEnPackage.Location);
        }

        /// <summary>
        /// Show Url Help.
        /// </summary>
        /// <param name="helpURL">The help URL to Browse.</param>
        /// <param name="languageCode">The language code to show the Help search with Bing and k-link</param>
        public static void ShowHelp(string helpURL, string languageCode)
        {
            // Unlike the four-argument overload, this one does not prepare the help files. The
            // help content must already be prepared, for example through PrepareHelpFiles.
            if (PckgWorkerImpl_ == null)
            {
                LogMessages.ReportErrorAndThrowException("Failed instantiating PckgWorkerImpl");
            }

            (PckgWorkerImpl_ as PckgWorker).ShowHelpImpl(helpURL, languageCode);
        }

        /// <summary>
        /// Shows the specified help.
        /// </summary>
        /// <param name="helpURL">The help URL.</param>
        /// <param name="languageCode">The language code.</param>
        /// <param name="showProgress">if set to <c>true</c> [show progress].</param>
        /// <param name="owner">The owner.</param>
        public static void ShowHelp(string helpURL, string languageCode, bool showProgress, IWin32Window owner)
        {
            // Preparing and showing happen in this order, so the content exists before the URL is
            // shown. The language code picks the localized package and is also passed on to
            // ShowHelpImpl.
            if (PckgWorkerImpl_ == null)
            {
                LogMessages.ReportErrorAndThrowException("Failed instantiating PckgWorkerImpl");
            }

            // Both locations are read just before preparing, so a language switch between calls
            // takes effect without restarting. The English location is always passed as the second
            // location, even when languageCode is already "en-US".
            var helpPackage = Settings.ReadPackage("Help", languageCode);
            var helpEnPackage = Settings.ReadPackage("Help", "en-US");

            (PckgWorkerImpl_ as PckgWorker).PrepareHelpFilesImpl(
                                                                 languageCode,
                                                                 showProgress,
                                                                 owner,
                                                                 helpPackage.Location,
                                                                 helpEnPackage.Location);

            (PckgWorkerImpl_ as PckgWorker).ShowHelpImpl(helpURL, languageCode);
        }

        #endregion
    }
}
