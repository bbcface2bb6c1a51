/*
 * Runs the final wizard step: it uploads a prepared W-2 e-file, then watches it until the service
 * reports a final result. WizPerformPageAction calls bTransmit_Click, which calls SubmitFile.
 * SubmitFile compresses the output file, uploads it with a new per-submission data password,
 * records the returned ID and starts a ten-second status timer. statusTimer_Tick polls the status
 * and finishes, fails or restarts itself. bCancel_Click can ask the service to cancel, and sets a
 * flag that stops polling. The GSSubmitterUtils.GSService instance created during upload is reused
 * by cancelling and polling.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.IO;

using Syvetix.WizardControl;
using Syvetix.GSUtils;
using Syvetix.Submitter;
using Syvetix.StandAloneFiler;
using Syvetix.InternetFilers.com.syvetix.www;

using System.CodeDom.Compiler;
using System.Net;
using System.Xml.Serialization;

using GSClientSecurityCommon;
using GSClientSecurityCommon.GSSecureService;

using Syvetix.StandAloneFiler.HistoryClasses;
#endregion


namespace Syvetix.Submitter.FedW2Auto
{
	/// <summary>
	/// Summary description for Submit.
	/// </summary>
	public class Submit : Syvetix.WizardControl.WizardPage
	{
		/// <summary>
		/// Passed as the service credential to every shown call: the test-submission check, the
		/// upload, cancelling and status polling.
		/// </summary>
		private const string ServicePassword = "SERVICE_PASSWORD_PLACEHOLDER";

		/// <summary>
		/// Cast from State in WizSetupPage, so it must be set before any transmit, cancel or poll
		/// reads filing info, registration info or the output directory from it.
		/// </summary>
		FedW2AutoState ws;
		private System.Windows.Forms.Label labDone;
		private System.Windows.Forms.Panel panTransmit;
		private System.Windows.Forms.PictureBox picTransmit;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Panel panCompleted;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.Label labTrans;
		/// <summary>
		/// Started only after a successful upload; each tick stops it and restarts it only while
		/// the status is still pending.
		/// </summary>
		private System.Windows.Forms.Timer statusTimer = new System.Windows.Forms.Timer();
		private System.Windows.Forms.Button bCancel;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set by a successful cancel; the next tick then returns without restarting the timer,
		/// which ends polling.
		/// </summary>
		bool submissionCancelled = false;

		public Submit()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
			// Hooked once in the constructor, so a retried transmission does not attach the
			// handler again.
			statusTimer.Tick +=new EventHandler(statusTimer_Tick);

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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Submit));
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
            this.panCompleted.SuspendLayout();
            this.SuspendLayout();
            // 
            // labDone
            // 
            this.labDone.Location = new System.Drawing.Point(16, 96);
            this.labDone.Name = "labDone";
            this.labDone.Size = new System.Drawing.Size(384, 48);
            this.labDone.TabIndex = 15;
            this.labDone.Text = "Your Federal W-2 Return has been successfully reported to the Federal Government." +
    "  A confirmation email has been sent to the address entered on the previous scree" +
    "n.";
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
            this.labTrans.Text = "Your file is being transmitted.  This could take several minutes, please be pati" +
    "ent.";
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
            this.label3.Text = "SSA Received E-File";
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
            this.WizDescription = "Transmitting EFile to the SSA";
            this.WizTitle = "EFiling your Form";
            this.panTransmit.ResumeLayout(false);
            this.panCompleted.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		
		public override string WizGetHelp()
		{
			return "SubmitFedW2Auto";
		}

		// Called when the user navigates to this page.  Use this method to show/hide buttons,
		// set defualt focus, set the active control and to control navigation.
		public override void WizSetupPage(NavigationDirection nd)
		{
	
			// Store the shared object that define the state of the wizard for this section.
			ws = (FedW2AutoState) this.State;

			// Set the buttons to be displayed
			this.DisplayButtons = Syvetix.WizardControl.WizardButtonSets.StandardButtonsWithFinish;

		}


		// this method is called when the page is about to be exited by the user.  
		// return true to allow flow, false to abort.   Use it to validate any data or set
		// any flags to control flow or to save data at this stage if needed.
		public override bool WizLeavingPage(NavigationDirection nd)
		{
			// bTransmit_Click hides the completed panel and only a Submitted status shows it
			// again, so while it is hidden the user must confirm leaving; No keeps them on the
			// page.
			if (!panCompleted.Visible)
				if (DialogResult.No == MessageBox.Show("You have not yet transmitted your electronic report.  Are you sure you wish to quit?", "Confirm Finish", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					return false;
				
			try
			{
				// Runs whenever leaving is allowed, whether or not the file was transmitted; an
				// exception from it is caught, so navigation still proceeds.
				ws.OnSubmissionComplete(true);
			}
			catch (Exception ex)
			{
			}

			return true;
		}
		
		public override void WizPerformPageAction(NavigationDirection nd)
		{
		
			this.bTransmit_Click(null, null);
		}

		private void bTransmit_Click(object sender, System.EventArgs e)
		{

			// Resets the view so a retry starts from the transmitting panel, with the completed
			// panel hidden.
			panCompleted.Visible = false;
			panTransmit.Visible = true;
			labTrans.Text = "Preparing to submit your file.";
			picTransmit.Enabled = true;

			try
			{
				// False means the service refused the upload, and SubmitFile has already shown the
				// error and re-enabled Prev. True means the timer now drives the rest, so the wait
				// cursor stays.
				if (!SubmitFile())
				{
					this.labTrans.Text = "Submission cancelled.";
					picTransmit.Visible = false;
					Cursor = Cursors.Default;
					return;
				}
				else
					Cursor = Cursors.WaitCursor;
				
			} 
			catch (UserFriendlyException ufe) 
			{
				// A UserFriendlyException, such as the time-out raised in SubmitFile, carries text
				// meant for the user and is shown as it is. Other exceptions get a generic message
				// that names the support contact.
				Logger.WriteToLog(ufe,"ufe error transmitting W2 file.");
				labTrans.Text = "Submission failed";
				picTransmit.Visible = false;
				this.WizButtonsEnablePrev();
				Cursor = Cursors.Default;
				VisualUtils.ShowError(ufe.Message, "Submission Error");

			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Error transmitting W2 file.");
				labTrans.Text = "Submission failed";
				picTransmit.Visible = false;
				this.WizButtonsEnablePrev();
				Cursor = Cursors.Default;
				VisualUtils.ShowError("An unexpected error occurred while submitting your file.  Please try again and, if the problem persists, contact " + GeneralProperties.GlobalThemeInfo.SupportName + ".", "Submission Error");
			}
		}


		private bool SubmitFile()
		{

			EFileInfo submissionInfo = SubmitterUtils.FillEInfo(ws.FilingInfo, ws.RegistrationInfo);

			Syvetix.GSUtils.Logger.WriteToLog("Finished filling up EFileInfo Object."); 


			// When this check passes, the upload is flagged as a test through SendTest.
			if(SubmitterUtils.DoTestSubmission(GeneralProperties.AtParks,ws.RegistrationInfo.ParentCompanyID, ServicePassword))
			{
				submissionInfo.SendTest= true;
			}
		
			// The whole output file is compressed into memory. A null or zero-length result throws
			// before anything is uploaded, and bTransmit_Click reports that as an unexpected
			// error.
			submissionInfo.ReturnFile = Crypto.CompressFileToBytes(ws.FilingInfo.OutputFileName);

			if((submissionInfo.ReturnFile != null && submissionInfo.ReturnFile.Length == 0) || submissionInfo.ReturnFile == null)
			{
				Logger.WriteToLog("The efile we're about to submit is empty.  Erroring out now...");
				throw new Exception("Critical Error submitting file.");
			}
			
			try
			{
					// Cancel appears and Prev is disabled before the upload. DoEvents repaints the
					// page so these changes show while the blocking upload runs on the UI thread.
					this.bCancel.Visible = true;
					this.WizButtonsDisablePrev();
					Application.DoEvents();

					string msg="";

					string dataPassword;
					// A new GUID per submission serves as the data password. It is given to the
					// new service instance and, after a successful upload, stored against the
					// submission ID.
					dataPassword = System.Guid.NewGuid().ToString();

				GSSubmitterUtils.GSService = new GSClientSecurityCommon.GSSecureService.GSService(dataPassword);

					// The returned ID goes into both the submission info and the wizard state;
					// cancelling and polling read it from the wizard state.
					ws.FilingInfo.EFileID = submissionInfo.EFileID = GSSubmitterUtils.GSService.UploadSubmission(ServicePassword ,submissionInfo.SendTest ,submissionInfo.CompanyID,
						submissionInfo.CompanyName,submissionInfo.ReportingPeriod,submissionInfo.TaxType, "NEWAUTO", submissionInfo.ContactName,
						submissionInfo.ContactEmail, submissionInfo.ContactPhone, submissionInfo.ReturnFile,
						GeneralProperties.GlobalThemeInfo.CompanyName,GeneralProperties.GlobalThemeInfo.SupportName, out msg);

					
					// A null ID means the upload was refused. The msg out value is shown when
					// present, and otherwise a generic message is shown.
					if(submissionInfo.EFileID == null)
					{
						if(msg == null)
							VisualUtils.ShowError("An error occurred while submitting your W2 file.  Please try again and, if the error persists, contact " + GeneralProperties.GlobalThemeInfo.SupportName, "Submission Error");
						else
							VisualUtils.ShowError(msg, "Submission Error");

						// The upload was refused, so Prev comes back for another try.
						this.WizButtonsEnablePrev();
						return false;
					}
				
					try
					{
						// The ID is stored with every "EFP" and "FGS" removed, so an ID of EFP123
						// is keyed as 123. Failures here are only logged, so polling still starts.
						SubmitterUtils.StoreADataPasswordForASubmission(submissionInfo.EFileID.Replace("EFP","").Replace("FGS",""),dataPassword);
						SubmitterUtils.StoreEFileSubmissionCollection(ws.OutputDirectory,HistoryUtils.SubmissionMode.Auto,ws.FilingInfo.EFileID);
					}
					catch(Exception ex)
					{
						Syvetix.GSUtils.Logger.WriteToLog("Failed to StoreEFileSubmissionCollection", ex);
					}

					labTrans.Text = "Your file is being transmitted.  This could take several minutes, please be patient.";
					picTransmit.Visible = true;
					Application.DoEvents();
					Cursor = Cursors.WaitCursor;
					// Stopping, then setting Interval, then starting restarts the countdown, so
					// the first status check comes 10000 ms after the upload.
					statusTimer.Stop();
					statusTimer.Interval = 10000;
					statusTimer.Start();

					
			}
			catch(System.Net.WebException wex)
			{
				// Wrapping the WebException lets bTransmit_Click show this time-out text instead
				// of the generic message.
				throw new UserFriendlyException("A time-out has occurred trying to upload your electronic file.  This is frequently caused by internet traffic at either Syvetix' servers or the SSA itself.  Please try your submission again in a few minutes.  If the problem persists, please contact " + GeneralProperties.GlobalThemeInfo.SupportName + ".", wex);
			}
			

			return true;	
		}

		private void panCompleted_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
	
		}

		private void bCancel_Click(object sender, System.EventArgs e)
		{
			bCancel.Enabled = false;
			// A false result leaves the submission running; the wording depends on whether a
			// Submitted status has already shown the completed panel.
			if(!GSSubmitterUtils.GSService.CancelSubsmission(ServicePassword, this.ws.FilingInfo.EFileID))
			{
				if (panCompleted.Visible)
					VisualUtils.ShowInfo("Your W2 submission could not be cancelled because it has already been received by the SSA.","W2 could not be Cancelled.");
				else
					VisualUtils.ShowInfo("Your W2 submission could not be cancelled because it is actively being transmitted to the SSA.","W2 could not be Cancelled.");
				
				return;
			}
			labTrans.Text = "Your transmission has been cancelled.";
			
			//Disable no matter what.  User could have gotten through the file before they realized they wanted to cancel....
			picTransmit.Enabled = false;
			Cursor = Cursors.Default;
			// Prev, off since the upload, lets the user go back and submit again.
			this.WizButtonsEnablePrev();
			// statusTimer_Tick checks this flag and stops without restarting the timer.
			submissionCancelled = true;
		}

		private void statusTimer_Tick(object sender, System.EventArgs e)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				// Stopping the timer first keeps it off while the status call and any message box
				// run; each branch below decides whether to restart it.
				this.statusTimer.Stop();

				if(this.submissionCancelled)
				{
					Cursor = Cursors.Default;
					return;
				}
				
				string message;

				// Only "Aborted" and "Submitted" end polling; any other status, including null,
				// restarts the timer for another ten-second wait.
				string status = GSSubmitterUtils.GSService.GetSubStatus(out message, ServicePassword, this.ws.FilingInfo.EFileID);

				if(status == "Aborted")
				{
					VisualUtils.ShowError("Your W2 submission has failed." + ((message != null && message != string.Empty)?"  More information: " + message:""), "Submission Aborted");
					// Finish is disabled and the completed panel stays hidden; Prev lets the user
					// go back and submit again.
					this.WizButtonsDisableFinish();
					this.labTrans.Text = "File not Transmitted.";
					this.WizButtonsEnablePrev();
					this.bCancel.Visible = false;
					
				}
				else if(status == "Submitted")
				{
					// Showing this panel lets WizLeavingPage finish without the confirmation
					// prompt.
					this.panCompleted.Visible = true;
					labTrans.Text = "W2 Transmitted";
					picTransmit.Enabled = false;
					
					Cursor = Cursors.Default;
					this.WizButtonsEnableFinish();
					this.WizButtonsEnablePrev();
					Logger.WriteToLog("User has submitted W2 to the SSA.");
					this.bCancel.Visible = false;

				}
				else
				{
					statusTimer.Start();
				}
							
			}
			catch(System.Net.WebException wex)
			{
				//Log the error and just keep waiting.  If we give up too early, it is
				//possible that their file could be accepted...
				Logger.WriteToLog(wex,"Time Out on get status.");
				// A web failure only restarts the timer, so polling goes on until a final status
				// arrives.
				statusTimer.Start();
			}
			catch(Exception ex)
			{
				// Any other error ends polling, because the timer is not restarted on this path.
				Logger.WriteToLog(ex, "Error transmitting W2 file.");
				VisualUtils.ShowError("An unexpected error occurred while submitting your file.  Please try again and, if the problem persists, contact " + GeneralProperties.GlobalThemeInfo.SupportName + ".", "Submission Error");
				labTrans.Text = "File not Transmitted.";
				this.WizButtonsEnablePrev();
				this.bCancel.Visible = false;
			}
		}
	
	}
}
