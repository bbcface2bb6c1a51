/*
 * Wizard page that sends a 94x e-file through web services and shows its progress. WizSetupPage
 * stores the wizard state in ws. The page action runs bTransmit_Click, which calls SubmitFile and
 * turns a false result or any exception into a message and a re-enabled Prev button. SubmitFile
 * fills an EFileInfo, checks for repeat or past-due filings, looks up the contact, then fetches,
 * validates and builds the filing snapshot. It stores the returned EFileID, which bCancel_Click
 * and statusTimer_Tick send back to the service. A visible panCompleted marks a finished
 * transmission, and WizLeavingPage asks for confirmation when it is hidden.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Syvetix.WizardControl;
using Syvetix.GSUtils;
using Syvetix.Submitter.CommonPages;
using Syvetix.StandAloneFiler;
using GSClientSecurityCommon.Forms94xSecureService;
using GSClientSecurityCommon.GSSecureService;

namespace Syvetix.Submitter.S94x
{
	/// <summary>
	/// Summary description for Submit.
	/// </summary>
	public class Submit : Syvetix.WizardControl.WizardPage
	{
		/// <summary>
		/// Set from State in WizSetupPage; every other method reads filing and registration info
		/// through it, so the page must be set up before any of them runs.
		/// </summary>
		private Submitter94xWizardState ws;
		private System.Windows.Forms.Label labDone;
		private System.Windows.Forms.Panel panTransmit;
		private System.Windows.Forms.PictureBox picTransmit;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Panel panCompleted;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label labTrans;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Label labNot;
		/// <summary>
		/// Polling timer for statusTimer_Tick; the handler stops it on entry and restarts it only
		/// while the status is still pending or after a network error.
		/// </summary>
		private Timer statusTimer = new Timer();
		/// <summary>
		/// Set by a successful bCancel_Click; once true, statusTimer_Tick returns without polling
		/// and leaves the timer stopped.
		/// </summary>
		private bool submissionCancelled = false;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public Submit()
		{
			InitializeComponent();
		}

	
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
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
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.panCompleted = new System.Windows.Forms.Panel();
			this.labNot = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.bCancel = new System.Windows.Forms.Button();
			this.panTransmit.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picTransmit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			this.panCompleted.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			this.SuspendLayout();


			// 
			// labDone
			// 
			this.labDone.Location = new System.Drawing.Point(8, 128);
			this.labDone.Name = "labDone";
			this.labDone.Size = new System.Drawing.Size(464, 56);
			this.labDone.TabIndex = 15;
			this.labDone.Text = resources.GetString("labDone.Text");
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
			this.labTrans.Location = new System.Drawing.Point(48, 16);
			this.labTrans.Name = "labTrans";
			this.labTrans.Size = new System.Drawing.Size(424, 32);
			this.labTrans.TabIndex = 20;
			this.labTrans.Text = "Your file is being transmitted.  This could take several minutes, please be patie" +
				"nt.";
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
			// pictureBox3
			// 
			this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
			this.pictureBox3.Location = new System.Drawing.Point(32, 88);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(32, 32);
			this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox3.TabIndex = 21;
			this.pictureBox3.TabStop = false;
			// 
			// panCompleted
			// 
			this.panCompleted.BackColor = System.Drawing.Color.White;
			this.panCompleted.Controls.Add(this.labNot);
			this.panCompleted.Controls.Add(this.label5);
			this.panCompleted.Controls.Add(this.pictureBox5);
			this.panCompleted.Controls.Add(this.pictureBox4);
			this.panCompleted.Controls.Add(this.label4);
			this.panCompleted.Controls.Add(this.label3);
			this.panCompleted.Controls.Add(this.label2);
			this.panCompleted.Controls.Add(this.pictureBox1);
			this.panCompleted.Controls.Add(this.pictureBox3);
			this.panCompleted.Controls.Add(this.pictureBox2);
			this.panCompleted.Controls.Add(this.labDone);
			this.panCompleted.Location = new System.Drawing.Point(8, 56);
			this.panCompleted.Name = "panCompleted";
			this.panCompleted.Size = new System.Drawing.Size(480, 192);
			this.panCompleted.TabIndex = 22;
			this.panCompleted.Paint += new System.Windows.Forms.PaintEventHandler(this.panCompleted_Paint);
			// 
			// labNot
			// 
			this.labNot.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labNot.Location = new System.Drawing.Point(270, 127);
			this.labNot.Name = "labNot";
			this.labNot.Size = new System.Drawing.Size(21, 11);
			this.labNot.TabIndex = 28;
			this.labNot.Text = "not";
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.Location = new System.Drawing.Point(176, 96);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(112, 23);
			this.label5.TabIndex = 27;
			this.label5.Text = "(not complete)";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(72, 96);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(112, 23);
			this.label4.TabIndex = 24;
			this.label4.Text = "IRS Approved E-File";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(72, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(168, 23);
			this.label3.TabIndex = 23;
			this.label3.Text = "IRS Received E-File";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(72, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(168, 23);
			this.label2.TabIndex = 22;
			this.label2.Text = "E-File Created";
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
			this.WizDescription = "Transmitting EFile to the IRS";
			this.WizTitle = "EFiling your Form";
			this.panTransmit.ResumeLayout(false);
			this.panTransmit.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picTransmit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			this.panCompleted.ResumeLayout(false);
			this.panCompleted.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public override string WizGetHelp()
		{
			return "Submit94x";
		}
		
		public override void WizSetupPage(NavigationDirection nd)
		{
			// The cast relies on the wizard state being a Submitter94xWizardState, which is the
			// type Submitter94x.GetState returns.
			ws = (Submitter94xWizardState)State;
			DisplayButtons = WizardButtonSets.StandardButtonsWithFinish;
		}

		public override bool WizLeavingPage(NavigationDirection nd)
		{
			// A visible panCompleted means the transmission finished; otherwise the user must
			// confirm, and answering No keeps the wizard on this page.
			if(!panCompleted.Visible &&
				DialogResult.No == System.Windows.Forms.MessageBox.Show("You have not yet transmitted your efile.  Are you sure you wish to quit?", "Confirm Finish", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question))
				return false;

			// Runs on every exit that gets past the prompt, whether or not anything was
			// transmitted; any exception is ignored so leaving is never blocked.
			try
			{
				ws.OnSubmissionComplete(true);
			}
			catch{}

			return true;
		}

		public override void WizPerformPageAction(NavigationDirection nd)
		{
			// The page action reuses the transmit handler, passing a null sender and null args,
			// which the handler never reads.
			bTransmit_Click(null, null);
		}

		private void bTransmit_Click(object sender, System.EventArgs e)
		{
			panCompleted.Visible = false;
			panTransmit.Visible = true;

			labTrans.Text = "Preparing to submit your file.";

			picTransmit.Enabled = true;
			try
			{
				// False comes only from the repeat/past-due check, so nothing was sent and the
				// user may go back.
				if(!SubmitFile())
				{
					labTrans.Text = "Submission cancelled.";
					picTransmit.Visible = false;
					Cursor = Cursors.Default;
					WizButtonsEnablePrev();
				}

			}
			catch(UserFriendlyException ufe)
			{
				// Prev, which SubmitFile turned off, comes back on every failure; the message is
				// shown to the user as it stands.
				Logger.WriteToLog(ufe, "ufe rror transmitting 94x file.");
				labTrans.Text = "Submission failed";
				picTransmit.Visible = false;
				WizButtonsEnablePrev();
				VisualUtils.ShowError(ufe.Message, "Submission Error");
			}
			catch(Exception ex)
			{
				Logger.WriteToLog(ex, "Error transmitting 94x file.");
				labTrans.Text = "Submission failed";
				picTransmit.Visible = false;
				Cursor = Cursors.Default;
				WizButtonsEnablePrev();
				VisualUtils.ShowError("An unexpected error occurred while submitting your file.  Please try again and, if the problem persists, contact " + GeneralProperties.GlobalThemeInfo.SupportName + ".", "Submission Error");
			}
			finally
			{
				// Runs on every path, including success, where SubmitFile has already reset the
				// cursor.
				this.Cursor = Cursors.Default;
			}
		}

		private bool SubmitFile()
		{
			// Keeps the user from moving back while the service calls run.
			WizButtonsDisablePrev();

			Syvetix.InternetFilers.com.syvetix.www.EFileInfo f = SubmitterUtils.FillEInfo(ws.FilingInfo, ws.RegistrationInfo);
			Syvetix.GSUtils.Logger.WriteToLog("Finished filling up EFileInfo Object.");

			// The same key string goes to every service call in this method.
			string ks = "YOUR_SECURITY_KEY";

			// SendTest marks the submission as a test, and the flag is also passed to
			// BuildAndSubmitFilingSnapshot3.
			if (SubmitterUtils.DoTestSubmission(GeneralProperties.AtParks, ws.RegistrationInfo.ParentCompanyID, ks))
				f.SendTest = true;
			else
				f.SendTest = false;


			try
			{
				DateTime repDatePlus1 = ws.FilingInfo.RepDate.AddMonths(1);
				// Moves to the last day of the month after the report date: a report date in
				// November becomes the 31st of December, because AddMonths carries the date across
				// the year end.
				repDatePlus1 = new DateTime(repDatePlus1.Year, repDatePlus1.Month, DateTime.DaysInMonth(repDatePlus1.Year, repDatePlus1.Month)).Date;

				// False ends the submission before any snapshot call; an exception from this check
				// is only logged, and the submission continues.
				if (!SubmitterUtils.CheckRepeatAndPastDue(f, ws.FilingInfo, ws.RegistrationInfo, repDatePlus1))
				{
					return false;
				}

			}
			catch (Exception ex)
			{
				//let's not prevent them from submitting anything just because.
				Syvetix.GSUtils.Logger.WriteToLog(ex, "Error figuring out if they've already submitted-- i'm gonna let them through");
				
			}
			

			/////////////////
			//Get CRM user id
			/////////////////
			int CRMContactID = -1;
			try
			{
				CRMContactID = GSSubmitterUtils.GSService.GetCRMContactID(ks, ws.FilingInfo.ContactInfo.Name, ws.FilingInfo.ContactInfo.Email, ws.FilingInfo.ContactInfo.Phone, ws.RegistrationInfo.ParentCompanyID);
			}
			catch (System.ServiceModel.FaultException fex)
			{
				// Only this fault message becomes a user message. Any other FaultException is
				// swallowed, and CRMContactID stays -1 for the snapshot calls. Exceptions of other
				// types reach bTransmit_Click.
				if (fex.Message.Contains("Email Domain is not valid for this company"))
				{
					throw new Syvetix.GSUtils.UserFriendlyException("The email used in the wizard does not match any email on record. Please use a known email, or contact " + Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.SupportName + " in order to add this new email to our records.");
				}
			}



			GSClientSecurityCommon.Forms94xSecureService.Form94xWebService wsClient = new GSClientSecurityCommon.Forms94xSecureService.Form94xWebService();
			int companyID = ws.RegistrationInfo.ParentCompanyID;
			string ein = ws.RegistrationInfo.TheirID;

			// Any SubType other than exactly "940" uses 12.
			int formID = 12;// for 941
			if (ws.FilingInfo.SubType == "940")
				formID = 5;

			DateTime repDate = ws.FilingInfo.RepDate;
			/////////////////////
			//Get existing filing info
			/////////////////////
			int existingFilingSnapshotID = wsClient.GetExistingFilingSnapshotID(ks, companyID, ein, formID, repDate);

			/////////////
			//Validate filing info
			/////////////
			wsClient.ValidateFilingSnapshot(ks, existingFilingSnapshotID, companyID, ein, CRMContactID, formID, repDate);

			/////////////
			//build new filing info
			/////////////
			// Cancel and status polling send this ID, so it must be set before either runs.
			ws.FilingInfo.EFileID = wsClient.BuildAndSubmitFilingSnapshot3(ks, existingFilingSnapshotID, companyID, ein, CRMContactID, formID, repDate, f.SendTest);

			// Success path: shows the completed panel, which WizLeavingPage and bCancel_Click read
			// as the transmitted state, and enables Finish.
			panCompleted.Visible = true;
			labTrans.Text = "File Transmitted";
			picTransmit.Enabled = false;
			this.Cursor = Cursors.Default;
			WizButtonsEnableFinish();

			Logger.WriteToLog("User has submitted to the IRS.");
			// Records the EFileID in a history collection under OutputDirectory, marked as an
			// automatic submission.
			SubmitterUtils.StoreEFileSubmissionCollection(ws.OutputDirectory, Syvetix.StandAloneFiler.HistoryClasses.HistoryUtils.SubmissionMode.Auto, ws.FilingInfo.EFileID);

			bCancel.Visible = false;

			return true;
		}
		private void panCompleted_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

		}

		private void bCancel_Click(object sender, System.EventArgs e)
		{
			// Disabled at once so a second click cannot send another cancel request; it stays
			// disabled after either outcome.
			bCancel.Enabled = false;

			Syvetix.InternetFilers.com.syvetix.www.GSService gs = new Syvetix.InternetFilers.com.syvetix.www.GSService();
			// False means the service refused the cancel, and the message depends on whether this
			// page already shows the transmission as completed.
			if(!gs.Cancel94xSubsmission("YOUR_SECURITY_KEY", ws.FilingInfo.EFileID))
			{
				if(panCompleted.Visible)
					Syvetix.GSUtils.VisualUtils.ShowInfo("Your 94x submission could not be cancelled because it has already been received by the IRS.", "94x could not be Cancelled.");
				else
					Syvetix.GSUtils.VisualUtils.ShowInfo("Your 94x submission could not be cancelled because it is actively being transmitted to the IRS.", "94x could not be Cancelled.");

				return;
			}

			labTrans.Text = "Your transmission has been cancelled.";
			picTransmit.Enabled = false;
			// Stops statusTimer_Tick from polling any further.
			this.submissionCancelled = true;
		}

		private void statusTimer_Tick(object sender, System.EventArgs e)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				// Stopped first so a slow status call cannot overlap another tick; only the
				// pending branch and the network-error branch restart it.
				statusTimer.Stop();
				if(submissionCancelled)
					return;

				Syvetix.InternetFilers.com.syvetix.www.GSService gs = new Syvetix.InternetFilers.com.syvetix.www.GSService();
			
				string cancel="";
				// cancel receives the service's extra information, which is logged and shown only
				// when the status is Aborted.
				string status = gs.Get94xSubStatus("YOUR_SECURITY_KEY", ws.FilingInfo.EFileID, out cancel);
			
			
				// Only "Aborted" and "Submitted" end polling; any other status string restarts the
				// timer.
				if(status == "Aborted")
				{
					Logger.WriteToLog(cancel);
					VisualUtils.ShowError("Your 94x submission has failed." + (cancel!=null?"  More information: " + cancel:""), "Submission Aborted");

					// Finish is turned off because nothing was transmitted, and Prev lets the user
					// go back and retry.
					WizButtonsDisableFinish();
					labTrans.Text = "File not Transmitted.";
					WizButtonsEnablePrev();
					bCancel.Visible= false;
				}
				else if(status == "Submitted")
				{
					panCompleted.Visible = true;
					labTrans.Text = "File Transmitted";
					picTransmit.Enabled = false;
					this.Cursor = Cursors.Default;
					WizButtonsEnableFinish();
					WizButtonsEnablePrev();

					Logger.WriteToLog("User has submitted to the IRS.");
					bCancel.Visible = false;
				}
				else
				{
					statusTimer.Start();
				}
			}
			catch(System.Net.WebException except)
			{
				// Network errors such as time-outs are treated as passing and polling resumes; any
				// other exception ends polling with an error.
				Logger.WriteToLog(except, "Time Out on get status.");
				statusTimer.Start();
			}
			catch(Exception ex)
			{
				Logger.WriteToLog(ex, "Error transmitting 94x file.");
				VisualUtils.ShowError("An unexpected error occurred while submitting your file.  Please try again and, if the problem persists, contact " + GeneralProperties.GlobalThemeInfo.SupportName + ".", "Submission Error");
				labTrans.Text = "File not Transmitted.";
				WizButtonsEnablePrev();
				bCancel.Visible = false;
			}
		}
	}
}
