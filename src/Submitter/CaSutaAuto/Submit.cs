/*
 * Uploads the CA SUTA return to a web service and polls until the service reports a final status.
 * WizPerformPageAction starts bTransmit_Click, which calls SubmitFile. SubmitFile fills the EFile
 * info, zips the output file, uploads it along with a fresh data password, stores that password
 * under the returned EFile ID and starts a 10-second timer. statusTimer_Tick queries the status
 * and restarts the timer until the result is "Aborted" or "Submitted". A successful cancel sets
 * submissionCancelled, which stops polling on the next tick, and WizLeavingPage asks for
 * confirmation while the completed panel is still hidden.
 */
using Syvetix.GSUtils;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Syvetix.InternetFilers.com.syvetix.www;

namespace Syvetix.Submitter.CaSutaAuto
{
    /// <summary>
    /// Summary description for Submit.
    /// </summary>
    public class Submit : Syvetix.WizardControl.WizardPage
    {
        /// <summary>
        /// Sent with every service call here: the test-submission check, the upload, the cancel and
        /// the status query.
        /// </summary>
        private const string ServiceKey = "SERVICE_KEY_PLACEHOLDER";

        /// <summary>
        /// Assigned in WizSetupPage; the submit, cancel and tick methods all rely on setup having
        /// run first.
        /// </summary>
        CASUTAAutoState ws;
        System.Windows.Forms.Label labDone;
        System.Windows.Forms.Panel panTransmit;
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
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so the tick handler can update
        /// controls directly.
        /// </summary>
        System.Windows.Forms.Timer statusTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Set only by a cancel that the service accepts; the next tick checks it and stops polling
        /// without restarting the timer.
        /// </summary>
        bool submissionCancelled = false;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Submit()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            // Subscribed once here; SubmitFile only stops and restarts the timer, so repeated
            // submissions do not add handlers.
            statusTimer.Tick += new EventHandler(statusTimer_Tick);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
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
            this.labDone.Text = "Your California SUTA file has been successfully reported to the State of Californ" +
    "ia.  A confirmation email has been sent to the address entered on the previous " +
    "screen.";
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
            WizDescription = "Transmitting EFile to the State of California";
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
            // Key the wizard uses to pick the help topic for this page.
            return "SubmitCASutaAuto";
        }

        public override void WizSetupPage(Syvetix.WizardControl.NavigationDirection nd)
        {
            // Cached for the other methods; the cast throws if State is not a CASUTAAutoState.
            ws = (CASUTAAutoState)State;
            DisplayButtons = Syvetix.WizardControl.WizardButtonSets.StandardButtonsWithFinish;
        }
        public override bool WizLeavingPage(Syvetix.WizardControl.NavigationDirection nd)
        {
            // The prompt appears only while panCompleted is hidden, which means no "Submitted"
            // status has been seen yet, and it applies in any navigation direction; answering No
            // keeps the user on the page.
            if (!panCompleted.Visible && DialogResult.No == MessageBox.Show("You have not yet transmitted " + "your electronic report.  Are you sure you wish to quit?", "Confirm Finish", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                return false;
            try
            {
                // Any exception from the completion callback is discarded, so it never stops the
                // user leaving.
                ws.OnSubmissionComplete(true);
            }
            catch { }
            return true;
        }
        public override void WizPerformPageAction(Syvetix.WizardControl.NavigationDirection nd)
        {
            // Starts the transmission as soon as the page action runs; the handler ignores its
            // sender and arguments.
            bTransmit_Click(null, null);
        }

        private void bTransmit_Click(object sender, System.EventArgs e)
        {
            // Resets the panels so a retry after a failure or cancel starts from the transmitting
            // view.
            panCompleted.Visible = false;
            panTransmit.Visible = true;

            labTrans.Text = "Preparing to submit your file.";
            picTransmit.Enabled = true;
            try
            {
                // False means the service returned no EFile ID; SubmitFile has already shown the
                // error and re-enabled Prev.
                if (!this.SubmitFile())
                {
                    labTrans.Text = "Submission cancelled.";
                    picTransmit.Visible = false;
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                    return;
                }
                // The wait cursor stays on while polling. The "Submitted" branch of
                // statusTimer_Tick restores it, and so does a cancel.
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            }
            catch (GSUtils.UserFriendlyException ufe)
            {
                // UserFriendlyException text is shown as-is, for example the time-out message that
                // SubmitFile builds from a WebException.
                Syvetix.GSUtils.Logger.WriteToLog(ufe, "ufe error transmitting CA SUTA file.");
                labTrans.Text = "Submission failed";
                picTransmit.Visible = false;
                base.WizButtonsEnablePrev();
                this.Cursor = System.Windows.Forms.Cursors.Default;
                VisualUtils.ShowError(ufe.Message, "Submission Error");
            }
            catch (Exception ex)
            {
                // Any other exception, including a failure while filling the info or compressing
                // the file, gets a generic message naming the support contact.
                Syvetix.GSUtils.Logger.WriteToLog(ex, "Error transmitting CA SUTA file.");
                labTrans.Text = "Submission failed";
                picTransmit.Visible = false;
                base.WizButtonsEnablePrev();
                this.Cursor = System.Windows.Forms.Cursors.Default;
                VisualUtils.ShowError("An unexpected error occurred while submitting your file." + "  Please try again and, if the problem persists, contact " + GeneralProperties.GlobalThemeInfo.SupportName + "." , "Submission Error");
                return;
            }
        }

        /// <summary>
        /// Returns true once the upload is accepted and polling has started, and false when the
        /// service gives back no EFile ID. A WebException is rethrown as a UserFriendlyException,
        /// and any other exception passes unchanged to bTransmit_Click.
        /// </summary>
        private bool SubmitFile()
        {
            //Populate the EFile Info Object
            EFileInfo efInfo = SubmitterUtils.FillEInfo(ws.FilingInfo, ws.RegistrationInfo);
            Syvetix.GSUtils.Logger.WriteToLog("Finished filling up EFileInfo Object.");

            // If sending a test submission, change the flag in the info object
            if (SubmitterUtils.DoTestSubmission((GeneralProperties.AtParks), ws.RegistrationInfo.ParentCompanyID, ServiceKey))
                efInfo.SendTest = true;

            // Compress file into a zip file
            efInfo.ReturnFile = Syvetix.GSUtils.Crypto.CompressFileToBytes(ws.FilingInfo.OutputFileName);

            //Submit file to the web service
            try
            {
                //show cancel button and disable prev button
                bCancel.Visible = true;
                // Prev is disabled before the upload and re-enabled only on refusal, a failure, a
                // cancel or a final status.
                base.WizButtonsDisablePrev();
                // The upload call blocks the UI thread, so pending messages are pumped first to
                // make the cancel button and the disabled Prev appear.
                Application.DoEvents();

                //call webservice
                string errMsg = null;
                // Every submission gets a new random GUID string as its data password; it is
                // stored once the EFile ID is known.
                string dataPassword = Guid.NewGuid().ToString();

                // Replaces the shared static service object on each submission, so the cancel and
                // status calls that follow use the instance built with this password.
                Syvetix.StandAloneFiler.GSSubmitterUtils.GSService = new GSClientSecurityCommon.GSSecureService.GSService(dataPassword);

                // The chained assignment writes the returned ID into both efInfo and the shared
                // filing info; the cancel and status calls read it from the filing info.
                ws.FilingInfo.EFileID = efInfo.EFileID = Syvetix.StandAloneFiler.GSSubmitterUtils.GSService.UploadSubmission(ServiceKey, efInfo.SendTest, efInfo.CompanyID, efInfo.CompanyName, efInfo.ReportingPeriod, efInfo.TaxType, efInfo.SubType, efInfo.ContactName, efInfo.ContactEmail, efInfo.ContactPhone, efInfo.ReturnFile, GeneralProperties.GlobalThemeInfo.CompanyName, GeneralProperties.GlobalThemeInfo.SupportName,  out errMsg);

                // A null ID means the upload was refused; the service's own message is shown when
                // it supplied one, otherwise a generic one.
                if (efInfo.EFileID == null)
                {
                    if (errMsg == null)
                    {
                        VisualUtils.ShowError("An error occurred while submitting your California SUTA file.  Please try again and, if the error persists, contact " + GeneralProperties.GlobalThemeInfo.SupportName, "Submission Error");
                    }
                    else
                    {
                        VisualUtils.ShowError(errMsg, "Submission Error");
                    }
                    // The upload was refused, so Prev comes back for another try.
                    base.WizButtonsEnablePrev();
                    return false;
                }

                // Both markers are removed wherever they appear in the ID before it is used as the
                // key; for example, "EFP12345" is stored as "12345".
                SubmitterUtils.StoreADataPasswordForASubmission(ws.FilingInfo.EFileID.Replace("EFP", "").Replace("FGS",""), dataPassword);

                labTrans.Text = "Your file is being transmitted.  This could take several minutes, please be patient.";

                picTransmit.Visible = true;
                Application.DoEvents();

                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                //start the status timer to get updates from the web service
                statusTimer.Stop();
                // Stopping first restarts the countdown, so the first status query comes 10 000 ms
                // after the upload returns.
                statusTimer.Interval = 10000;
                statusTimer.Start();
            }
            catch (System.Net.WebException wex)
            {
                // Turns a network failure during the upload into a message that bTransmit_Click
                // shows as-is, after it re-enables Prev.
                throw new GSUtils.UserFriendlyException("A time-out has occurred trying to upload your electronic file.  " + "This is frequently caused by internet traffic at either Syvetix' servers or the SSA itself.  Please try your submission again in a few minutes.  If the problem persists, please contact " + GeneralProperties.GlobalThemeInfo.SupportName + ".", wex);
            }
            return true;

        }

        private void panCompleted_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

        }

        /// <summary>
        /// The button is disabled first so a second click cannot send a second cancel request. If
        /// the service refuses, the button stays disabled and the message depends on whether the
        /// completed panel is showing. On success, the timer is left running and the flag makes the
        /// next tick end polling.
        /// </summary>
        private void bCancel_Click(object sender, System.EventArgs e)
        {
            bCancel.Enabled = false;
            if (!Syvetix.StandAloneFiler.GSSubmitterUtils.GSService.CancelSubsmission(ServiceKey, ws.FilingInfo.EFileID))
            {
                if (this.panCompleted.Visible)
                    VisualUtils.ShowInfo("Your CA SUTA submission could not be cancelled because it has already been received by the State of California.", "CA SUTA could not be Cancelled.");
                else
                    VisualUtils.ShowInfo("Your CA SUTA submission could not be cancelled because it is actively being transmitted to the State of California.", "CA SUTA could not be Cancelled.");

                return;
            }
            labTrans.Text = "Your transmission has been cancelled.";
            picTransmit.Enabled = false;
            this.Cursor = System.Windows.Forms.Cursors.Default;
            // Prev, off since the upload, lets the user go back and submit again.
            base.WizButtonsEnablePrev();
            // Read by statusTimer_Tick, which stops polling when it sees this flag set.
            submissionCancelled = true;
        }

        /// <summary>
        /// The timer is stopped at the start of each tick, so a slow status call cannot overlap the
        /// next tick. Polling continues only for a status other than "Aborted" or "Submitted" (null
        /// included) and after a WebException. It ends on a cancel, on a final status or on any
        /// other exception.
        /// </summary>
        private void statusTimer_Tick(object sender, EventArgs e)
        {
            //check to see if the file is completed
            try
            {
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                statusTimer.Stop();
                if (submissionCancelled)
                {
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                    return;
                }
                string msg = null;
                string status = Syvetix.StandAloneFiler.GSSubmitterUtils.GSService.GetSubStatus(out msg, ServiceKey, ws.FilingInfo.EFileID);
                if (status == "Aborted")
                {
                    // The service message is appended only when it is neither null nor empty.
                    VisualUtils.ShowError("Your CA SUTA submission has failed." + (msg != null && msg != string.Empty? "  More information: " + msg : null), "Submission Aborted");
                    // Finish is disabled and Prev enabled, so the user can only go back and submit
                    // again.
                    base.WizButtonsDisableFinish();
                    labTrans.Text = "File not Transmitted.";
                    base.WizButtonsEnablePrev();
                    bCancel.Visible = false;
                }
                else if (status == "Submitted")
                {
                    // Once this panel is visible, WizLeavingPage no longer asks for confirmation,
                    // and the cancel handler uses it to choose its message.
                    panCompleted.Visible = true;
                    labTrans.Text = "CA DE6/DE7 Transmitted";
                    picTransmit.Enabled = false;
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                    base.WizButtonsEnableFinish();
                    base.WizButtonsEnablePrev();
                    Syvetix.GSUtils.Logger.WriteToLog("User has submitted SUTA to the State of CA.");
                    bCancel.Visible = false;
                }
                else
                    statusTimer.Start();
            }
            catch (System.Net.WebException wex)
            {
                // A time-out on the status query is logged and retried on the next tick without
                // telling the user.
                Syvetix.GSUtils.Logger.WriteToLog(wex, "Time Out on get status.");
                statusTimer.Start();
            }
            catch (Exception ex)
            {
                // Here the timer is not restarted, so this error ends polling for good, and Prev
                // is enabled so the user can go back and retry.
                Syvetix.GSUtils.Logger.WriteToLog(ex, "Error transmitting CA SUTA file.");
                VisualUtils.ShowError("An unexpected error occurred while submitting your file." + "  Please try again and, if the problem persists, contact " + GeneralProperties.GlobalThemeInfo.SupportName + ".", "Submission Error");
                labTrans.Text = "File not Transmitted.";
                base.WizButtonsEnablePrev();
                bCancel.Visible = false;
            }
        }
    }
}
