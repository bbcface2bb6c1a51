// Stand-in for the EFP library's advanced editor (the maker's editor cannot be had here): designer code of
// the plain dialog.
namespace Syvetix.EFP.Editor
{
    partial class PTSEditForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labTitle;
        private System.Windows.Forms.DataGridView gridData;
        private System.Windows.Forms.Panel panButtons;
        private System.Windows.Forms.Button bOK;
        private System.Windows.Forms.Button bCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labTitle = new System.Windows.Forms.Label();
            this.gridData = new System.Windows.Forms.DataGridView();
            this.panButtons = new System.Windows.Forms.Panel();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.gridData)).BeginInit();
            this.panButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // labTitle
            // 
            this.labTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labTitle.Height = 28;
            this.labTitle.Name = "labTitle";
            this.labTitle.Padding = new System.Windows.Forms.Padding(6);
            // 
            // gridData
            // 
            this.gridData.AllowUserToAddRows = false;
            this.gridData.AllowUserToDeleteRows = false;
            this.gridData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridData.Name = "gridData";
            this.gridData.ReadOnly = true;
            // 
            // panButtons
            // 
            this.panButtons.Controls.Add(this.bOK);
            this.panButtons.Controls.Add(this.bCancel);
            this.panButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panButtons.Height = 40;
            this.panButtons.Name = "panButtons";
            // 
            // bOK
            // 
            this.bOK.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOK.Location = new System.Drawing.Point(526, 8);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(75, 23);
            this.bOK.Text = "OK";
            // 
            // bCancel
            // 
            this.bCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(607, 8);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.Text = "Cancel";
            // 
            // PTSEditForm
            // 
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(690, 420);
            this.Controls.Add(this.gridData);
            this.Controls.Add(this.panButtons);
            this.Controls.Add(this.labTitle);
            this.Name = "PTSEditForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.gridData)).EndInit();
            this.panButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
