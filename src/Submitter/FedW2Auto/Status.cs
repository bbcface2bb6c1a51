/*
 * Closing wizard page for a W2 filing already submitted, reached from FedW2AutoSubmitter when a
 * history filing has an EFile ID. It only shows a fixed label telling the user to check email for
 * status.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.WizardControl;


namespace Syvetix.Submitter.FedW2Auto
{
    public class Status : WizardPage
    {
        private System.Windows.Forms.Label label1;

        private System.ComponentModel.Container components = null;

        public override string WizGetHelp()
        {
            return "FedW2AutoStatus";
        }

        public Status()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Adds nothing to the base setup, because the label text is fixed in InitializeComponent.
        /// </summary>
        public override void WizSetupPage(NavigationDirection nd)
        {
            base.WizSetupPage(nd);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();

            this.SuspendLayout();
            //
            // label1
            //
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(360, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Please check your email for status on this submission.";
            //
            // Status
            //
            this.Controls.Add(this.label1);
            this.Name = "Status";
            this.WizDescription = "Please follow the intsructions below.";
            this.WizTitle = "Manual Submission";
            this.ResumeLayout(false);
        }
    }
}
