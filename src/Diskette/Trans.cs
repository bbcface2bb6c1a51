using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syvetix.StandAloneFiler;
using Syvetix.WizardControl;

namespace Syvetix.Diskette
{
	public class TransControl : System.Windows.Forms.UserControl
	{
		private TransmittalScreen ts;
		private System.Windows.Forms.Label labName;
		private System.Windows.Forms.LinkLabel linkSite;
		private System.Windows.Forms.Label labDesc;
		private System.Windows.Forms.LinkLabel linkGreen;
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// One transmittal form entry: its name, its description and a link for each URL.
		/// </summary>
		public TransControl(TransmittalFormInfo tfi, TransmittalScreen newts)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			ts = newts;

			labName.Text=tfi.Name;
			labDesc.Text=tfi.Description;
			
			//If they have the link property filled in then display 
			//the links... similar to the recommended software site list
			//This way you can associate more than one web site with your form
			//and the title of that link. You need to use a special character (~) to
			//seperate the names and the titles.
			if(tfi.Link!=null && tfi.Link.Trim()!=String.Empty)
			{
				// Link and LinkName pair by index after splitting on '~'. Names missing from
				// LinkName (it is null on the output-folder path) are blank.
				String[] urls = tfi.Link.Split("~".ToCharArray());
				String[] names = (tfi.LinkName ?? "").Split("~".ToCharArray());
				if (names.Length < urls.Length)
					Array.Resize(ref names, urls.Length);

				linkSite.Text="";
				linkSite.Links.Clear();
				for(int i=0; i<urls.Length; i++)
				{
					//Make sure the URL is not null
					if(urls[i] != null && urls[i].Trim() != String.Empty)
					{
                        // The start is captured before appending so that each link covers only its
                        // name, not the "\r\n". For names "A~Form B", the links are (0,1) and
                        // (3,6).
                        int startPos = linkSite.Text.Length;

						// A blank name falls back to "Official Form". Blank URLs produce no line
						// at all.
						if(names[i]==null || names[i].Trim()==String.Empty)
							names[i]="Official Form";

						linkSite.Text += names[i] + "\r\n";
						linkSite.Links.Add(startPos, names[i].Length, urls[i]);
					}
				}
				linkSite.Visible=true;
			}
			else
			{
				linkSite.Visible=false;
			}
			linkGreen.Visible=false;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labName = new System.Windows.Forms.Label();
			this.linkSite = new System.Windows.Forms.LinkLabel();
			this.labDesc = new System.Windows.Forms.Label();
			this.linkGreen = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// labName
			// 
			this.labName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labName.Location = new System.Drawing.Point(8, 0);
			this.labName.Name = "labName";
			this.labName.Size = new System.Drawing.Size(456, 40);
			this.labName.TabIndex = 0;
			this.labName.Text = "labName";
			// 
			// linkSite
			// 
			this.linkSite.Location = new System.Drawing.Point(8, 80);
			this.linkSite.Name = "linkSite";
			this.linkSite.Size = new System.Drawing.Size(456, 40);
			this.linkSite.TabIndex = 1;
			this.linkSite.TabStop = true;
			this.linkSite.Text = "linkSite";
			this.linkSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSite_LinkClicked);
			// 
			// labDesc
			// 
			this.labDesc.Location = new System.Drawing.Point(8, 40);
			this.labDesc.Name = "labDesc";
			this.labDesc.Size = new System.Drawing.Size(456, 40);
			this.labDesc.TabIndex = 2;
			this.labDesc.Text = "labDesc";
			// 
			// linkGreen
			// 
			this.linkGreen.LinkArea = new System.Windows.Forms.LinkArea(42, 45);
			this.linkGreen.Location = new System.Drawing.Point(8, 120);
			this.linkGreen.Name = "linkGreen";
			this.linkGreen.Size = new System.Drawing.Size(240, 23);
			this.linkGreen.TabIndex = 4;
			this.linkGreen.TabStop = true;
			this.linkGreen.Text = "To use an online verson of the form click here.";
			// 
			// TransControl
			// 
			this.Controls.Add(this.linkGreen);
			this.Controls.Add(this.labDesc);
			this.Controls.Add(this.linkSite);
			this.Controls.Add(this.labName);
			this.Name = "TransControl";
			this.Size = new System.Drawing.Size(472, 144);
			this.ResumeLayout(false);

		}
		#endregion
		private void linkSite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Opens the clicked link's URL in Internet Explorer. A launch failure is silently
				// ignored.
				System.Diagnostics.Process.Start("iexplore",e.Link.LinkData.ToString());
			}
			catch{}
		}
	}

	/// <summary>
	/// Wizard page that lists every transmittal form to enclose with a mailed e-file.
	/// </summary>
	public class TransForm : Syvetix.WizardControl.WizardPage
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label labDesc;
		private System.Windows.Forms.LinkLabel linkSite;
		private System.Windows.Forms.Label labName;
		private System.Windows.Forms.Label litGreen;
		private System.Windows.Forms.LinkLabel linkGreen;
		private System.Windows.Forms.Panel pTransForms;
		
		DisketteSubmitterWizState disketteSubmitterWizardState;

		public TransForm()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		public override void WizSetupPage(NavigationDirection nd)
		{
			disketteSubmitterWizardState = (DisketteSubmitterWizState) State;

			this.SuspendLayout();
			for(int i=0; i<disketteSubmitterWizardState.TransmittalFormInfos.Count; i++)
			{
				TransControl tc = new TransControl(disketteSubmitterWizardState.TransmittalFormInfos[i],disketteSubmitterWizardState.TransmittalScreen);
				// The 144-pixel stride equals the TransControl height. For example, i=2 sits at
				// y=296, and the AutoScroll panel scrolls past its 160-pixel height.
				tc.Location = new Point(8,144*i+8);
				pTransForms.Controls.Add(tc);
			}
			// The transmittal screen opens from linkGreen, named after its form, when a form was built.
			litGreen.Visible = linkGreen.Visible = disketteSubmitterWizardState.TransmittalScreen.HaveForm;
			linkGreen.Text = disketteSubmitterWizardState.TransmittalScreen.Text;
			this.ResumeLayout();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.labDesc = new System.Windows.Forms.Label();
			this.linkSite = new System.Windows.Forms.LinkLabel();
			this.labName = new System.Windows.Forms.Label();
			this.litGreen = new System.Windows.Forms.Label();
			this.linkGreen = new System.Windows.Forms.LinkLabel();
			this.pTransForms = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(480, 32);
			this.label1.TabIndex = 0;
			this.label1.Text = "When sending your E-File through the mail, you must also include a form inside yo" +
				"ur envelope.  Information about this form can be found below.";
			// 
			// labDesc
			// 
			this.labDesc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labDesc.Location = new System.Drawing.Point(16, 80);
			this.labDesc.Name = "labDesc";
			this.labDesc.Size = new System.Drawing.Size(472, 48);
			this.labDesc.TabIndex = 2;
			// 
			// linkSite
			// 
			this.linkSite.Location = new System.Drawing.Point(16, 128);
			this.linkSite.Name = "linkSite";
			this.linkSite.Size = new System.Drawing.Size(472, 23);
			this.linkSite.TabIndex = 4;
			this.linkSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSite_LinkClicked);
			// 
			// labName
			// 
			this.labName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labName.Location = new System.Drawing.Point(16, 56);
			this.labName.Name = "labName";
			this.labName.Size = new System.Drawing.Size(472, 23);
			this.labName.TabIndex = 1;
			// 
			// litGreen
			// 
			this.litGreen.Location = new System.Drawing.Point(16, 208);
			this.litGreen.Name = "litGreen";
			this.litGreen.Size = new System.Drawing.Size(408, 23);
			this.litGreen.TabIndex = 5;
			this.litGreen.Text = "To work with partially completed version of the form, click below:";
			// 
			// linkGreen
			// 
			this.linkGreen.Location = new System.Drawing.Point(16, 224);
			this.linkGreen.Name = "linkGreen";
			this.linkGreen.Size = new System.Drawing.Size(472, 23);
			this.linkGreen.TabIndex = 6;
			this.linkGreen.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkGreen_LinkClicked);
			// 
			// pTransForms
			// 
			this.pTransForms.AutoScroll = true;
			this.pTransForms.Location = new System.Drawing.Point(8, 40);
			this.pTransForms.Name = "pTransForms";
			this.pTransForms.Size = new System.Drawing.Size(488, 160);
			this.pTransForms.TabIndex = 7;
			// 
			// TransForm
			// 
			this.Controls.Add(this.pTransForms);
			this.Controls.Add(this.linkGreen);
			this.Controls.Add(this.litGreen);
			this.Controls.Add(this.linkSite);
			this.Controls.Add(this.labDesc);
			this.Controls.Add(this.labName);
			this.Controls.Add(this.label1);
			this.Name = "TransForm";
			this.Size = new System.Drawing.Size(504, 280);
			this.WizDescription = "Print out forms that must be included in the envelope along with your E-File";
			this.WizTitle = "Transmittal Forms";
			this.ResumeLayout(false);

		}
		#endregion

		private void linkSite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start("iexplore",(string) linkSite.Tag);
			}
			catch{}
		}

		private void linkGreen_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Opens the transmittal screen modally and blocks the wizard until it closes.
			disketteSubmitterWizardState.TransmittalScreen.ShowDialog();
		}
	}
}
