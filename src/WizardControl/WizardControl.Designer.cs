namespace Syvetix.WizardControl
{
    partial class WizardControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.panHeader = new System.Windows.Forms.Panel();
            this.lbDescription = new System.Windows.Forms.Label();
            this.lbTitle = new System.Windows.Forms.Label();
            this.picThumbnail = new System.Windows.Forms.PictureBox();
            this.panSplit = new System.Windows.Forms.Panel();
            this.panContent = new System.Windows.Forms.Panel();
            this.panButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.bHelp = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.bFinish = new System.Windows.Forms.Button();
            this.bNext = new System.Windows.Forms.Button();
            this.bBack = new System.Windows.Forms.Button();
            this.panHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picThumbnail)).BeginInit();
            this.panButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panHeader
            // 
            this.panHeader.BackColor = System.Drawing.Color.White;
            this.panHeader.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panHeader.Controls.Add(this.lbDescription);
            this.panHeader.Controls.Add(this.lbTitle);
            this.panHeader.Controls.Add(this.picThumbnail);
            this.panHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panHeader.Location = new System.Drawing.Point(0, 0);
            this.panHeader.Name = "panHeader";
            this.panHeader.Size = new System.Drawing.Size(500, 64);
            this.panHeader.TabIndex = 0;
            this.panHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.panHeader_Paint);
            // 
            // lbDescription
            // 
            this.lbDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbDescription.BackColor = System.Drawing.Color.Transparent;
            this.lbDescription.Location = new System.Drawing.Point(24, 34);
            this.lbDescription.Name = "lbDescription";
            this.lbDescription.Size = new System.Drawing.Size(408, 28);
            this.lbDescription.TabIndex = 1;
            // 
            // lbTitle
            // 
            this.lbTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbTitle.BackColor = System.Drawing.Color.Transparent;
            this.lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lbTitle.Location = new System.Drawing.Point(12, 6);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new System.Drawing.Size(420, 28);
            this.lbTitle.TabIndex = 0;
            // 
            // picThumbnail
            // 
            this.picThumbnail.BackColor = System.Drawing.Color.Transparent;
            this.picThumbnail.Dock = System.Windows.Forms.DockStyle.Right;
            this.picThumbnail.Location = new System.Drawing.Point(436, 0);
            this.picThumbnail.Name = "picThumbnail";
            this.picThumbnail.Size = new System.Drawing.Size(64, 64);
            this.picThumbnail.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picThumbnail.TabIndex = 2;
            this.picThumbnail.TabStop = false;
            // 
            // panSplit
            // 
            this.panSplit.Dock = System.Windows.Forms.DockStyle.Top;
            this.panSplit.Location = new System.Drawing.Point(0, 64);
            this.panSplit.Name = "panSplit";
            this.panSplit.Size = new System.Drawing.Size(500, 2);
            this.panSplit.TabIndex = 1;
            this.panSplit.Paint += new System.Windows.Forms.PaintEventHandler(this.panSplit_Paint);
            // 
            // panContent
            // 
            this.panContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panContent.Location = new System.Drawing.Point(0, 66);
            this.panContent.Name = "panContent";
            this.panContent.Size = new System.Drawing.Size(500, 375);
            this.panContent.TabIndex = 2;
            // 
            // panButtons
            // 
            this.panButtons.Controls.Add(this.bHelp);
            this.panButtons.Controls.Add(this.bCancel);
            this.panButtons.Controls.Add(this.bFinish);
            this.panButtons.Controls.Add(this.bNext);
            this.panButtons.Controls.Add(this.bBack);
            this.panButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.panButtons.Location = new System.Drawing.Point(0, 441);
            this.panButtons.Name = "panButtons";
            this.panButtons.Padding = new System.Windows.Forms.Padding(4, 6, 4, 4);
            this.panButtons.Size = new System.Drawing.Size(500, 40);
            this.panButtons.TabIndex = 3;
            // 
            // bHelp
            // 
            this.bHelp.Name = "bHelp";
            this.bHelp.Size = new System.Drawing.Size(75, 23);
            this.bHelp.TabIndex = 4;
            this.bHelp.Text = "Help";
            this.bHelp.Click += new System.EventHandler(this.bHelp_Click);
            // 
            // bCancel
            // 
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 3;
            this.bCancel.Text = "Cancel";
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // bFinish
            // 
            this.bFinish.Name = "bFinish";
            this.bFinish.Size = new System.Drawing.Size(75, 23);
            this.bFinish.TabIndex = 2;
            this.bFinish.Text = "Finish";
            this.bFinish.Click += new System.EventHandler(this.bFinish_Click);
            // 
            // bNext
            // 
            this.bNext.Name = "bNext";
            this.bNext.Size = new System.Drawing.Size(75, 23);
            this.bNext.TabIndex = 1;
            this.bNext.Text = "Next >";
            this.bNext.Click += new System.EventHandler(this.bNext_Click);
            // 
            // bBack
            // 
            this.bBack.Name = "bBack";
            this.bBack.Size = new System.Drawing.Size(75, 23);
            this.bBack.TabIndex = 0;
            this.bBack.Text = "< Back";
            this.bBack.Click += new System.EventHandler(this.bBack_Click);
            // 
            // WizardControl
            // 
            this.Controls.Add(this.panContent);
            this.Controls.Add(this.panSplit);
            this.Controls.Add(this.panHeader);
            this.Controls.Add(this.panButtons);
            this.Name = "WizardControl";
            this.Size = new System.Drawing.Size(500, 481);
            this.panHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picThumbnail)).EndInit();
            this.panButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panHeader;
        private System.Windows.Forms.Label lbTitle;
        private System.Windows.Forms.Label lbDescription;
        private System.Windows.Forms.PictureBox picThumbnail;
        private System.Windows.Forms.Panel panSplit;
        private System.Windows.Forms.Panel panContent;
        private System.Windows.Forms.FlowLayoutPanel panButtons;
        private System.Windows.Forms.Button bBack;
        private System.Windows.Forms.Button bNext;
        private System.Windows.Forms.Button bFinish;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Button bHelp;
    }
}
