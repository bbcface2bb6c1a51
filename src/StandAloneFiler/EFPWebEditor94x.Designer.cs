namespace Syvetix.StandAloneFiler
{
    partial class EFPWebEditor94x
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EFPWebEditor94x));
            this.wbEditor = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // wbEditor
            // 
            this.wbEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbEditor.Location = new System.Drawing.Point(0, 0);
            this.wbEditor.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbEditor.Name = "wbEditor";
            this.wbEditor.Size = new System.Drawing.Size(865, 777);
            this.wbEditor.TabIndex = 0;
            this.wbEditor.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.wbEditor_DocumentCompleted);
            // 
            // EFPWebEditor94x
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(865, 777);
            this.Controls.Add(this.wbEditor);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "EFPWebEditor94x";
            this.Text = "Advanced Editor";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EFPWebEditor94x_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.WebBrowser wbEditor;
    }
}
