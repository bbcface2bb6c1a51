/*
 * Uploads a California New Hire file to a web service and then polls its status until it is
 * received, aborted or cancelled. Entering the page's action runs the transmit handler, which
 * calls SubmitFile. SubmitFile builds and compresses the filing, creates the service client with a
 * fresh data password, uploads, stores that password against the returned file ID and starts a 10
 * second timer. Each tick asks the service for the status and either finishes, fails or re-arms.
 * The cancel button, the tick handler and the page-leave check share the service client, the file
 * ID in the wizard state, a cancelled flag and the visibility of the completion panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GSC.Messaging.Objects;
using Syvetix.GSUtils;
using Syvetix.InternetFilers.com.syvetix.www;
using Syvetix.StandAloneFiler;
using Syvetix.WizardControl;

namespace Syvetix.Submitter.CaNewhireAuto
{
    public class Submit : WizardPage
	{
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so the tick handler can update
        /// controls directly. Its interval is set only in SubmitFile.
        /// </summary>
        private Timer statusTimer = new Timer();
        /// <summary>
        /// Wizard state, assigned in WizSetupPage; the submit, cancel, tick and leave paths all
        /// dereference it, so setup must run first.
        /// </summary>
        private CANewHireAutoState ws;
        private Label labDone;
	    private Panel panTransmit;
		private PictureBox picTransmit;
		private PictureBox pictureBox1;
		private PictureBox pictureBox2;
		private Panel panCompleted;
		private Label label2;
		private Label label3;
		private PictureBox pictureBox4;
		private PictureBox pictureBox5;
		private Label labTrans;
	    private IContainer components;
        private Button bCancel;
        /// <summary>
        /// Set only by a successful cancel; the next tick then returns without querying the service
        /// or re-arming the timer.
        /// </summary>
        private bool submissionCancelled;

        public Submit()
		{
			InitializeComponent();
			// Subscribed once in the constructor, so repeated Stop and Start calls never add a
			// second handler.
			statusTimer.Tick += new EventHandler(statusTimer_Tick);
		}

        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(Submit));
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
            ((System.ComponentModel.ISupportInitialize) (this.picTransmit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBox2)).BeginInit();
            this.panCompleted.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBox5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBox4)).BeginInit();
            this.SuspendLayout();
            // 
            // labDone
            // 
            this.labDone.Location = new System.Drawing.Point(16, 96);
            this.labDone.Name = "labDone";
            this.labDone.Size = new System.Drawing.Size(384, 48);
            this.labDone.TabIndex = 15;
            this.labDone.Text = "Your California NewHire file has been successfully reported to the State of Calif" +
                "ornia.  A confirmation email has been sent to the address entered on the previou" +
                "s screen.";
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
            this.picTransmit.Image = ((System.Drawing.Image) (resources.GetObject("picTransmit.Image")));
            this.picTransmit.Location = new System.Drawing.Point(8, 8);
            this.picTransmit.Name = "picTransmit";
            this.picTransmit.Size = new System.Drawing.Size(32, 32);
            this.picTransmit.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picTransmit.TabIndex = 19;
            this.picTransmit.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image) (resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(32, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 19;
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image) (resources.GetObject("pictureBox2.Image")));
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
            this.pictureBox5.Image = ((System.Drawing.Image) (resources.GetObject("pictureBox5.Image")));
            this.pictureBox5.Location = new System.Drawing.Point(8, 58);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new System.Drawing.Size(20, 20);
            this.pictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox5.TabIndex = 26;
            this.pictureBox5.TabStop = false;
            // 
            // pictureBox4
            // 
            this.pictureBox4.Image = ((System.Drawing.Image) (resources.GetObject("pictureBox4.Image")));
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
            this.label3.Size = new System.Drawing.Size(201, 23);
            this.label3.TabIndex = 23;
            this.label3.Text = "State of California Received E-File";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(72, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(201, 23);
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
            this.WizDescription = "Transmitting EFile to the State of California";
            this.WizTitle = "EFiling your Form";
            this.panTransmit.ResumeLayout(false);
            this.panTransmit.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (this.picTransmit)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBox2)).EndInit();
            this.panCompleted.ResumeLayout(false);
            this.panCompleted.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBox5)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBox4)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        public override string WizGetHelp()
        {
            return "SubmitCANewHireAuto";
        }

        public override void WizSetupPage(NavigationDirection nd)
        {
            // Direct cast: if the page's state is not a CANewHireAutoState, this throws
            // InvalidCastException.
            ws = (CANewHireAutoState)this.State;
            DisplayButtons = WizardButtonSets.StandardButtonsWithFinish;
        }

        public override bool WizLeavingPage(NavigationDirection nd)
        {
            // The completion panel is shown only when a status tick reports "Submitted" and is
            // hidden when a transmit starts. While it is hidden, leaving asks for confirmation,
            // and answering No keeps the user on this page.
            if ((!panCompleted.Visible) &&
                (DialogResult.No == MessageBox.Show("You have not yet transmitted your electronic report.  Are you sure you wish to quit?",
                                                    "Confirm Finish", MessageBoxButtons.YesNo, MessageBoxIcon.Question)))
            {
                return false;
            }
            // Any exception from the completion callback is swallowed, so it can never block
            // leaving the page.
            try { ws.OnSubmissionComplete(true); }
            catch { }
            return true;
        }

        public override void WizPerformPageAction(NavigationDirection nd)
        {
            // Runs the transmit with null sender and arguments; the handler ignores both.
            bTransmit_Click(null, null);
        }

		
		private void bTransmit_Click(object sender, System.EventArgs e)
		{
			// Hiding the completion panel makes the leave check prompt and the cancel button
			// report "being transmitted" until a Submitted status arrives.
			panCompleted.Visible = false;
			panTransmit.Visible  = true;
	
			labTrans.Text = "Preparing to submit your file.";
			picTransmit.Enabled = true;

            try
            {
                // False means the service returned no file ID; SubmitFile has already shown the
                // error and re-enabled Prev.
                if (!SubmitFile())
                {
                    labTrans.Text = "Submission cancelled.";
                    picTransmit.Visible = false;
                    Cursor = Cursors.Default;
                    return;
                }

                // The wait cursor stays until a status tick reports "Submitted" or the user
                // cancels.
                Cursor = Cursors.WaitCursor;
            }
            catch (UserFriendlyException ufe)
            {
                // A UserFriendlyException, including a web timeout that SubmitFile converted,
                // shows its own message. Prev is re-enabled so the user can try again.
                GSUtils.Logger.WriteToLog(ufe, "ufe error transmitting CA New Hire file.");
                labTrans.Text = "Submission failed";
                picTransmit.Visible = false;
                WizButtonsEnablePrev();
                Cursor = Cursors.Default;
                VisualUtils.ShowError(ufe.Message, "Submission Error");
            }
            catch (Exception ex)
            {
                // Any other failure, such as an error reading the output file, gets a generic
                // message that names the support contact.
                Logger.WriteToLog(ex, "Error transmitting CA Hire file.");
                labTrans.Text = "Submission failed";
                picTransmit.Visible = false;
                WizButtonsEnablePrev();
                Cursor = Cursors.Default;
                VisualUtils.ShowError("An unexpected error occurred while submitting your file.  Please try again and, if the problem persists, " +
                                      "contact " + GeneralProperties.GlobalThemeInfo.SupportName + ".", "Submission Error");
            }
		}

        private bool SubmitFile()
        {
            EFileInfo eFileInfo;
            string errorMessage;
            // The filing and registration details are copied into the EFileInfo sent with the
            // upload.
            eFileInfo = SubmitterUtils.FillEInfo(ws.FilingInfo, ws.RegistrationInfo);
            
            Logger.WriteToLog("Finished filling up EFileInfo Object.");
            // The test flag is decided from the AtParks setting and the parent company ID.
            if (SubmitterUtils.DoTestSubmission(GeneralProperties.AtParks, ws.RegistrationInfo.ParentCompanyID, "SERVICE_KEY_PLACEHOLDER"))
            {
                eFileInfo.SendTest = true;
            }
            // The output file is read and compressed before the try block, so a file error reaches
            // the caller's generic handler rather than the timeout conversion.
            eFileInfo.ReturnFile = Crypto.CompressFileToBytes(ws.FilingInfo.OutputFileName);
            // A new GUID for each submission. It is the service client's data password and is
            // stored against the file ID.
            string dataPassword = Guid.NewGuid().ToString();
            try
            {
                // Cancel is shown and Prev disabled before the blocking upload. DoEvents lets
                // those changes paint first.
                bCancel.Visible = true;

                WizButtonsDisablePrev();
                Application.DoEvents();
                //this calls the WebService
                GSSubmitterUtils.GSService = new GSClientSecurityCommon.GSSecureService.GSService(dataPassword);
                // The returned ID is stored both on the EFileInfo and in the wizard state, where
                // the cancel and tick handlers read it. A null ID means the upload was refused,
                // with any reason in errorMessage.
                ws.FilingInfo.EFileID = eFileInfo.EFileID = GSSubmitterUtils.GSService.UploadSubmission("SERVICE_KEY_PLACEHOLDER", 
                                                                                                          eFileInfo.SendTest, eFileInfo.CompanyID, eFileInfo.CompanyName,
                                                                                                          eFileInfo.ReportingPeriod, eFileInfo.TaxType, eFileInfo.SubType, eFileInfo.ContactName,
                                                                                                          eFileInfo.ContactEmail, eFileInfo.ContactPhone, eFileInfo.ReturnFile,
                                                                                                          GeneralProperties.GlobalThemeInfo.CompanyName, 
                                                                                                          GeneralProperties.GlobalThemeInfo.SupportName,
                                                                                                          out errorMessage);

                if (eFileInfo.EFileID == null)
                {
                    // With no reason from the service, a generic message is shown instead.
                    if (errorMessage == null)
                    {
                        VisualUtils.ShowError("An error occurred while submitting your California New Hire file.  Please try again and, if the error persists, contact " + GeneralProperties.GlobalThemeInfo.SupportName, "Submission Error");
                    }
                    else
                    {
                        VisualUtils.ShowError(errorMessage, "Submission Error");
                    }

                    // The upload was refused, so Prev comes back for another try.
                    WizButtonsEnablePrev();
                    return false;
                }
                // Strips the EFP and FGS markers before storing the data password against the
                // submission. For example, "EFP123" is stored as "123".
                SubmitterUtils.StoreADataPasswordForASubmission(eFileInfo.EFileID.Replace("EFP", "").Replace("FGS", ""), dataPassword);
                labTrans.Text = "Your file is being transmitted.  This could take several minutes, please be patient.";
                picTransmit.Visible = true;
                Application.DoEvents();
                Cursor = Cursors.WaitCursor;

                // Polling starts once the upload has returned an ID.
                statusTimer.Stop();
                statusTimer.Interval = 10000;
                statusTimer.Start();
                
            }
            catch (System.Net.WebException webEx)
            {
                throw new UserFriendlyException("A time-out has occurred trying to upload your electronic file.  This is frequently " +
                                                "caused by internet traffic at either Syvetix' servers or FSET itself.  Please try your submission " +
                                                "again in a few minutes.  If the problem persists, please contact " + GeneralProperties.GlobalThemeInfo.SupportName +
                                                ".", webEx);
            }
            return true;
		}

        private void panCompleted_Paint(object sender, PaintEventArgs e)
        {}

        private void bCancel_Click(object sender, EventArgs e)
        {
            bCancel.Enabled = false;
            // Disabled before the call so the request cannot be sent twice. A false result means
            // the service declined; the message then depends on whether a Submitted status has
            // already arrived.
            if (GSSubmitterUtils.GSService.CancelSubsmission("SERVICE_KEY_PLACEHOLDER", ws.FilingInfo.EFileID))
            {
                labTrans.Text = "Your transmission has been cancelled.";
                picTransmit.Enabled = false;
                Cursor = Cursors.Default;
                // Prev, off since the upload, lets the user go back and submit again.
                WizButtonsEnablePrev();
                // Tells the next tick to stop polling.
                submissionCancelled = true;
            }
            else
            {
                if (panCompleted.Visible)
                {
                    VisualUtils.ShowInfo("Your CA New Hire submission could not be cancelled because it has already been received by the State of California.", "CA New Hire could not be Cancelled.");
                }
                else
                {
                    VisualUtils.ShowInfo("Your CA New Hire submission could not be cancelled because it is actively being transmitted to the State of California.", "CA New Hire could not be Cancelled.");
                }
            }
        }

        private void statusTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                // Stopping first means the next poll comes 10 s after this one finishes, however
                // long the status call takes.
                statusTimer.Stop();
                if (submissionCancelled)
                {
                    Cursor = Cursors.Default;
                    return;
                }
                string errorMessage;
                // Only "Aborted" and "Submitted" are final. Any other value re-arms the timer.
                var status = GSSubmitterUtils.GSService.GetSubStatus(out errorMessage, "SERVICE_KEY_PLACEHOLDER", ws.FilingInfo.EFileID);

                if (status == "Aborted")
                {
                    // "More information" is added only when errorMessage is neither null nor
                    // empty.
                    VisualUtils.ShowError("Your CA New hire submission has failed." + ((errorMessage != null) && (errorMessage != string.Empty) ?
                                          "  More information: " + errorMessage : ""), "Submission Aborted");
                    // Aborted ends polling because the timer is not restarted. Finish is disabled
                    // and Prev enabled for a new attempt.
                    WizButtonsDisableFinish();
                    labTrans.Text = "File not Transmitted.";
                    WizButtonsEnablePrev();
                    bCancel.Visible = false;
                }
                else if (status == "Submitted")
                {
                    // Showing the panel lets the user leave without a prompt, and makes a later
                    // cancel report that the state already has the file.
                    panCompleted.Visible = true;
                    labTrans.Text = "CA DE34 Transmitted";
                    picTransmit.Enabled = false;
                    Cursor = Cursors.Default;
                    WizButtonsEnableFinish();
                    WizButtonsEnablePrev();
                    Logger.WriteToLog("User has submitted New Hire to the State of CA.");
                    bCancel.Visible = false;
                }
                else
                {
                    statusTimer.Start();
                }
            }
            catch(System.Net.WebException webEx)
            {
                Logger.WriteToLog(webEx, "Time Out on get status.");
                // A timeout counts as transient: the error is logged and polling continues.
                statusTimer.Start();
            }
            catch (Exception ex)
            {
                // Any other error ends polling, because the timer stays stopped, and Prev is
                // re-enabled.
                Logger.WriteToLog(ex, "Error transmitting CA New Hire file.");
                VisualUtils.ShowError("An unexpected error occurred while submitting your file.  Please try again and, if the problem persists, " +
                                      "contact " + GeneralProperties.GlobalThemeInfo.SupportName + ".", "Submission Error");
                labTrans.Text = "File not Transmitted.";
                WizButtonsEnablePrev();
                bCancel.Visible = false;
            }
        }
	}
}
