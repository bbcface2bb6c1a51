/*
 * A wizard page with one fixed label telling the user to check email for the submission's status.
 * T4AutoSubmitter.GetNext shows it instead of ManOrAuto when the filing comes from history and
 * already has an EFileID.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.GSUtils;
using Syvetix.WizardControl;

namespace Syvetix.Submitter.T4Auto
{
	/// <summary>
	/// The status page for an auto submission
	/// </summary>
	public class Status : WizardPage
	{
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components = null;
		
		public override string WizGetHelp() 
		{
			return "T4AutoStatus";			
		}

		public Status()
		{
			InitializeComponent();

		}
		public override void WizSetupPage(NavigationDirection nd) 
		{
			base.WizSetupPage (nd);			
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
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
			this.Controls.Add(this.label1);
			// 
			// Status
			// 
			this.Name = "Status";
			WizDescription = "Please follow the intsructions below.";
			WizTitle = "Manual Submission";
			this.ResumeLayout(false);
		}
	}
}
