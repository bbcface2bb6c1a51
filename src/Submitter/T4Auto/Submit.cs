/*
 * A wizard page that sends the T4 XML input file for automatic e-filing and then polls for the
 * result. WizPerformPageAction runs the transmit handler, which calls SubmitFile. SubmitFile reads
 * the file, builds the submission with the web access values gathered by ManOrAuto, submits it,
 * stores the returned ID in the shared state and starts a 10-second timer. Each timer tick looks
 * up the status by that ID. It keeps polling while the submission is pending or after a
 * WebException, shows the completion panel and enables Finish on Done, and re-enables Previous on
 * Rejected. The cancel button asks the service to cancel and sets a flag that ends polling at the
 * next tick.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.GSUtils;
using Syvetix.WizardControl;
using Syvetix.Registration;
using Syvetix.EFP;

using System.IO;


namespace Syvetix.Submitter.T4Auto
{
	public class Submit : WizardPage
	{
		/// <summary>
		/// Assigned in WizSetupPage, so setup must run before SubmitFile, the cancel button or the
		/// timer use it.
		/// </summary>
		private T4AutoState ws;	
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
		private System.Windows.Forms.Button bCancel;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// A Windows Forms timer raises Tick on the UI thread, so statusTimer_Tick can update
		/// controls directly.
		/// </summary>
		private System.Windows.Forms.Timer statusTimer = new System.Windows.Forms.Timer();
		/// <summary>
		/// Set only after a successful cancel; the next tick sees it and stops polling for good.
		/// </summary>
		private bool submissionCancelled = false;

		public Submit()
		{
			InitializeComponent();			
			// The tick handler is attached once here; SubmitFile and the tick handler only stop
			// and start the timer.
			statusTimer.Tick += new System.EventHandler(this.statusTimer_Tick);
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
			this.labDone.Text = "Your T4 has been successfully reported.  A confirmation email has been sent to th" +
				"e address entered on the previous screen.";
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
			WizDescription = "Transmitting EFile";
			WizTitle = "EFiling your Form";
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
			return "SubmitT4Auto";			
		}
		
		public override void WizSetupPage(NavigationDirection nd) 
		{
			ws = (T4AutoState)State;
		

			//now if we're autosubmitting, we jump to full finish mode
			this.DisplayButtons = WizardButtonSets.StandardButtonsWithFinish;
		}

		/// <summary>
		/// The nd argument is not checked, so going back also asks for confirmation while the
		/// completion panel is hidden.
		/// </summary>
		public override bool WizLeavingPage (NavigationDirection nd)
		{
			//if we're leaving page and we haven't transmitted yet, ask the user if they want to leave
			if(!panCompleted.Visible)
			{
				if(DialogResult.No == MessageBox.Show("You have not yet transmitted your electronic report.  Are you sure you wish to quit?","Confirm Finish", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
				{
					return false;
				}
			}

			try
			{
				// Called whether or not the transmission finished; any exception is swallowed, so
				// this step never keeps the user on the page.
				ws.OnSubmissionComplete(true);
			}
			catch
			{
			}

			return true;
		} 

		public override void WizPerformPageAction (NavigationDirection nd)
		{
			// bTransmit_Click ignores its arguments, so passing null is enough.
			bTransmit_Click(null,null);
		}

		private void bTransmit_Click(object sender, EventArgs e)
		{
			//hide the done panel
			this.panCompleted.Visible = false;
			this.panTransmit.Visible = true;

			this.labTrans.Text = "Preparing to submit your file.";

			this.picTransmit.Enabled = true;
				
			try
			{
				// Returns true once the file has been submitted; failures arrive as exceptions and
				// are handled by the catch blocks below.
				if(!SubmitFile())
				{
					//if this didn't return true, assume that the situation was handled
					//elsewhere
					this.labTrans.Text = "Submission cancelled.";
					this.picTransmit.Visible = false;
					this.Cursor = Cursors.Default;
					return;
				}

				// The cancel button appears only after SubmitFile has stored a submission ID,
				// which bCancel_Click needs.
				this.bCancel.Visible =  true;
				this.labTrans.Text = "Your file is being transmitted.  This could take several minutes.  If you would not like to wait, you will be receiving confirmation emails as the status of your file changes.";
				this.Cursor = Cursors.WaitCursor;
			}
			catch(UserFriendlyException ufe)
			{
				Logger.WriteToLog(ufe,"ufe rror transmitting T4 file.");

				this.labTrans.Text = "Submission failed";
				this.picTransmit.Visible = false;
				
				//allow the user to back down to the instructions page
				base.WizButtonsEnablePrev();

				this.Cursor = Cursors.Default;

				VisualUtils.ShowError(ufe.Message,"Submission Error");
			}
			catch(Exception ex)
			{
				Logger.WriteToLog(ex,"Error transmitting T4 file.");

				this.labTrans.Text = "Submission failed";
				this.picTransmit.Visible = false;
				
				//allow the user to back down to the instructions page
				base.WizButtonsEnablePrev();

				this.Cursor = Cursors.Default;

				VisualUtils.ShowError("An unexpected error occurred while submitting your file.  Please try again and, if the problem persists, contact " + GeneralProperties.GlobalThemeInfo.SupportName + ".","Submission Error");
			}
		}

		private bool SubmitFile()
		{
			byte[] arrFileBytes = null;

			// The file length comes from FileInfo and is cast to int for a single ReadBytes call
			// that loads the whole file into memory.
			using(System.IO.FileStream file = new System.IO.FileStream(ws.FilingInfo.InputXML, FileMode.Open, FileAccess.Read))
			{
				BinaryReader br = new BinaryReader(file);
				long numBytes = new FileInfo(ws.FilingInfo.InputXML).Length;
				arrFileBytes = br.ReadBytes((int)numBytes);
			}

			//parse
			JurType jt = new JurType(ws.FilingInfo.JurisdictionAbbr, ws.FilingInfo.TaxType, ws.FilingInfo.SubType);

			int atlasID = EFPCore.GetAtlasID(SubmissionType.ProductionSubmission, jt.AtlasJurisdiction, jt.AtlasType, "Annual");

			// The reporting period is the calendar year of RepDate. For a RepDate in year Y, the
			// start is Jan 1 of Y and the end is Dec 31 of Y. pubDate is Mar 1 of Y+1 minus one
			// day, which is Feb 28, or Feb 29 in a leap year.
			System.DateTime repDateStart = new System.DateTime(ws.FilingInfo.RepDate.Year,1,1); 
			System.DateTime repDateEnd = new System.DateTime(ws.FilingInfo.RepDate.Year,12,31); 
			System.DateTime pubDate = new System.DateTime(ws.FilingInfo.RepDate.Year + 1,3,1).AddDays(-1);

			bool sendTest = false;
			// sendTest is true only when DoTestSubmission says so, and it is passed as the last
			// argument to SubmitForEFP.
			if(SubmitterUtils.DoTestSubmission(GeneralProperties.AtParks, ws.RegistrationInfo.ParentCompanyID, "<TEST_SUBMISSION_PASSWORD>"))
			{
				sendTest = true;
			}
			
			EFPCore.BuildResult build = EFPCore.BuildForSelfSubmit(new XmlDataProvider(arrFileBytes), SubmissionType.ProductionSubmission, atlasID, repDateStart, repDateEnd, SourceWorkspaceType.Internet);			
			// These are the web access values entered on ManOrAuto; they are empty strings if the
			// user typed nothing.
			build.SubmissionParameters.Add(new SubmissionParameter("WebAccessAccountNumber", ws.webAccessAccountNumber));
			build.SubmissionParameters.Add(new SubmissionParameter("WebAccessCode", ws.webAccessCode));

			string submissionID = EFPCore.SubmitForEFP(build,SubmissionType.ProductionSubmission, atlasID, repDateStart, repDateEnd, ws.FilingInfo.RepDate, pubDate, ws.RegistrationInfo.ParentCompanyID, 
			                                           ws.RegistrationInfo.TheirID, ws.RegistrationInfo.TheirCompanyName, EFPCore.GetContactID(ws.FilingInfo.ContactInfo.Name, ws.FilingInfo.ContactInfo.Email, 
			                                           ws.FilingInfo.ContactInfo.Phone, ws.FilingInfo.ContactInfo.PhoneExt, ws.RegistrationInfo.ParentCompanyID), SourceWorkspaceType.Internet, ws.RegistrationInfo.ParentCompanyID, 
			                                           ws.RegistrationInfo.ParentCompanyID, sendTest);

			// This ID is the key for later GetSubmissionStatus and CancelSubmission calls.
			this.ws.submissionID = submissionID;

			//start polling for completion.
			statusTimer.Stop();
			// Stopping before setting the interval restarts the countdown, so the first status
			// check comes 10 seconds after submitting, even on a retry.
			statusTimer.Interval = 10000; //now check every 10 seconds
			statusTimer.Start();

			return true;
		}

		private void panCompleted_Paint(object sender, PaintEventArgs e)
		{
		
		}

		private void bCancel_Click(object sender, System.EventArgs e)
		{
			// The button stays disabled even if the cancel request fails, so only one cancel
			// request can be made.
			this.bCancel.Enabled = false; //so they can't hit it more than once.

			bool cancelled = EFPCore.CancelSubmission(this.ws.submissionID, "Cancel Requested by Client");
			if(!cancelled)
			{
				// When the service refuses, the message depends on whether a Done status has
				// already been seen.
				if(this.panCompleted.Visible)
				{
					VisualUtils.ShowInfo("Your T4 submission could not be cancelled because it has already been received.", "T4 could not be Cancelled."); 
				}
				else
				{
					VisualUtils.ShowInfo("Your T4 submission could not be cancelled because it is actively being transmitted.", "T4 could not be Cancelled."); 
				}
				return;
			}

			//cancelled
			this.labTrans.Text  ="Your transmission has been cancelled.";
			this.picTransmit.Enabled = false;
			this.Cursor  = Cursors.Default;
			submissionCancelled = true;
		}

		private void statusTimer_Tick(object sender, EventArgs e)
		{
			//check result
			this.Cursor = Cursors.WaitCursor;

			// The timer is stopped first, so polling continues only where the code below starts it
			// again explicitly.
			this.statusTimer.Stop();
			
			if(submissionCancelled)
			{
				this.Cursor = Cursors.Default;
				return;
			}

			try
			{
				EFP.SubmissionStatus status = EFPCore.GetSubmissionStatus(this.ws.submissionID);
			
				//if the state ends up to be rejected.
				if (status == EFP.SubmissionStatus.Rejected) 
				{
					VisualUtils.ShowError("Your T4 submission has been rejected.  You should receive an email shortly with more information about the rejection.","Submission Error");

					base.WizButtonsDisableFinish();

					this.labTrans.Text = "File not Transmitted.";
				
					//allow the user to back down to the instructions page
					base.WizButtonsEnablePrev();

					this.bCancel.Visible = false;
				}
				else if(status == EFP.SubmissionStatus.Done) 
				{
					// Making panCompleted visible is what lets WizLeavingPage skip its
					// confirmation prompt.
					this.panCompleted.Visible = true;
					this.labTrans.Text  ="T4 Transmitted";
					this.picTransmit.Enabled = false;
					Cursor  = Cursors.Default;

					base.WizButtonsEnableFinish();
					base.WizButtonsEnablePrev();

					Logger.WriteToLog("User has submitted T4.");

					this.bCancel.Visible = false;
				}
				else
				{
					//start the timer again
					statusTimer.Start();
				}
			}
			catch(System.Net.WebException wex)
			{
				//just retry on a time out
				Logger.WriteToLog(wex, "Time Out on get status.");
				// A WebException is treated as temporary, and the next check is scheduled.
				statusTimer.Start();
			}
			catch(Exception ex)
			{
				//this is some kind of error
				Logger.WriteToLog(ex,"Error transmitting T4 file.");

				// Any other error ends polling: the timer is not restarted and Previous is
				// enabled.
				VisualUtils.ShowError("An unexpected error occurred while submitting your file.  Please try again and, if the problem persists, contact " + GeneralProperties.GlobalThemeInfo.SupportName + ".","Submission Error");

				this.labTrans.Text = "File not Transmitted.";
				
				//allow the user to back down to the instructions page
				base.WizButtonsEnablePrev();

				this.bCancel.Visible = false;
			}		
		}
	}
}
