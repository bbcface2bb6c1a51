/*
 * Reads the filing's input XML, builds and submits a self-submission through EFPCore, then polls
 * its status every 10 seconds until it succeeds, fails or is cancelled. WizPerformPageAction
 * starts transmission; SubmitFile stores the submission ID in RL1State, where the cancel button
 * and the timer handler read it. Leaving asks for confirmation unless the completion panel is
 * showing, then calls OnSubmissionComplete.
 */
using System;
using System.Timers;
using System.Drawing;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;
using Syvetix.GSUtils;
using System.IO;
using Syvetix.EFP;

namespace Syvetix.Submitter.RL1
{
	/// <summary>
	/// Submit the Report
	/// </summary>
	public class Submit : Syvetix.WizardControl.WizardPage
	{
		private RL1State ws; //my state
		private System.Windows.Forms.Label labDone;
		private System.Windows.Forms.Panel panTransmit;
		private System.Windows.Forms.PictureBox picTransmit;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Panel panCompleted;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private PictureBox pictureBox4;
		private PictureBox pictureBox5;
		private System.Windows.Forms.Label labTrans;
		private System.Windows.Forms.Button bCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
        
		/// <summary>
		/// A Windows Forms timer raises Tick on the UI thread, so the handler can update labels and
		/// buttons directly.
		/// </summary>
		private System.Windows.Forms.Timer statusTimer = new System.Windows.Forms.Timer();
            
		public Submit()
		{	
			InitializeComponent();
			// The handler is attached once here; SubmitFile only stops and restarts the timer.
			statusTimer.Tick += new EventHandler(statusTimer_Tick);
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Submit));
			this.labDone = new System.Windows.Forms.Label();
			this.panTransmit = new System.Windows.Forms.Panel();
			this.labTrans = new System.Windows.Forms.Label();
			this.picTransmit = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.panCompleted = new System.Windows.Forms.Panel();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.bCancel = new System.Windows.Forms.Button();
			this.panTransmit.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picTransmit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.panCompleted.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			this.SuspendLayout();
			// 
			// labDone
			// 
			this.labDone.Location = new System.Drawing.Point(16, 96);
			this.labDone.Name = "labDone";
			this.labDone.Size = new System.Drawing.Size(384, 48);
			this.labDone.TabIndex = 15;
			this.labDone.Text = "Your RL1 has been successfully reported.  A confirmation email has been sent to t" + 
				"he address entered on the previous screen.";
			// 
			// panTransmit
			// 
			this.panTransmit.Controls.Add(this.labTrans);
			this.panTransmit.Controls.Add(this.picTransmit);
			this.panTransmit.Location = new System.Drawing.Point(8, 8);
			this.panTransmit.Name = "panTransmit";
			this.panTransmit.Size = new System.Drawing.Size(480, 48);
			this.panTransmit.TabIndex = 18;
			// 
			// labTrans
			// 
			this.labTrans.Location = new System.Drawing.Point(48, 13);
			this.labTrans.Name = "labTrans";
			this.labTrans.Size = new System.Drawing.Size(424, 32);
			this.labTrans.TabIndex = 20;
			this.labTrans.Text = "Your file is being transmitted.  This could take several minutes.  If you would n" + 
				"ot like to wait, you will be receiving confirmation emails as the status of your" + 
				" file changes.";
			// 
			// picTransmit
			// 
			this.picTransmit.Image = ((System.Drawing.Image)(resources.GetObject("picTransmit.Image")));
			this.picTransmit.Location = new System.Drawing.Point(8, 8);
			this.picTransmit.Name = "picTransmit";
			this.picTransmit.Size = new System.Drawing.Size(32, 32);
			this.picTransmit.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picTransmit.TabIndex = 19;
			this.picTransmit.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(32, 8);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 19;
			this.pictureBox1.TabStop = false;
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(32, 48);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(32, 32);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox2.TabIndex = 20;
			this.pictureBox2.TabStop = false;
			// 
			// panCompleted
			// 
			this.panCompleted.BackColor = System.Drawing.Color.White;
			this.panCompleted.Controls.Add(this.pictureBox5);
			this.panCompleted.Controls.Add(this.pictureBox4);
			this.panCompleted.Controls.Add(this.label3);
			this.panCompleted.Controls.Add(this.label2);
			this.panCompleted.Controls.Add(this.pictureBox1);
			this.panCompleted.Controls.Add(this.pictureBox2);
			this.panCompleted.Controls.Add(this.labDone);
			this.panCompleted.Location = new System.Drawing.Point(8, 56);
			this.panCompleted.Name = "panCompleted";
			this.panCompleted.Size = new System.Drawing.Size(480, 192);
			this.panCompleted.TabIndex = 22;
			this.panCompleted.Paint += new System.Windows.Forms.PaintEventHandler(this.panCompleted_Paint);
			// 
			// pictureBox5
			// 
			this.pictureBox5.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox5.Image")));
			this.pictureBox5.Location = new System.Drawing.Point(8, 58);
			this.pictureBox5.Name = "pictureBox5";
			this.pictureBox5.Size = new System.Drawing.Size(20, 20);
			this.pictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox5.TabIndex = 26;
			this.pictureBox5.TabStop = false;
			// 
			// pictureBox4
			// 
			this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
			this.pictureBox4.Location = new System.Drawing.Point(8, 18);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(20, 20);
			this.pictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox4.TabIndex = 25;
			this.pictureBox4.TabStop = false;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(72, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(168, 23);
			this.label3.TabIndex = 23;
			this.label3.Text = "E-File Received";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(72, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(168, 23);
			this.label2.TabIndex = 22;
			this.label2.Text = "Electronic Report Created";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// bCancel
			// 
			this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bCancel.Location = new System.Drawing.Point(56, 56);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(112, 23);
			this.bCancel.TabIndex = 30;
			this.bCancel.Text = "Cancel Submission";
			this.bCancel.Visible = false;
			this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
			// 
			// Submit
			// 
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.panTransmit);
			this.Controls.Add(this.panCompleted);
			this.Name = "Submit";
			this.Size = new System.Drawing.Size(500, 272);
			this.StateName = "InternetSubmitterWizardState";
			this.WizDescription = "Transmitting EFile";
			this.WizTitle = "EFiling your Form";
			this.panTransmit.ResumeLayout(false);
			this.panTransmit.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picTransmit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.panCompleted.ResumeLayout(false);
			this.panCompleted.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		public override string WizGetHelp()
		{
			return "SubmitRL1";
		}

		public override void WizSetupPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			// ws is assigned only here, so the page action, cancel and timer all depend on this
			// running first.
			ws = (RL1State) base.State;
			DisplayButtons = Syvetix.WizardControl.WizardButtonSets.StandardButtonsWithFinish;
		}

		public override bool WizLeavingPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			//tell about termination of connection	
			if(!panCompleted.Visible && System.Windows.Forms.DialogResult.No ==
				System.Windows.Forms.MessageBox.Show("You have not yet transmitted your electronic report.  Are you sure you wish to quit?", "Confirm Finish", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question))
				return false;
	
			// Exceptions from the completion callback are swallowed, so leaving still proceeds.
			try
			{
				ws.OnSubmissionComplete(true);
			}
			catch{}
			return true;
		}

        public override void WizPerformPageAction(Syvetix.WizardControl.NavigationDirection nd)
        {
            // The sender and event arguments are not used, so passing null is enough.
            bTransmit_Click(null, null);
        }


		private void bTransmit_Click(object sender, System.EventArgs e)
		{
			// Hiding the completion panel here makes a later exit prompt until the timer reports
			// success.
			panCompleted.Visible = false;
			panTransmit.Visible = true;
			labTrans.Text = "Preparing to submit your file.";
			picTransmit.Enabled = true;
			try
			{
				// A false result is shown as a cancellation, the animation is hidden and polling
				// is not started.
				if(!SubmitFile())
				{
					labTrans.Text = "Submission cancelled.";
					picTransmit.Visible = false;
					Cursor = Cursors.Default;
					return;	
				}
				bCancel.Visible = true;
				labTrans.Text = "Your file is being transmitted.  This could take several minutes.  If you would not like to wait, you will be receiving confirmation emails as the status of your file changes.";
				Cursor = Cursors.WaitCursor;
				
			}
			catch(UserFriendlyException ufe)
			{
				// Both catches re-enable Previous so the user can go back and retry. A
				// UserFriendlyException shows its own message, while any other error shows a
				// generic text naming support.
				Syvetix.GSUtils.Logger.WriteToLog(ufe,"ufe rror transmitting RL1 file.");
				labTrans.Text = "Submission failed";
				picTransmit.Visible = false;
				base.WizButtonsEnablePrev();
				Cursor = Cursors.Default;
				VisualUtils.ShowError(ufe.Message, "Submission Error");
			}
			catch(Exception ee)
			{
				Syvetix.GSUtils.Logger.WriteToLog(ee,"Error transmitting RL1 file.");
				labTrans.Text = "Submission failed";
				picTransmit.Visible = false;
				base.WizButtonsEnablePrev();
				Cursor = Cursors.Default;
				VisualUtils.ShowError("An unexpected error occurred while submitting your file.  Please try again and, if the problem persists, contact " + Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.SupportName +
					".", "Submission Error");
			}

		}

        private bool SubmitFile()
        {
			int atlasID;
			byte[] content = null;
			//read the file
			using(FileStream fs = new FileStream(ws.FilingInfo.InputXML, FileMode.Open, FileAccess.Read))
			{
				BinaryReader tr = new BinaryReader(fs);
				// The length comes from FileInfo. Convert.ToInt32 throws for files over
				// int.MaxValue bytes, and the generic catch in bTransmit_Click handles that.
				long fileLength = new FileInfo(ws.FilingInfo.InputXML).Length;
				content = tr.ReadBytes(Convert.ToInt32(fileLength));
			}

			JurType jurType = new JurType(ws.FilingInfo.JurisdictionAbbr, ws.FilingInfo.TaxType, ws.FilingInfo.SubType);
			atlasID = EFPCore.GetAtlasID(SubmissionType.SelfSubmit, jurType.AtlasJurisdiction, jurType.AtlasType, "Annual");
			// The reporting period is the whole calendar year of RepDate: January 1 to December 31
			// of that year Y.
			DateTime startDate = new DateTime(ws.FilingInfo.RepDate.Year, 1, 1);
            DateTime endDate = new DateTime(ws.FilingInfo.RepDate.Year, 12, 31);
			
			// March 1 of Y + 1 minus one day gives the last day of February, which is February 29
			// when Y + 1 is a leap year and February 28 otherwise.
			DateTime dateDue = new DateTime(ws.FilingInfo.RepDate.Year + 1, 03, 1).AddDays(-1.0);

			bool sendTest = false;
			if (SubmitterUtils.DoTestSubmission(GeneralProperties.AtParks, ws.RegistrationInfo.ParentCompanyID, "TEST_SUBMISSION_KEY"))
			{
				sendTest = true;
			}

			EFPCore.BuildResult ebr = EFPCore.BuildForSelfSubmit(new XmlDataProvider(content), SubmissionType.SelfSubmit, atlasID, startDate, endDate, SourceWorkspaceType.ImportFileWorkspace);
			// The two web access values are added after the build. They are empty strings if the
			// user never filled them in, since RL1State starts them empty.
			ebr.SubmissionParameters.Add(new SubmissionParameter("WebAccessAccountNumber", ws.webAccessAccountNumber));
			ebr.SubmissionParameters.Add(new SubmissionParameter("WebAccessCode", ws.webAccessCode));

			string submissionID = EFPCore.SubmitForEFP(ebr, SubmissionType.SelfSubmit, atlasID, startDate, endDate, ws.FilingInfo.RepDate, dateDue,
					ws.RegistrationInfo.ParentCompanyID, ws.RegistrationInfo.TheirID, ws.RegistrationInfo.TheirCompanyName,
					EFPCore.GetContactID(ws.FilingInfo.ContactInfo.Name, ws.FilingInfo.ContactInfo.Email, ws.FilingInfo.ContactInfo.Phone, ws.FilingInfo.ContactInfo.PhoneExt, ws.RegistrationInfo.ParentCompanyID),
					SourceWorkspaceType.ImportFileWorkspace, ws.RegistrationInfo.ParentCompanyID, ws.RegistrationInfo.ParentCompanyID, sendTest, null);



			// The ID is saved before polling starts, because both bCancel_Click and
			// statusTimer_Tick send it to EFPCore.
			ws.submissionID = submissionID;
			//check status every 10 seconds
            statusTimer.Stop();
			// Stopping first means a repeated transmission restarts the full 10 000 ms countdown.
			statusTimer.Interval = 10000;
            statusTimer.Start();
            return true;
        }

		private void panCompleted_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		
		}

		private void bCancel_Click(object sender, System.EventArgs e)
		{
			// The button stays disabled even when the cancel request fails.
			bCancel.Enabled = false;
			// When the cancel is refused, the message depends on whether success has already been
			// shown. Otherwise the flag set below makes the next tick return without polling.
			if(!EFPCore.CancelSubmission(ws.submissionID, "Cancel Requested by Client"))
			{
				if(panCompleted.Visible)
				{
					VisualUtils.ShowInfo("Your RL1 submission could not be cancelled because " +
						"it has already been received.", "RL1 could not be Cancelled.");
				}
				else
				{
					VisualUtils.ShowInfo("Your RL1 submission could not be cancelled because " +
						"it is actively being transmitted.", "RL1 could not be Cancelled.");
				}
				return;
			}
			Cursor = Cursors.Default;
			labTrans.Text = "Your transmission has been cancelled.";
			picTransmit.Enabled = false;
			submissionCancelled = true;
		}
		/// <summary>
		/// Set only by bCancel_Click and never cleared.
		/// </summary>
		bool submissionCancelled = false;
		private void statusTimer_Tick(object sender, System.EventArgs e)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
                // Stopping at once keeps a slow status call from overlapping the next tick.
                // Polling resumes only for a pending status or a WebException.
                statusTimer.Stop();
				if(submissionCancelled) 
				{
					Cursor = Cursors.Default;	
					return;
				}
				//get the status
				SubmissionStatus status = Syvetix.EFP.EFPCore.GetSubmissionStatus(ws.submissionID);
				// Failure disables Finish and re-enables Previous. The timer stays stopped, so no
				// further status is fetched.
				if(SubmissionStatus.Failed == status)
				{
					VisualUtils.ShowError("Your RL1 submission has been rejected.  You should receive an email shortly with more information about the rejection.", "Submission Error");
					WizButtonsDisableFinish();
					labTrans.Text = "File not Transmitted.";
					WizButtonsEnablePrev();
					bCancel.Visible = false;
				}
				else if(SubmissionStatus.Successful == status)
				{
					// Showing the completion panel also lets WizLeavingPage finish without a
					// confirmation prompt.
					panCompleted.Visible = true;
					labTrans.Text = "RL1 Transmitted";
					picTransmit.Enabled = false;
					Cursor = Cursors.Default;
					WizButtonsEnableFinish();
					WizButtonsEnablePrev();
					Logger.WriteToLog("User has submitted RL1.");
					bCancel.Visible = false;
				}
				else
					statusTimer.Start();
			}
			catch(WebException te)
			{
				// A network error, such as a timeout on the status request, is only logged and
				// polling continues.
				Logger.WriteToLog(te, "Time Out on get status.");
				statusTimer.Start();
			}
			catch(Exception ee)
			{
				// Any other error ends polling and re-enables Previous so the user can retry.
				Logger.WriteToLog(ee,"Error transmitting RL1 file.");
				VisualUtils.ShowError("An unexpected error occurred while submitting your file.  Please try again and, if the problem persists, contact " + Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.SupportName +
					".", "Submission Error");
				labTrans.Text = "File not Transmitted.";
				WizButtonsEnablePrev();
				bCancel.Visible = false;
			}
		}
	}
}
