using System.ComponentModel;
using System.Windows.Forms;

namespace PRIRETIA.ACE.PCKGHLP.Foundation.Private {
    partial class PckgHlpProgressForm {
        private IContainer components;
        private Label ProgressLabel_;
        private ProgressBar ProgressBar_;
        private BackgroundWorker BackgroundWorker_;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PckgHlpProgressForm));
            ProgressLabel_ = new Label();
            ProgressBar_ = new ProgressBar();
            BackgroundWorker_ = new BackgroundWorker();
            this.SuspendLayout();
            // 
            // ProgressLabel_
            // 
            resources.ApplyResources(ProgressLabel_, "ProgressLabel_");
            ProgressLabel_.Name = "ProgressLabel_";
            // 
            // ProgressBar_
            // 
            resources.ApplyResources(ProgressBar_, "ProgressBar_");
            ProgressBar_.Name = "ProgressBar_";
            // 
            // BackgroundWorker_
            // 
            BackgroundWorker_.WorkerReportsProgress = true;
            BackgroundWorker_.DoWork += new DoWorkEventHandler(BackgroundWorker__DoWork);
            BackgroundWorker_.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker__RunWorkerCompleted);
            BackgroundWorker_.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker__ProgressChanged);
            // 
            // PckgHlpProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(ProgressBar_);
            this.Controls.Add(ProgressLabel_);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PckgHlpProgressForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(ProgressForm_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
