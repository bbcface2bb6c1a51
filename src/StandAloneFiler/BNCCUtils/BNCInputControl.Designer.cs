namespace Syvetix.StandAloneFiler.BNCCUtils
{
    partial class BNCInputControl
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
            this.txtBNC = new System.Windows.Forms.TextBox();
            this.lblCompanyName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtBNC
            // 
            this.txtBNC.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtBNC.Location = new System.Drawing.Point(243, 5);
            this.txtBNC.MaxLength = 4;
            this.txtBNC.Name = "txtBNC";
            this.txtBNC.Size = new System.Drawing.Size(80, 20);
            this.txtBNC.TabIndex = 0;
            // 
            // lblCompanyName
            // 
            this.lblCompanyName.AutoSize = true;
            this.lblCompanyName.Location = new System.Drawing.Point(3, 8);
            this.lblCompanyName.Name = "lblCompanyName";
            this.lblCompanyName.Size = new System.Drawing.Size(35, 13);
            this.lblCompanyName.TabIndex = 1;
            this.lblCompanyName.Text = "label1";
            // 
            // BNCInputControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblCompanyName);
            this.Controls.Add(this.txtBNC);
            this.Name = "BNCInputControl";
            this.Size = new System.Drawing.Size(371, 28);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtBNC;
        private System.Windows.Forms.Label lblCompanyName;
    }
}
