/*
 * Wizard page that shows the filing status of a submission, fetched from the GS service. The id it
 * sends is the AtlasEFiling's SubmissionID when one exists, and FilingInfo.EFileID otherwise. The
 * service returns parallel key and value arrays. These are put into a dictionary and copied onto
 * the labels inside panel1. If the call reports failure or anything throws, the panel is left
 * hidden and labWhat points the user to confirmation emails or support.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using Syvetix.StandAloneFiler;
using GSClientSecurityCommon.GSSecureService;
using Syvetix.GSUtils;
using Syvetix.WizardControl;



namespace Syvetix.Submitter.CommonPages
{
	/// <summary>
	/// Summary description for AutoEFileStatus.
	/// </summary>
	public class Status : Syvetix.WizardControl.WizardPage
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labSubmitted;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label labStatus;
		private System.Windows.Forms.Label labAckID;
		private System.Windows.Forms.Label labEFileID;
		private System.Windows.Forms.Label labAcknowledged;
		private System.Windows.Forms.RichTextBox richErrors;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labWhat;


		public Status()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}
		public override string WizGetHelp()	{ return "AutoEFileStatus"; }
		public override void WizSetupPage(NavigationDirection nd)
		{
			base.WizSetupPage (nd);

			try
			{
				// Set before the service call, so the Finish button set is used even when the
				// lookup fails.
				DisplayButtons = WizardButtonSets.StandardButtonsWithFinish;
				Syvetix.Submitter.CommonSubmitterWizardState ws = (Syvetix.Submitter.CommonSubmitterWizardState)State;
				string[] keys;
				string[] values;
				bool b = GSSubmitterUtils.GSService.GetGenericEFileStatus(out keys, out values,ws.AtlasEFiling != null ? ws.AtlasEFiling.SubmissionID : ws.FilingInfo.EFileID);
				// panel1 is hidden in the designer, so returning here shows only the support
				// message.
				if (!b)
				{
					labWhat.Text = "Please refer to your confirmation emails or contact ";
					labWhat.Text += GSUtils.GeneralProperties.GlobalThemeInfo.SupportName;
					labWhat.Text += " for status on your filing.";
					return;
				}
				panel1.Visible = true;

				Dictionary<string, string> hash = new Dictionary<string, string>();
				// Keys and values are paired by index, and a repeated key keeps its last value. A
				// values array shorter than keys throws, which the catch below handles.
				for (int i = 0; i < keys.Length; i++)
					hash[keys[i]] = values[i];

				// Each key read here must be present; a missing one throws KeyNotFoundException,
				// and the catch hides the panel again.
				labWhat.Text = string.Format("Status for {0} submission for '{1}' made at {2} EST.", ws.CrmSubType,  hash["CompanyName"].ToString(),hash["TransmittedTime"].ToString());
				labStatus.Text = hash["Status"].ToString();
				labEFileID.Text = hash["EFileID"].ToString();
				labSubmitted.Text = hash["TransmittedTime"].ToString()+ " EST";
				labAcknowledged.Text =  hash["AcknowledgedTime"].ToString();
				// An empty AcknowledgedTime means no acknowledgement yet, so the placeholder text
				// is shown instead of a time.
				if (labAcknowledged.Text.Length > 0) labAcknowledged.Text += " EST";
				else labAcknowledged.Text =  "Pending Acknowledgement";
				labAckID.Text = hash["GTXKey"].ToString();
				labStatus.Text = hash["Status"].ToString();
				// Removes every "Acknowledged " substring, so "Acknowledged Accepted" is shown as
				// "Accepted".
				labStatus.Text = labStatus.Text.Replace("Acknowledged ","");
				richErrors.Text = hash["ErrorString"].ToString();
				// Any error text shows the box and turns the status red; empty text hides the box
				// and keeps the status black.
				richErrors.Visible = richErrors.Text.Length > 0;
				labStatus.ForeColor = richErrors.Text.Length > 0 ? Color.Red : Color.Black;
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex,"Error getting 94x status.");
				// The panel may already be visible if the exception came after it was shown, so it
				// is hidden again rather than left half-filled.
				panel1.Visible = false;
                labWhat.Text = "Please refer to your confirmation emails or contact ";
                labWhat.Text += GSUtils.GeneralProperties.GlobalThemeInfo.SupportName;
                labWhat.Text += " for status on your filing.";
                return;
			}
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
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
			this.panel1 = new System.Windows.Forms.Panel();
			this.labSubmitted = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.labStatus = new System.Windows.Forms.Label();
			this.labAckID = new System.Windows.Forms.Label();
			this.labEFileID = new System.Windows.Forms.Label();
			this.labAcknowledged = new System.Windows.Forms.Label();
			this.richErrors = new System.Windows.Forms.RichTextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.labWhat = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.labSubmitted);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.labStatus);
			this.panel1.Controls.Add(this.labAckID);
			this.panel1.Controls.Add(this.labEFileID);
			this.panel1.Controls.Add(this.labAcknowledged);
			this.panel1.Controls.Add(this.richErrors);
			this.panel1.Controls.Add(this.label5);
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Location = new System.Drawing.Point(22, 59);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(464, 288);
			this.panel1.TabIndex = 14;
			this.panel1.Visible = false;
			// 
			// labSubmitted
			// 
			this.labSubmitted.Location = new System.Drawing.Point(136, 28);
			this.labSubmitted.Name = "labSubmitted";
			this.labSubmitted.Size = new System.Drawing.Size(280, 22);
			this.labSubmitted.TabIndex = 18;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 28);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 23);
			this.label1.TabIndex = 12;
			this.label1.Text = "Submitted:";
			// 
			// labStatus
			// 
			this.labStatus.Location = new System.Drawing.Point(136, 88);
			this.labStatus.Name = "labStatus";
			this.labStatus.Size = new System.Drawing.Size(304, 23);
			this.labStatus.TabIndex = 22;
			// 
			// labAckID
			// 
			this.labAckID.Location = new System.Drawing.Point(136, 68);
			this.labAckID.Name = "labAckID";
			this.labAckID.Size = new System.Drawing.Size(304, 23);
			this.labAckID.TabIndex = 21;
			// 
			// labEFileID
			// 
			this.labEFileID.Location = new System.Drawing.Point(136, 8);
			this.labEFileID.Name = "labEFileID";
			this.labEFileID.Size = new System.Drawing.Size(280, 23);
			this.labEFileID.TabIndex = 20;
			// 
			// labAcknowledged
			// 
			this.labAcknowledged.Location = new System.Drawing.Point(136, 48);
			this.labAcknowledged.Name = "labAcknowledged";
			this.labAcknowledged.Size = new System.Drawing.Size(280, 23);
			this.labAcknowledged.TabIndex = 19;
			// 
			// richErrors
			// 
			this.richErrors.Location = new System.Drawing.Point(16, 112);
			this.richErrors.Name = "richErrors";
			this.richErrors.Size = new System.Drawing.Size(440, 84);
			this.richErrors.TabIndex = 17;
			this.richErrors.Text = "";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 89);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(119, 23);
			this.label5.TabIndex = 16;
			this.label5.Text = "Status:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 68);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(119, 23);
			this.label4.TabIndex = 15;
			this.label4.Text = "Acknowledgment ID:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 23);
			this.label3.TabIndex = 14;
			this.label3.Text = "File ID:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 23);
			this.label2.TabIndex = 13;
			this.label2.Text = "Acknowledged:";
			// 
			// labWhat
			// 
			this.labWhat.Location = new System.Drawing.Point(14, 27);
			this.labWhat.Name = "labWhat";
			this.labWhat.Size = new System.Drawing.Size(456, 32);
			this.labWhat.TabIndex = 13;
			this.labWhat.Text = "Submission for [kidname] submitted at [yadda]";
			// 
			// Status
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.labWhat);
			this.Name = "Status";
			this.Size = new System.Drawing.Size(500, 375);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	
	}
}
