/*
 * Runs the last wizard step: it compresses the prepared electronic return, checks it against the
 * filing deadline and earlier submissions, uploads it to a web service and records the submission
 * ID that comes back. All data comes from the shared SubmitterWizardState that WizSetupPage
 * captures, so that method must run before any transmit or cancel action. WizPerformPageAction
 * starts the transmit through bTransmit_Click, which shows progress text and turns exceptions from
 * SubmitFile into logged errors shown to the user. Each private property picks the AtlasEFiling
 * value when that object is set and the FilingInfo value otherwise, so SubmitFile works the same
 * way for either source. Leaving the page warns when the completed panel is still hidden, then
 * signals the end of submission.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Text;
using System.Threading;
using System.IO;

using Syvetix.GSUtils;
using Syvetix.WizardControl;
using Syvetix.StandAloneFiler;
using GSClientSecurityCommon.GSSecureService;
using EFileInfo = Syvetix.InternetFilers.com.syvetix.www.EFileInfo;

namespace Syvetix.Submitter.CommonPages
{
    public class GenericSubmit : WizardPage
    {
        /// <summary>
        /// Passed as the first argument to each service call in this class: the test-mode check,
        /// the deadline lookup, both upload calls and the cancel call.
        /// </summary>
        private const string ServiceUserKey = "YOUR_SERVICE_USER_KEY";

        /// <summary>
        /// Set by the cast in WizSetupPage and null before that, so every private property and the
        /// transmit and cancel paths depend on that setup having run.
        /// </summary>
        private Syvetix.StandAloneFiler.SubmitterWizardState ws;
        private System.Windows.Forms.Timer statusTimer = new System.Windows.Forms.Timer();

        // ---- visual components --------------------------------
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Panel panTransmit;
        private System.Windows.Forms.Label labTrans;
        private System.Windows.Forms.PictureBox picTransmit;
        private System.Windows.Forms.Panel panCompleted;
        private System.Windows.Forms.PictureBox pictureBox5;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.Label lReceiveLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label labDone;

        public GenericSubmit()
        {
            InitializeComponent();
        }


        // --------------------------------------------------------
        // wizcontrol interface
        // --------------------------------------------------------


        public override string WizGetHelp()
        {
            return "GenericSubmit";
        }

        public override void WizSetupPage(NavigationDirection nd)
        {
            // Cached for the life of the page; every private property below reads from it.
            ws = (Syvetix.StandAloneFiler.SubmitterWizardState)base.State;

            // Puts the agency name in front of the designer text, so "Electronic Return Received"
            // reads as "<agency name> Electronic Return Received".
            lReceiveLabel.Text = ws.SelectedEFileOption.AgencyInfo.Name + " " + lReceiveLabel.Text;
            DisplayButtons = WizardButtonSets.StandardButtonsWithFinish;

            // Only the 1095-C type swaps the generic agency wording in the designer text for the
            // named agency; Replace leaves the text as it is when the phrase is absent.
            if (ws.Type == "1095-C")
            {
                labDone.Text = labDone.Text.Replace("appropriate government agency", "IRS");
            }
        }

        public override bool WizLeavingPage(NavigationDirection nd)
        {

            // -------------------
            // check if user can finish the wizard
            // because the electronic file has not been transmitted


            if (panCompleted.Visible == false)
            {
                // panCompleted becomes visible only at the end of a successful SubmitFile, so its
                // visibility tells whether the file was sent; answering No keeps the user on this
                // page.
                if (DialogResult.No == MessageBox.Show("You have not yet transmitted your efile.  Are you sure you wish to quit?", "Confirm Finish", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    return false; // user has decided to return to the wizard
                }
            }

            try
            {
                // Runs on every exit that gets past the prompt, whether or not the file was sent;
                // any exception from it is swallowed so the wizard can still close.
                ws.OnSubmissionComplete(true); // mark the end of the submitting process
            }
            catch { }

            return true; // user has completed the wizard
        }

        public override void WizPerformPageAction(NavigationDirection nd)
        {
            // Performing the page action is the same as a transmit click; the handler never reads
            // the null sender and args.
            bTransmit_Click(null, null);
        }

        // -----------------------------------------------------
        // transmit events
        // -----------------------------------------------------

        private void bTransmit_Click(object sender, System.EventArgs e)
        {
            // Hides the completed panel so a retry starts from the in-progress view;
            // WizLeavingPage reads this panel to decide whether to warn.
            panCompleted.Visible = false;

            panTransmit.Visible = true;
            labTrans.Text = "Preparing to submit your file.";
            picTransmit.Enabled = true;

            try
            {
                // False means SubmitFile stopped by itself without throwing: a repeat or past-due
                // check declined, or the compressed file was empty. Exceptions go to the handlers
                // below.
                if (!SubmitFile())
                {
                    labTrans.Text = "Submission cancelled.";
                    picTransmit.Visible = false;
                }
            }
            catch (Syvetix.GSUtils.UserFriendlyException ufe)
            {
                // The message of a UserFriendlyException is shown to the user as it stands,
                // including the timeout text that SubmitFile wraps around a WebException.
                GSUtils.Logger.WriteToLog(ufe, "use error transmitting Electronic file.");
                labTrans.Text = "Submission failed";
                picTransmit.Visible = false;
                // Prev is enabled again so the user can go back after a failure; SubmitFile
                // disables it before the upload starts.
                this.WizButtonsEnablePrev();

                GSUtils.VisualUtils.ShowError(ufe.Message, "Submission Error");
            }
            catch (System.Exception ex)
            {
                GSUtils.Logger.WriteToLog(ex, "Error transmitting Electronic file.");
                labTrans.Text = "Submission failed";
                picTransmit.Visible = false;
                this.WizButtonsEnablePrev();

                // Any other exception gets a generic message that names the theme's support
                // contact instead of the raw exception text.
                GSUtils.VisualUtils.ShowError("An unexpected error occurred while submitting your file.  Please try again and, if the problem persists, contact " + Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.SupportName + ".",
                    "Submission Error");
            }
            finally
            {
                // Restores the cursor whether the submission succeeded, returned false or threw.
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Builds the submission data, runs the deadline and repeat checks, then compresses and
        /// uploads the file and stores the returned ID together with its data password. It returns
        /// false when a check declines or the compressed file is empty. Upload failures are thrown
        /// on, with a WebException turned into a UserFriendlyException.
        /// </summary>
        private bool SubmitFile()
        {
            // This instance, built with an empty string, serves only the deadline lookup; the
            // upload uses a new instance built with a generated password.
            GSService gsService = new GSService("");


            EFileInfo fi = GetEFileInfo();

            Syvetix.GSUtils.Logger.WriteToLog("Finished filling up EFileInfo Object.");
            // The utility decides test mode from the global AtParks setting, the parent company ID
            // and the service key; the result travels with the upload in SendTest.
            if (SubmitterUtils.DoTestSubmission(Syvetix.GSUtils.GeneralProperties.AtParks, ws.RegistrationInfo.ParentCompanyID, ServiceUserKey))
            {
                Syvetix.GSUtils.Logger.WriteToLog("Submitting a test file");
                fi.SendTest = true;
            }
            else
            {
                fi.SendTest = false;
                Syvetix.GSUtils.Logger.WriteToLog("Submitting a non test file");
            }

            try
            {
                //get deadline
                DateTime dueDate = gsService.GetEfileDeadline(ServiceUserKey, reportingDate, jurisdictionAbbr, taxType, subType);
                GSUtils.Logger.WriteToLog("Deadline determined. Normalizing");
                // Moves the deadline to the last day of its month, so day 15 of a 30-day month
                // becomes day 30; DaysInMonth gives 29 for a leap-year February, and .Date drops
                // any time of day.
                dueDate = new DateTime(dueDate.Year, dueDate.Month, DateTime.DaysInMonth(dueDate.Year, dueDate.Month)).Date;
                GSUtils.Logger.WriteToLog("Deadline normalized");
                // The check runs against the Atlas filing when one is set and against FilingInfo
                // otherwise; false from either stops the submission before anything is compressed
                // or uploaded.
                if (ws.AtlasEFiling != null)
                {
                    if (!SubmitterUtils.CheckRepeatAndPastDue(fi, ws.AtlasEFiling, ws.RegistrationInfo, dueDate))
                    {
                        return false;
                    }
                }
                else if (!SubmitterUtils.CheckRepeatAndPastDue(fi, ws.FilingInfo, ws.RegistrationInfo, dueDate))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any failure in the deadline lookup or the checks is only logged, and the
                // submission goes on as if the checks had passed.
                Syvetix.GSUtils.Logger.WriteToLog(e, "Error figuring out if they've already submitted-- i'm gonna let them through");
            }

            GSUtils.Logger.WriteToLog(String.Format("Compressing return file at {0}", outputFileName));
            // The compressed bytes become the upload payload; outputFileName resolves to
            // ws.FilePath or FilingInfo.OutputFileName, depending on the source.
            fi.ReturnFile = Syvetix.GSUtils.Crypto.CompressFileToBytes(outputFileName);

            // A null or empty payload ends the submission here with a message and false, before
            // any upload and before Prev is disabled.
            if (fi.ReturnFile == null || fi.ReturnFile.Length == 0)
            {
                if (fi.ReturnFile == null)
                {
                    GSUtils.Logger.WriteToLog("Compress file to bytes returned a null file.");
                }
                else if (fi.ReturnFile.Length == 0)
                {
                    GSUtils.Logger.WriteToLog("Compress file to bytes returned an empty file.");
                }
                MessageBox.Show(String.Format("This submission experienced an error. Please call {0} for assistance", Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.SupportName));
                return false;
            }
            GSUtils.Logger.WriteToLog("Compression successful");
            try
            {
                // Cancel becomes available and Prev is disabled during the upload; DoEvents
                // repaints these changes before the blocking upload call.
                bCancel.Visible = true;
                WizButtonsDisablePrev();
                System.Windows.Forms.Application.DoEvents();

                // -------------------
                // share submit file
                // -------------------

                string message = String.Empty;
                // Summary of the submission fields, written to the log only after the payload
                // passes the second emptiness check below.
                StringBuilder sb = new StringBuilder();
                sb.Append("Loggin Submission:\r\n----------------------------\r\n");
                sb.Append(String.Format("SendTest({0})\r\n", fi.SendTest));
                sb.Append(String.Format("CompanyID({0})\r\n", fi.CompanyID));
                sb.Append(String.Format("CompanyName({0})\r\n", fi.CompanyName));
                sb.Append(String.Format("ReportingPeriod({0})\r\n", fi.ReportingPeriod));
                sb.Append(String.Format("TaxType({0})\r\n", fi.TaxType));
                sb.Append(String.Format("SubType({0})\r\n", fi.SubType));
                sb.Append(String.Format("ContactName({0})\r\n", fi.ContactName));
                sb.Append(String.Format("ContactPhone({0})\r\n", fi.ContactPhone));
                sb.Append(String.Format("ContactEmail({0})\r\n", fi.ContactEmail));
                sb.Append(String.Format("ReturnFileNull({0})\r\n", (fi.ReturnFile == null ? "True" : "False")));
                sb.Append(String.Format("ThemeCompName({0})\r\n", Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.CompanyName ?? "NULL"));
                sb.Append(String.Format("ThemeSupportName({0})\r\n", Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.SupportName ?? "NULL"));

                // This case throws instead of returning, so the general handler below logs it and
                // passes it on to bTransmit_Click.
                if (fi.ReturnFile == null || fi.ReturnFile.Length == 0)
                {
                    GSUtils.Logger.WriteToLog("The efile we're about to submit is empty.  Erroring out now...");
                    throw new Exception("Critical Error submitting file.");
                }

                GSUtils.Logger.WriteToLog(sb.ToString());

                // A new GUID string becomes the data password; the service is rebuilt with it, and
                // the same password is stored under the submission ID after the upload.
                string dataPassword = Guid.NewGuid().ToString();
                gsService = new GSService(dataPassword);

                // A 1095-C upload carries the original submission ID from the acknowledger
                // singleton when it holds one. Both branches append " NEWAUTO" to the subtype and
                // send empty strings for null contact fields.
                if (fi.TaxType == "1095-C" && !String.IsNullOrEmpty(Ten95CAcknowledger.Ten95CAcknowledger.Instance.OriginalSubmissionID))
                {
                    fi.EFileID = gsService.UploadSubmissionWithOrigSubID(
                        ServiceUserKey,
                        fi.SendTest,
                        fi.CompanyID,
                        fi.CompanyName,
                        fi.ReportingPeriod,
                        fi.TaxType,
                        fi.SubType + " NEWAUTO",
                        fi.ContactName ?? "",
                        fi.ContactEmail ?? "",
                        fi.ContactPhone ?? "",
                        fi.ReturnFile,
                        Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.CompanyName,
                        Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.SupportName,
                        Ten95CAcknowledger.Ten95CAcknowledger.Instance.OriginalSubmissionID,
                        out message).ToString();
                }
                else
                {
                    // The return value is assigned as it comes here, while the other branch
                    // converts its result with ToString.
                    fi.EFileID = gsService.UploadSubmission(
                        ServiceUserKey,
                        fi.SendTest,
                        fi.CompanyID,
                        fi.CompanyName,
                        fi.ReportingPeriod,
                        fi.TaxType,
                        fi.SubType + " NEWAUTO",
                        fi.ContactName ?? "",
                        fi.ContactEmail ?? "",
                        fi.ContactPhone ?? "",
                        fi.ReturnFile,
                        Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.CompanyName,
                        Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.SupportName,
                        out message);
                }
                
                // Writes the ID through eFileID into AtlasEFiling.SubmissionID or
                // FilingInfo.EFileID; bCancel_Click later reads it from the same place.
                eFileID = fi.EFileID;
                // The password is stored under the ID with every "EFP" and "FGS" removed, so
                // "EFP12345" is stored as "12345".
                SubmitterUtils.StoreADataPasswordForASubmission(eFileID.Replace("EFP", "").Replace("FGS", ""), dataPassword); //store the file's password.

                //if all good, write out a copy based on submission options.
                StoreEfileSubmissionToDiskIfNeeded(fi);

                GSUtils.Logger.WriteToLog("EFileID: " + fi.EFileID);

                // The label and icon show success before the completed panel appears; DoEvents
                // below repaints them.
                this.labTrans.Text = "Your file has been transmitted.";
                this.picTransmit.Visible = true;
                GSUtils.Logger.WriteToLog("File transmitted");
                System.Windows.Forms.Application.DoEvents();
            }
            catch (WebException webEx)
            {
                // Any WebException during the upload or the storage steps is reported as a
                // timeout, and the original exception is kept as the inner exception.
                throw new UserFriendlyException("A time-out has occurred trying to upload your electronic file.  This is " +
                      "frequently caused by internet traffic at either Syvetix' servers or the IRS itself.  " +
                      "Please try your submission again in a few minutes.  If the problem persists, please contact " + Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.SupportName + ".",
                    webEx);
            }
            catch (Exception ex)
            {
                GSUtils.Logger.WriteToLog("Error while transmitting file", ex);
                // Logged here and thrown on, so bTransmit_Click shows its generic error message.
                throw ex;
            }

            GSUtils.Logger.WriteToLog("Setting transmission labels");

            // Showing panCompleted marks the file as sent; both WizLeavingPage and bCancel_Click
            // read this state.
            this.panCompleted.Visible = true;
            this.labTrans.Text = "File Transmitted";
            this.picTransmit.Enabled = false;
            this.Cursor = Cursors.Default;
            //enable the finish button
            WizButtonsEnableFinish();
            // Prev, disabled for the upload, is available again once the submission has succeeded.
            WizButtonsEnablePrev();
            GSUtils.Logger.WriteToLog("User has submitted to Syvetix.");

            // Cancel is hidden once the upload has finished.
            this.bCancel.Visible = false;

            return true;
        }

        /// <summary>
        /// Saves the submission record after a successful upload; for an Atlas filing it first
        /// writes the filing's XML to the output directory.
        /// </summary>
        private void StoreEfileSubmissionToDiskIfNeeded(EFileInfo einfo)
        {
            if (ws.AtlasEFiling != null)
            {
                //Atlas Special-- if they're using the submitter, ensure the "Final" CRM file is stored for safetly's sake.
                EFPBuilder.WriteAtlasEFilingXmlFile(ws.AtlasEFiling, ws.OutputDirectory);
            }

            // Records the submission in Auto mode under the ID the upload returned.
            SubmitterUtils.StoreEFileSubmissionCollection(ws.OutputDirectory, Syvetix.StandAloneFiler.HistoryClasses.HistoryUtils.SubmissionMode.Auto, einfo.EFileID);
        }


        /// <summary>
        /// Fills the EFileInfo from the Atlas filing when one is set and from FilingInfo otherwise,
        /// with the registration info in both cases.
        /// </summary>
        private EFileInfo GetEFileInfo()
        {
            if (ws.AtlasEFiling != null)
            {
                return SubmitterUtils.FillEInfo(ws.AtlasEFiling, ws.RegistrationInfo);
            }
            else
            {
                return SubmitterUtils.FillEInfo(ws.FilingInfo, ws.RegistrationInfo);
            }
        }


        private void panCompleted_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {


        }


        /// <summary>
        /// Reads and writes go to the same field of whichever source is active, so the ID set after
        /// the upload is the one bCancel_Click sends.
        /// </summary>
        private string eFileID
        {
            get
            {
                if (ws.AtlasEFiling != null)
                {
                    return ws.AtlasEFiling.SubmissionID;
                }
                else
                {
                    return ws.FilingInfo.EFileID;
                }
            }
            set
            {
                if (ws.AtlasEFiling != null)
                {
                    ws.AtlasEFiling.SubmissionID = value;
                }
                else
                {
                    ws.FilingInfo.EFileID = value;
                }
            }
        }

        private string outputFileName
        {
            get
            {
                if (ws.AtlasEFiling != null)
                {
                    return ws.FilePath;
                }
                else
                {
                    return ws.FilingInfo.OutputFileName;
                }
            }
        }

        /// <summary>
        /// This property, together with jurisdictionAbbr, taxType and subType, feeds the deadline
        /// lookup; each takes the Atlas or Crm value when AtlasEFiling is set and the FilingInfo
        /// field otherwise.
        /// </summary>
        private DateTime reportingDate
        {
            get
            {
                if (ws.AtlasEFiling != null)
                {
                    return ws.AtlasEFiling.ReportingPeriodEndDate;
                }
                else
                {
                    return ws.FilingInfo.RepDate;
                }
            }
        }

        private string jurisdictionAbbr
        {
            get
            {
                if (ws.AtlasEFiling != null)
                {
                    return ws.CrmJurisdiction;
                }
                else
                {
                    return ws.FilingInfo.JurisdictionAbbr;
                }
            }
        }

        private string taxType
        {
            get
            {
                if (ws.AtlasEFiling != null)
                {
                    return ws.CrmTaxType;
                }
                else
                {
                    return ws.FilingInfo.TaxType;
                }
            }
        }

        private string subType
        {
            get
            {
                if (ws.AtlasEFiling != null)
                {
                    return ws.CrmSubType;
                }
                else
                {
                    return ws.FilingInfo.SubType;
                }
            }
        }


        /// <summary>
        /// Asks the service to cancel the current submission by its ID. The button is disabled
        /// first and is not enabled again in this class, so it can send only one request.
        /// </summary>
        private void bCancel_Click(object sender, System.EventArgs e)
        {
            //disable the button to avoid "double" clicks
            this.bCancel.Enabled = false;

            Syvetix.InternetFilers.com.syvetix.www.GSService gsService = new Syvetix.InternetFilers.com.syvetix.www.GSService();

            if (gsService.CancelSubsmission(ServiceUserKey, eFileID))
            {
                this.labTrans.Text = "Your transmission has been cancelled.";
                this.picTransmit.Enabled = false;
            }
            else
            {
                // When the service refuses, panCompleted tells which message fits: visible means
                // the upload finished, hidden means it is still running.
                if (panCompleted.Visible)
                {
                    Syvetix.GSUtils.VisualUtils.ShowInfo("Your electronic submission could not be cancelled because it has already been transmitted.", this.taxType + " could not be Cancelled.");
                }
                else
                {
                    Syvetix.GSUtils.VisualUtils.ShowInfo("Your electronic submission could not be cancelled because it is actively being transmitted.", this.taxType + " could not be Cancelled.");
                }
            }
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericSubmit));
            this.bCancel = new System.Windows.Forms.Button();
            this.panTransmit = new System.Windows.Forms.Panel();
            this.labTrans = new System.Windows.Forms.Label();
            this.picTransmit = new System.Windows.Forms.PictureBox();
            this.panCompleted = new System.Windows.Forms.Panel();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.lReceiveLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.labDone = new System.Windows.Forms.Label();
            this.panTransmit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picTransmit)).BeginInit();
            this.panCompleted.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // bCancel
            // 
            this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bCancel.Location = new System.Drawing.Point(58, 64);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(112, 23);
            this.bCancel.TabIndex = 33;
            this.bCancel.Text = "Cancel Submission";
            this.bCancel.Visible = false;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // panTransmit
            // 
            this.panTransmit.Controls.Add(this.labTrans);
            this.panTransmit.Controls.Add(this.picTransmit);
            this.panTransmit.Location = new System.Drawing.Point(10, 16);
            this.panTransmit.Name = "panTransmit";
            this.panTransmit.Size = new System.Drawing.Size(480, 48);
            this.panTransmit.TabIndex = 31;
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
            // panCompleted
            // 
            this.panCompleted.BackColor = System.Drawing.Color.White;
            this.panCompleted.Controls.Add(this.pictureBox5);
            this.panCompleted.Controls.Add(this.pictureBox4);
            this.panCompleted.Controls.Add(this.lReceiveLabel);
            this.panCompleted.Controls.Add(this.label2);
            this.panCompleted.Controls.Add(this.pictureBox1);
            this.panCompleted.Controls.Add(this.pictureBox2);
            this.panCompleted.Controls.Add(this.labDone);
            this.panCompleted.Location = new System.Drawing.Point(10, 64);
            this.panCompleted.Name = "panCompleted";
            this.panCompleted.Size = new System.Drawing.Size(480, 192);
            this.panCompleted.TabIndex = 32;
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
            // lReceiveLabel
            // 
            this.lReceiveLabel.Location = new System.Drawing.Point(72, 56);
            this.lReceiveLabel.Name = "lReceiveLabel";
            this.lReceiveLabel.Size = new System.Drawing.Size(310, 23);
            this.lReceiveLabel.TabIndex = 23;
            this.lReceiveLabel.Text = "Electronic Return Received";
            this.lReceiveLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(72, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(201, 23);
            this.label2.TabIndex = 22;
            this.label2.Text = "Electronic Return Created";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            // labDone
            // 
            this.labDone.Location = new System.Drawing.Point(16, 96);
            this.labDone.Name = "labDone";
            this.labDone.Size = new System.Drawing.Size(384, 48);
            this.labDone.TabIndex = 15;
            this.labDone.Text = resources.GetString("labDone.Text");
            // 
            // GenericSubmit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.panTransmit);
            this.Controls.Add(this.panCompleted);
            this.Name = "GenericSubmit";
            this.Size = new System.Drawing.Size(500, 272);
            this.WizTitle = "E-Filing your Information";
            this.panTransmit.ResumeLayout(false);
            this.panTransmit.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picTransmit)).EndInit();
            this.panCompleted.ResumeLayout(false);
            this.panCompleted.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
