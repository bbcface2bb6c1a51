namespace Syvetix.WizardPages
{
    partial class SubmitFile
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbDesc = new System.Windows.Forms.Label();
            this.pProgress = new System.Windows.Forms.Panel();
            this.lbTotal = new System.Windows.Forms.Label();
            this.lbCurrent = new System.Windows.Forms.Label();
            this.pbTotal = new System.Windows.Forms.ProgressBar();
            this.pbCurrent = new System.Windows.Forms.ProgressBar();
            this.lbMessage = new System.Windows.Forms.Label();
            this.pProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbDesc
            // 
            this.lbDesc.Location = new System.Drawing.Point(8, 8);
            this.lbDesc.Name = "lbDesc";
            this.lbDesc.Size = new System.Drawing.Size(488, 64);
            this.lbDesc.TabIndex = 0;
            this.lbDesc.Text = "label1";
            // 
            // pProgress
            // 
            this.pProgress.Controls.Add(this.lbTotal);
            this.pProgress.Controls.Add(this.lbCurrent);
            this.pProgress.Controls.Add(this.pbTotal);
            this.pProgress.Controls.Add(this.pbCurrent);
            this.pProgress.Location = new System.Drawing.Point(8, 80);
            this.pProgress.Name = "pProgress";
            this.pProgress.Size = new System.Drawing.Size(488, 96);
            this.pProgress.TabIndex = 1;
            // 
            // lbTotal
            // 
            this.lbTotal.Location = new System.Drawing.Point(20, 54);
            this.lbTotal.Name = "lbTotal";
            this.lbTotal.Size = new System.Drawing.Size(448, 16);
            this.lbTotal.TabIndex = 8;
            this.lbTotal.Text = "Total Progress";
            // 
            // lbCurrent
            // 
            this.lbCurrent.Location = new System.Drawing.Point(20, 14);
            this.lbCurrent.Name = "lbCurrent";
            this.lbCurrent.Size = new System.Drawing.Size(448, 16);
            this.lbCurrent.TabIndex = 7;
            this.lbCurrent.Text = "Current Progress";
            // 
            // pbTotal
            // 
            this.pbTotal.Location = new System.Drawing.Point(20, 70);
            this.pbTotal.Name = "pbTotal";
            this.pbTotal.Size = new System.Drawing.Size(448, 16);
            this.pbTotal.TabIndex = 6;
            // 
            // pbCurrent
            // 
            this.pbCurrent.Location = new System.Drawing.Point(20, 30);
            this.pbCurrent.Name = "pbCurrent";
            this.pbCurrent.Size = new System.Drawing.Size(448, 16);
            this.pbCurrent.TabIndex = 5;
            // 
            // lbMessage
            // 
            this.lbMessage.ForeColor = System.Drawing.Color.Red;
            this.lbMessage.Location = new System.Drawing.Point(8, 192);
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Size = new System.Drawing.Size(480, 40);
            this.lbMessage.TabIndex = 2;
            this.lbMessage.Text = "lbMessage";
            // 
            // SubmitFile
            // 
            this.Controls.Add(this.lbMessage);
            this.Controls.Add(this.pProgress);
            this.Controls.Add(this.lbDesc);
            this.Name = "SubmitFile";
            this.Size = new System.Drawing.Size(500, 375);
            this.StateName = "InternetSubmitterWizardState";
            this.WizDescription = "Are you ready to submit your electronic file?";
            this.WizTitle = "Ready to Submit";
            this.pProgress.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
