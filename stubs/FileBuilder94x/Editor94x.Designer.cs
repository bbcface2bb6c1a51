// Stand-in for the 94x advanced-mode editor (designer part): a read-only text box and a Close button.

namespace Syvetix.Forms
{
    partial class Editor94x
    {
        private System.Windows.Forms.TextBox txtFile;
        private System.Windows.Forms.Button bClose;

        private void InitializeComponent()
        {
            this.txtFile = new System.Windows.Forms.TextBox();
            this.bClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtFile
            // 
            this.txtFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtFile.Multiline = true;
            this.txtFile.Name = "txtFile";
            this.txtFile.ReadOnly = true;
            this.txtFile.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtFile.WordWrap = false;
            // 
            // bClose
            // 
            this.bClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bClose.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bClose.Name = "bClose";
            this.bClose.Text = "Close";
            // 
            // Editor94x
            // 
            this.AcceptButton = this.bClose;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.bClose);
            this.Name = "Editor94x";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
