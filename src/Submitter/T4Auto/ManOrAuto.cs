/*
 * A wizard page where the user picks automatic or manual submission of a T4 report. On setup it
 * asks the EFP web service whether automatic submission may be offered, enables the automatic
 * radio button only if the answer is yes, and sets the description label to match. While the
 * automatic option is checked, the web access account number and code fields are shown. On leaving
 * the page, the choice and both entered values are copied into the shared T4AutoState, where
 * T4AutoSubmitter.GetNext reads AutoSubmission to pick the next page.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Syvetix.WizardControl;
using Syvetix.GSUtils;
using Syvetix.EFP;

namespace Syvetix.Submitter.T4Auto
{
	public class ManOrAuto : WizardPage
	{
		private System.Windows.Forms.RadioButton radAuto;
		private System.Windows.Forms.Label labAuto;
		private System.Windows.Forms.Label labManual;
		private System.Windows.Forms.RadioButton radManual;

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TextBox tbxWebAccessAccountNumber;
		private System.Windows.Forms.TextBox tbxWebAccessCode;
		private System.Windows.Forms.Label lblWebAccessAccountNumber;
		private System.Windows.Forms.Label lblWebAccessCode;
		
		public override string WizGetHelp() 
		{
			return "ManAuto";			
		}

		public ManOrAuto()
		{
			InitializeComponent();
		}
		public override void WizSetupPage(NavigationDirection nd) 
		{
			base.WizSetupPage (nd);
			try
			{
				// If this call throws, the error is only logged and radAuto keeps its earlier
				// Enabled value, which is false from InitializeComponent on the first visit, so
				// the page then offers manual submission only.
				radAuto.Enabled = Syvetix.EFP.EFPCommon.EFPWebService.Client.ShouldUseCanadaAutoSubmitterForGSC();
			}
			catch(Exception e)
			{
				Logger.WriteToLog("Unable to get whether or not to show the auto submitter for T4s", e);
			}
			if(!radAuto.Enabled)
				labAuto.Text = "The automatic submitter for this report has not yet been activated.  Please submit manually.";
			else
			{
				// CheckedChanged fires only when the check state changes, so the extra fields are
				// synced here when the page is shown again with the automatic option already
				// checked.
				ChangeExtraInfoVisibility(radAuto.Checked);
				labAuto.Text = "Before " + GeneralProperties.GlobalThemeInfo.CompanyName + " logs into the submission agency's servers and securely transmit your T4 information, please provide the information needed below.  Once transmitted, you will receive an EFile Identifier which can later be used to reference your submission.";
			}
		}

		/// <summary>
		/// Always returns true, so this page never blocks navigation; the web access values are
		/// stored even when manual submission is chosen.
		/// </summary>
		public override bool WizLeavingPage(NavigationDirection nd)
		{
			T4AutoState state = (T4AutoState)State;
			state.AutoSubmission = radAuto.Checked;
			state.webAccessAccountNumber = tbxWebAccessAccountNumber.Text;
            state.webAccessCode = tbxWebAccessCode.Text;
			return true;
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
			this.radAuto = new System.Windows.Forms.RadioButton();
			this.labAuto = new System.Windows.Forms.Label();
			this.labManual = new System.Windows.Forms.Label();
			this.radManual = new System.Windows.Forms.RadioButton();
			this.tbxWebAccessAccountNumber = new System.Windows.Forms.TextBox();
			this.tbxWebAccessCode = new System.Windows.Forms.TextBox();
			this.lblWebAccessAccountNumber = new System.Windows.Forms.Label();
			this.lblWebAccessCode = new System.Windows.Forms.Label();
			base.SuspendLayout();
			// 
			// radAuto
			// 
			this.radAuto.Enabled = false;
			this.radAuto.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radAuto.Location = new System.Drawing.Point(32, 32);
			this.radAuto.Name = "radAuto";
			this.radAuto.Size = new System.Drawing.Size(200, 24);
			this.radAuto.TabIndex = 0;
			this.radAuto.Text = "Automatic Submission";
			this.radAuto.CheckedChanged += new System.EventHandler(radAuto_CheckedChanged);
			this.labAuto.Location = new System.Drawing.Point(48, 52);
			this.labAuto.Name = "labAuto";
			this.labAuto.Size = new System.Drawing.Size(408, 57);
			this.labAuto.TabIndex = 1;
			this.labAuto.Text = "label1";
			// 
			// labManual
			// 
			this.labManual.Location = new System.Drawing.Point(48, 202);
			this.labManual.Name = "labManual";
			this.labManual.Size = new System.Drawing.Size(408, 64);
			this.labManual.TabIndex = 3;
			this.labManual.Text = "You will be given steps that guide you through the manual submission process.  Yo" +
				"u will submit via the internet and receive confirmation upon completion.";
			// 
			// radManual
			// 
			this.radManual.Checked = true;
			this.radManual.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radManual.Location = new System.Drawing.Point(32, 182);
			this.radManual.Name = "radManual";
			this.radManual.Size = new System.Drawing.Size(200, 24);
			this.radManual.TabIndex = 2;
			this.radManual.TabStop = true;
			this.radManual.Text = "Manual Submission";
			// 
			// tbxWebAccessAccountNumber
			// 
			this.tbxWebAccessAccountNumber.Location = new System.Drawing.Point(188, 124);
			this.tbxWebAccessAccountNumber.Name = "tbxWebAccessAccountNumber";
			this.tbxWebAccessAccountNumber.Size = new System.Drawing.Size(200, 20);
			this.tbxWebAccessAccountNumber.TabIndex = 4;
			this.tbxWebAccessAccountNumber.Visible = false;
			// 
			// tbxWebAccessCode
			// 
			this.tbxWebAccessCode.Location = new System.Drawing.Point(188, 150);
			this.tbxWebAccessCode.Name = "tbxWebAccessCode";
			this.tbxWebAccessCode.Size = new System.Drawing.Size(200, 20);
			this.tbxWebAccessCode.TabIndex = 5;
			this.tbxWebAccessCode.Visible = false;
			// 
			// lblWebAccessAccountNumber
			// 
			this.lblWebAccessAccountNumber.AutoSize = true;
			this.lblWebAccessAccountNumber.Location = new System.Drawing.Point(31, 127);
			this.lblWebAccessAccountNumber.Name = "lblWebAccessAccountNumber";
			this.lblWebAccessAccountNumber.Size = new System.Drawing.Size(151, 13);
			this.lblWebAccessAccountNumber.TabIndex = 6;
			this.lblWebAccessAccountNumber.Text = "Web Access Account Number";
			this.lblWebAccessAccountNumber.Visible = false;
			// 
			// lblWebAccessCode
			// 
			this.lblWebAccessCode.AutoSize = true;
			this.lblWebAccessCode.Location = new System.Drawing.Point(86, 153);
			this.lblWebAccessCode.Name = "lblWebAccessCode";
			this.lblWebAccessCode.Size = new System.Drawing.Size(96, 13);
			this.lblWebAccessCode.TabIndex = 7;
			this.lblWebAccessCode.Text = "Web Access Code";
			this.lblWebAccessCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblWebAccessCode.Visible = false;
			// 
			// ManOrAuto
			// 
			this.Controls.Add(this.lblWebAccessCode);
			this.Controls.Add(this.lblWebAccessAccountNumber);
			this.Controls.Add(this.tbxWebAccessCode);
			this.Controls.Add(this.tbxWebAccessAccountNumber);
			this.Controls.Add(this.labManual);
			this.Controls.Add(this.radManual);
			this.Controls.Add(this.labAuto);
			this.Controls.Add(this.radAuto);
			this.Name = "ManOrAuto";
			WizDescription = "Choose how you wish to submit this electronic report.";
			WizTitle = "Choose Submission Method";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private void radAuto_CheckedChanged(object sender, EventArgs e)
		{
			this.ChangeExtraInfoVisibility(radAuto.Checked);
		}
		
		/// <summary>
		/// The two labels and the two text boxes are always shown or hidden together.
		/// </summary>
		private void ChangeExtraInfoVisibility(bool visibility)
        {
			lblWebAccessAccountNumber.Visible = visibility;
            lblWebAccessCode.Visible = visibility;
            tbxWebAccessCode.Visible = visibility;
            tbxWebAccessAccountNumber.Visible = visibility;
        }
	}
}
