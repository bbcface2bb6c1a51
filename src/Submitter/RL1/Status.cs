using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Syvetix.Submitter.RL1
{
	/// <summary>
	/// Summary description for Status.
	/// </summary>
	public class Status : Syvetix.WizardControl.WizardPage
	{
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public override string WizGetHelp()
		{
			return "RL1Status";
		}

		/// <summary>
		/// Reached when a filing from history already has an EFile ID. Status arrives by email, so
		/// this page only shows a fixed message.
		/// </summary>
		public Status()
		{

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		/// <summary>
		/// No page-specific setup beyond the base page.
		/// </summary>
		public override void WizSetupPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			base.WizSetupPage (nd);
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
		#endregion
	}
}
