namespace Syvetix.StandAloneFiler
{
    partial class SubmitterWizard
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.wizardControl = new Syvetix.WizardControl.WizardControl();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            this.wizardControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardControl.Location = new System.Drawing.Point(0, 0);
            this.wizardControl.Name = "wizardControl";
            this.wizardControl.TabIndex = 0;
            this.wizardControl.OnWizardQuit += new Syvetix.WizardControl.WizardQuitEventHandler(this.wc_OnWizardQuit);
            // 
            // SubmitterWizard
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(640, 500);
            this.Controls.Add(this.wizardControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "SubmitterWizard";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Submission Wizard";
            this.Load += new System.EventHandler(this.SubmitterWizard_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
