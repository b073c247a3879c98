/*
 * Shows a progress dialog while a package is created or opened on a background thread. Loading the
 * form starts the worker, and DoWork passes the worker to PckgWorker so that its progress reports
 * reach ProgressChanged on the UI thread. RunWorkerCompleted then fills the bar and closes the
 * form. Failures are not rethrown: they are logged and kept in ExceptionThrown for the caller to
 * check after the dialog closes.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using PRIRETIA.ACE.LOG.Foundation;

namespace PRIRETIA.ACE.PCKGHLP.Foundation.Private {
    public partial class PckgHlpProgressForm : Form {
        private PackageProcessingType ProcessingType_;
        private string Source_;
        private string Destination_;
        /// <summary>
        /// Set only on the worker thread when processing fails, and stays null on success.
        /// </summary>
        private Exception ExceptionThrown_;

        public Exception ExceptionThrown {
            get { return ExceptionThrown_; }
        }

        public PckgHlpProgressForm(string source, string destination, PackageProcessingType processingType) {
            if (source == null) {
                LogMessages.ReportErrorAndThrowException("source");
            }
            if (destination == null) {
                LogMessages.ReportErrorAndThrowException("destination");
            }

            InitializeComponent();

            ProcessingType_ = processingType;
            Source_ = source;
            Destination_ = destination;

        }

        #region Local Events

        private void BackgroundWorker__ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // A percentage of -1 closes the dialog at once instead of moving the bar.
            if (e.ProgressPercentage == -1) {
                Close();
                return;
            }

            int Value = e.ProgressPercentage;

            // ProgressBar.Value rejects values outside Minimum..Maximum, so a report of 150 is
            // clamped to Maximum.
            if (Value < ProgressBar_.Minimum) {
                Value = ProgressBar_.Minimum;
            } else if (Value > ProgressBar_.Maximum) {
                Value = ProgressBar_.Maximum;
            }

            ProgressBar_.Value = Value;
        }

        private void BackgroundWorker__RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // This also runs after a failure caught in DoWork, so the form closes either way.
            ProgressBar_.Value = ProgressBar_.Maximum;
            Close();
        }

        private void ProgressForm_Load(object sender, EventArgs e) {
            BackgroundWorker_.RunWorkerAsync();
        }

        private void BackgroundWorker__DoWork(object sender, DoWorkEventArgs e) {
            try {
                BackgroundWorker backgroundWorker = sender as BackgroundWorker;

                // Any processing type other than Create is handled as opening a package.
                if (ProcessingType_ == PackageProcessingType.Create) {
                    PckgWorker.CreateFile(Source_, Destination_, backgroundWorker);
                } else {
                    PckgWorker.OpenFile(Source_, Destination_, backgroundWorker);
                }

                backgroundWorker.ReportProgress(100);
            } catch (Exception exc) {
                LogMessages.Exception(exc);
                ExceptionThrown_ = exc;
            }
        }

        #endregion
    }
}
