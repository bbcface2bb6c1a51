/*
 * Guides the last step of the filing wizard. It first shows what will happen for the chosen tax
 * type, then does the submission when the user moves on. WizLoadState copies new-hire inputs out
 * of the shared InternetSubmitterWizardState, and WizSetupPage rewrites the page text.
 * WizLeavingPage then does the work in order: choose a filer from the TaxType text, fill an
 * EFileInfo, and ask about earlier and late filings. Where goesToIRSFireSystem agrees, it writes a
 * copy of the file with a TCC spliced in. It then uploads, stores the filer's EFileID back into
 * the state and logs the submission.
 */
using Syvetix.WizardControl;
using System;
using System.Windows.Forms;
using System.Collections;
using Syvetix.GSUtils;
using Syvetix.InternetFilers;
using GIF = Syvetix.InternetFilers.com.syvetix.www;
using System.IO;
using System.Threading;
using Syvetix.StandAloneFiler;

namespace Syvetix.WizardPages
{
	public partial class SubmitFile : WizardPage
	{
		private System.Windows.Forms.Label lbDesc;
        private System.Windows.Forms.Panel pProgress;
		private System.Windows.Forms.Label lbTotal;
		private System.Windows.Forms.Label lbCurrent;
		/// <summary>
		/// The current label, the current bar and this total bar are handed to every filer's
		/// constructor, so a filer can report progress on this page while WizLeavingPage runs.
		/// </summary>
		private System.Windows.Forms.ProgressBar pbTotal;
		private System.Windows.Forms.ProgressBar pbCurrent;

        /// <summary>
        /// InputValues, URLs and Instructions are filled from the state's Nh members in
        /// WizLoadState and are used only when building a NewHireInternetFiler; until WizLoadState
        /// runs they are null.
        /// </summary>
        private Hashtable InputValues = null;
        private Syvetix.InternetFilers.com.syvetix.www.AutoSubURL[] URLs = null;
        private System.Windows.Forms.Label lbMessage;
        private GIF.NHInstructions Instructions;

        public override void WizLoadState(Syvetix.WizardControl.WizardState state)
        {
            base.WizLoadState(state);

            // The cast throws InvalidCastException if the wizard supplies any other state type.
            // The fields keep the references held at this moment, so a later replacement of these
            // state members is not seen here.
            InternetSubmitterWizardState ws = (InternetSubmitterWizardState)state;
            
            this.InputValues = ws.NhInputValues;
            this.URLs = ws.NhURLs;
            this.Instructions = ws.NhInstructions;
        }


		/// <summary>
		/// Replaces the designer's placeholder description with the default wording; only a SUTA
		/// filing in WizSetupPage puts different text in its place.
		/// </summary>
		public SubmitFile()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.lbDesc.Text = "The Submission Wizard is now ready to electronically file your " +
                "return.  Before you click Next to file your return, please ensure you have checked the accuracy of the totals " +
				"calculated by Syvetix." +
				"\r\n\r\nIf you are satisfied with the totals, click Next to have Syvetix automatically file your return.";
		}

		public override string WizGetHelp()
		{
            return "ReadyToSubmit";
		}

		public override void WizSetupPage(NavigationDirection nd)
		{
			// The progress panel stays hidden until WizLeavingPage starts the upload, and it is
			// hidden again each time the page is shown.
			this.pProgress.Visible = false;

            InternetSubmitterWizardState ws = (InternetSubmitterWizardState)State;

            // The digit checks need no case folding, while the SUTA check upper-cases first so a
            // lower-case "suta" also matches.
            if (ws.FilingInfo.TaxType.IndexOf("1099") != -1)
            {
                // The company named here comes from the global theme settings, not from the
                // registration info in the state.
                this.lbMessage.Text = "Note: By selecting to have " + Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.CompanyName + " automatically submit your 1099 file, you will not be filing under your own TCC.";
                this.lbMessage.Visible = true;
            }
            else if (ws.FilingInfo.TaxType.ToUpper().IndexOf("SUTA") != -1)
            {
                // Only this branch replaces the description and turns the note black instead of
                // the designer's red, since here a web browser is driven rather than a file sent
                // directly.
                this.lbDesc.Text = "\n\r\n\r" + "To electronically submit your return, the " + 
                                    Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.ProductName + 
                                    " will open a web browser and interact with the state agency's website.  Please do not close your web browser or attempt to use your computer while your return is being uploaded.";
                this.lbMessage.Text = "Note: If the automation of your web browser stops before the upload has been completed, then an error " +
                                      "has been encountered or your security settings have prohibited the upload of your file.  If this occurs you should go back through the wizard and attempt to file using Manual Upload.";
                this.lbMessage.ForeColor = System.Drawing.Color.Black;
                this.lbMessage.Visible = true;

            }
            else
            {
                this.lbMessage.Text = String.Empty;
                this.lbMessage.Visible = false;

            }
		}

		/// <summary>
		/// Runs the whole submission when the user leaves the page. Each early return of false
		/// comes after an error box or a declined Yes/No prompt, so nothing further runs after a
		/// refusal. Any exception not caught locally lands in the outer handler, is logged, and
		/// also gives false.
		/// </summary>
		public override bool WizLeavingPage(NavigationDirection nd)
		{
			try
			{
                //************************ SETUP FILE TRANSFER **************************//
                InternetSubmitterWizardState ws = (InternetSubmitterWizardState)State;

                

                Logger.WriteToLog("Got Current State.");

                // Needed before any IndexOf or ToUpper call on TaxType, here and in
                // goesToIRSFireSystem, since those would throw on null.
                if (ws.FilingInfo.TaxType == null || ws.FilingInfo.TaxType.Trim() == string.Empty)
                {
                    System.Windows.Forms.MessageBox.Show("Unable to submit your electronic file.  No tax type was specified",
                        "Error Submitting File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                InternetFiler IF = null;

                // The first matching substring wins, so the order of these checks decides the
                // filer. For example, a TaxType containing both "1099" and "W2" gets a
                // FIREInternetFiler of type NEC. The 1042 branch also needs SubType to equal "S"
                // exactly, so a 1042 with any other subtype ends at the unsupported message.
                if (ws.FilingInfo.TaxType.IndexOf("1099") != -1)
                {
                    IF = new FIREInternetFiler(ws.FilingInfo.RepDate, this.lbCurrent, this.pbCurrent, pbTotal, FIREInternetFiler.Type.NEC);
                }
                else if (ws.FilingInfo.TaxType.ToUpper().IndexOf("W2") != -1)
                {
                    IF = new BSOInternetFiler(ws.FilingInfo.RepDate, this.lbCurrent, this.pbCurrent, pbTotal);
                }
                else if (ws.FilingInfo.TaxType.ToUpper().IndexOf("94X") != -1)
                {
                    IF = new InternetFiler94x(ws.FilingInfo.RepDate, this.lbCurrent, this.pbCurrent, pbTotal);
                }
                else if (ws.FilingInfo.TaxType.ToUpper().IndexOf("8027") != -1)
                {
                    IF = new FIREInternetFiler(ws.FilingInfo.RepDate, this.lbCurrent, this.pbCurrent, pbTotal, FIREInternetFiler.Type.EIC);
                }
                else if (ws.FilingInfo.TaxType.ToUpper().IndexOf("NEWHIRE") != -1)
                {
                    IF = new NewHireInternetFiler(ws.FilingInfo.RepDate, this.lbCurrent, this.pbCurrent, pbTotal, this.InputValues, this.URLs, this.Instructions);
                }
                else if (ws.FilingInfo.TaxType.ToUpper().IndexOf("SUTA") != -1)
                {
                    // The SUTA filer gets the state's WebAutomaterParams and a script path made by
                    // joining the output directory and the script name with a backslash.
                    IF = new SUTAInternetFiler(ws.FilingInfo.RepDate, this.lbCurrent, this.pbCurrent, pbTotal, ws.WebAutomaterParams, ws.FilingInfo.OutputDirectory + "\\WebAutomaterScript.xml");
                }
                else if (ws.FilingInfo.TaxType.IndexOf("1042") != -1 && ws.FilingInfo.SubType == "S")
                {
                    IF = new FIREInternetFiler(ws.FilingInfo.RepDate, this.lbCurrent, this.pbCurrent, pbTotal, FIREInternetFiler.Type.ECFS);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Syvetix does not currently support filing " + ws.FilingInfo.TaxType + " returns automatically via the Internet.",
                        "Unsupported Tax Type", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }

                Logger.WriteToLog("Initialized filer for: " + IF.GetType().ToString());

                // EFI carries the filing details into LastSubmitted and LogSubmission; after the
                // upload it also receives the filer's EFileID and the bytes of the input XML and
                // return file.
                GIF.EFileInfo EFI = new GIF.EFileInfo();

                Logger.WriteToLog("Created New EFileInfo Object for submission");

                EFI.CompanyID = ws.RegistrationInfo.ParentCompanyID;

                Logger.WriteToLog("Parsed CompanyID (" + EFI.CompanyID.ToString() + ") from WizardState.");

                EFI.CompanyName = ws.RegistrationInfo.CompanyName;
                EFI.ContactName = ws.FilingInfo.ContactInfo.Name;
                EFI.ContactEmail = ws.FilingInfo.ContactInfo.Email;
                // The extension is trimmed and added after an "x" only when it is not blank. For
                // example, Phone "5550100" with PhoneExt " 42 " gives "5550100x42", and a null or
                // blank extension gives "5550100".
                EFI.ContactPhone = ws.FilingInfo.ContactInfo.Phone +
                    (ws.FilingInfo.ContactInfo.PhoneExt == null || ws.FilingInfo.ContactInfo.PhoneExt.Trim() == string.Empty ? string.Empty : "x" + ws.FilingInfo.ContactInfo.PhoneExt.Trim());

                Logger.WriteToLog("Formated Contact Phone # (" + EFI.ContactPhone + ") from WizardState.");

                EFI.ReportingPeriod = ws.FilingInfo.RepDate;
                EFI.SubType = ws.FilingInfo.SubType;
                EFI.TaxType = ws.FilingInfo.TaxType;
                // SendTest holds the test-or-live choice that the TestFile page writes into the
                // same state type.
                EFI.SendTest = ws.SendTest;

                Logger.WriteToLog("Finished filling up EFileInfo Object.");

                //************************ CHECK LAST SUBMITTED DATE FOR DUPLICATION **************************//
                DateTime LastSubmitted = DateTime.MaxValue;

                // Builds the label used in the prompts: TaxType "1042" with SubType "S" gives
                // "1042 (S)", while a null or blank SubType gives just "1042".
                string filetypestr = string.Format("{0}{1}", ws.FilingInfo.TaxType,
								   (ws.FilingInfo.SubType == null || ws.FilingInfo.SubType.Trim() == string.Empty ? string.Empty : " (" + ws.FilingInfo.SubType + ")"));

                Logger.WriteToLog("Formated Type of submission");

                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    LastSubmitted = IF.LastSubmitted(EFI);
                }
                catch (Exception e)
                {
                    Logger.WriteToLog(e, "Determining last submission date.");

                    // Answering No aborts, and the finally block below still restores the cursor
                    // before the method returns.
                    if (MessageBox.Show(
                        String.Format("Syvetix was unable to determine if you have already submitted your {0} return for {1}.  If you are sure you have not already submitted, please click Yes to continue.  Otherwise, click No.  If you need to submit a correction file to a previously submitted return, please contact Syvetix technical support.",
                            filetypestr, ws.RegistrationInfo.CompanyName),
                        "Error Retrieving Last Submitted Date",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Information) == DialogResult.No)
                        return false;
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }

                // DateTime.MaxValue is read as no earlier submission. It is also what remains when
                // the lookup above threw and the user chose Yes, so that path never shows the
                // duplicate prompt.
                if (LastSubmitted != DateTime.MaxValue)
                {
                    // Only the date part of the earlier submission is shown, formatted as
                    // MM/dd/yyyy.
                    if (MessageBox.Show(String.Format("A {0} return has already been submitted for {1} on {2}.  If you are submitting for a different company, please click Yes to continue.  Otherwise, click No.  If you need to submit a correction file to a previous return, please contact Syvetix technical support.",
                        filetypestr, ws.RegistrationInfo.CompanyName, LastSubmitted.Date.ToString("MM/dd/yyyy")),
                        "Duplicate Submission?",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Information) == DialogResult.No)
                        return false;
                }

                Logger.WriteToLog("User has passed, Last Submitted Check");

                //************************ CHECK DAYS LATE & WARN AND ABORT IF NECESSARY **************************//
                int DaysLate = 0;

                try
                {
                    // Any failure while working out lateness is ignored and leaves DaysLate at 0,
                    // so the late warning is skipped.
                    DaysLate = IF.DaysLate();
                }
                catch { }

                // A positive count asks the user to accept a late filing against the filer's
                // FilingDeadline; zero or a negative count goes straight on.
                if (DaysLate > 0)
                {
                    if (MessageBox.Show(
                        String.Format("You are attempting to file your {0} return {1} day(s) past the {2} deadline.  " + Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.CompanyName + " is not responsible for any penalties or late fees associated with late filings.  To continue with the filing, please click Yes.",
                            ws.FilingInfo.FullTaxType, DaysLate.ToString(), IF.FilingDeadline.ToString("MM/dd/yyyy")),
                        "Continue With Late Filing?",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning) == DialogResult.No)
                        return false;
                }

                Logger.WriteToLog("User has passed, Late Submission Check");

                //************************ GET TCC AND REPLACE FILE **************************//
                string OutputFileName = ws.FilingInfo.OutputFileName;

                // FilingType decides both which lookup supplies the TCC and which lines of the
                // file receive it.
                FIREInternetFiler.Type FilingType;

                // OutputFileName starts as the original file and is switched to the rewritten copy
                // only inside this branch, so every other tax type uploads the original.
                if (goesToIRSFireSystem(ws.FilingInfo.TaxType, ws.FilingInfo.SubType, out FilingType))
                {
                    int Location = 0;
                    int Length = 0;

                    string TCC = string.Empty;

                    Syvetix.InternetFilers.com.syvetix.www.GSService GSS = new Syvetix.InternetFilers.com.syvetix.www.GSService();

                    // Each lookup swallows its own failures. A lookup that gives no TCC ends in
                    // the outer handler's generic error below.
                    switch (FilingType)
                    {
                        case FIREInternetFiler.Type.NEC:

                            try
                            {
                                // For NEC this first reply supplies only the splice position; the
                                // TCC itself comes from a second call.
                                string tcc = GSS.GetTCCInfo("YOUR_TCC_SERVICE_KEY");

                                if (tcc != null)
                                {
                                    // Each reply is split on tildes. Part 0 is the 1-based start
                                    // column and part 1 the field width; for EIC and ECFS, part 2
                                    // is the TCC. For example, "12~5~ABCDE" gives Location 12,
                                    // Length 5 and TCC "ABCDE". A null reply leaves TCC empty.
                                    string[] split = tcc.Split('~');

                                    Location = int.Parse(split[0]);
                                    Length = int.Parse(split[1]);

                                    TCC = GSS.GetFireTCC("YOUR_TCC_SERVICE_KEY", "1099");
                                }
                            }
                            catch { }
                            break;

                        case FIREInternetFiler.Type.EIC:

                            try
                            {
                                string tcc = GSS.Get8027TCCInfo("YOUR_TCC_SERVICE_KEY");

                                if (tcc != null)
                                {
                                    string[] split = tcc.Split('~');

                                    Location = int.Parse(split[0]);
                                    Length = int.Parse(split[1]);

                                    TCC = split[2];
                                }
                            }
                            catch { }
                            break;

                        case FIREInternetFiler.Type.ECFS:

                            try
                            {
                                string tcc = GSS.Get1042TCCInfo("YOUR_TCC_SERVICE_KEY");

                                if (tcc != null)
                                {
                                    string[] split = tcc.Split('~');

                                    Location = int.Parse(split[0]);
                                    Length = int.Parse(split[1]);

                                    TCC = split[2];
                                }
                            }
                            catch { }

                            break;

                        // goesToIRSFireSystem returns true only with NEC, EIC or ECFS, so the call
                        // above never leads here.
                        default:
                            throw new Exception("Unknown IRS Fire Filing Type");
                            
                    }

                    // A whitespace-only TCC counts as missing too. Throwing here happens before
                    // the copy is written, so no .GS file is made and no upload takes place.
                    if (TCC == null || TCC.Trim() == string.Empty)
                    {
                        throw new Exception("No TCC found for the IRS Fire Filing");
                    }


                    // The copy is the original name with ".GS" appended. Any earlier copy is
                    // overwritten because the writer does not append, and the original stays
                    // unchanged; that original is what gets attached as ReturnFile after the
                    // upload.
                    OutputFileName = ws.FilingInfo.OutputFileName + ".GS";

                    // Both the writer and the reader are closed by their using blocks, even when a
                    // Substring call below throws.
                    using (StreamWriter fs = new StreamWriter(OutputFileName, false))
                    {
                        using (StreamReader sr = new StreamReader(ws.FilingInfo.OutputFileName))
                        {
                            string lineToWrite = null;
                            bool first = true;

                            while ((lineToWrite = sr.ReadLine()) != null)
                            {
                                // NEC and ECFS files get the TCC only in their first line, EIC
                                // files in every line; all other lines are copied as read.
                                if (FilingType == FIREInternetFiler.Type.NEC || FilingType == FIREInternetFiler.Type.ECFS)
                                {
                                    if (first)
                                    {
                                        // Location is 1-based: the line keeps its first Location -
                                        // 1 characters, then the TCC padded with spaces to Length,
                                        // then everything from index Location + Length - 1. With
                                        // Location 12, Length 5 and TCC "AB", columns 12 to 16
                                        // become "AB" plus three spaces, and column 17 onward is
                                        // kept. A line shorter than Location + Length - 1 makes
                                        // Substring throw into the outer handler. PadRight never
                                        // shortens, so a TCC longer than Length lengthens the
                                        // line.
                                        lineToWrite =
                                            string.Format("{0}{1}{2}", lineToWrite.Substring(0, Location - 1), TCC.PadRight(Length, ' '), lineToWrite.Substring(Location + Length - 1));

                                        first = false;
                                    }
                                }
                                else if (FilingType == FIREInternetFiler.Type.EIC)
                                {
                                    lineToWrite =
                                            string.Format("{0}{1}{2}", lineToWrite.Substring(0, Location - 1), TCC.PadRight(Length, ' '), lineToWrite.Substring(Location + Length - 1));
                                }

                                fs.WriteLine(lineToWrite);
                            }
                        }
                    }
                }


                Logger.WriteToLog("Program has changed the submission for auto upload of 1099/8027/1042S submissions using our TCC");


                //************************ UPLOAD FILE AND COMMIT TRANSACTION OR DIE **************************//
                pProgress.Visible = true;
                // The total bar spans four steps. The filers receive this bar in their
                // constructors, and it is filled to its maximum once the logging step finishes.
                pbTotal.Maximum = 4;
                pbTotal.Value = 0;


                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    // Sends the .GS copy for FIRE types and the original file otherwise. On
                    // success the wait cursor stays on until the logging step's finally block
                    // resets it.
                    IF.UploadFile(OutputFileName, ws.SendTest);
                }
                catch (System.Net.WebException e)
                {
                    // WebException is caught before the general handler and is always reported as
                    // a time-out. Each catch here resets the cursor itself, because this try has
                    // no finally.
                    Logger.WriteToLog(e, "WebException: Uploading file.");

                    MessageBox.Show("A time-out has occurred trying to upload your electronic file.  Please try your submission again " +
                                    "in a few minutes.  If the problem persists, please contact " +
                                    Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.SupportName + ".",
                                    "Time-out", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    this.Cursor = Cursors.Default;
                    return false;
                }
                catch (Exception e)
                {
                    // SUTA failures send the user back to try manual upload, instead of suggesting
                    // another automatic attempt.
                    if (ws.FilingInfo.TaxType.ToUpper().IndexOf("SUTA") != -1)
                    {
                        Logger.WriteToLog(e, "Exception: Uploading file.");

                        MessageBox.Show("An error occurred automatically submitting your SUTA file.  You should go back through the wizard and attempt to file using Manual Upload.",
                                "Error Submitting File", MessageBoxButtons.OK, MessageBoxIcon.Error);

                        this.Cursor = Cursors.Default;
                        return false;
                    }

                    Logger.WriteToLog(e, "Exception: Uploading file.");

                    MessageBox.Show("An error occurred submitting your electronic file.  Please try your submission again.  If the problem persists, contact technical support.",
                        "Error Submitting File", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    this.Cursor = Cursors.Default; 

                    return false;
                }

                Logger.WriteToLog("User has passed, the Upload Phase");

            
                //************************ LOG SUBMISSION **************************//

                EFI.EFileID = IF.EFileID;

                // The EFileID produced by the upload is kept on EFI for logging and on both the
                // state and its FilingInfo.
                ws.EFileID = IF.EFileID;
                ws.FilingInfo.EFileID = ws.EFileID;
            
                byte[] bytes = null;

                System.Threading.Thread.Sleep(2000);

                // Each file is attached only if it exists, and a missing file leaves its EFI field
                // unset. The input XML is opened read-only and lets other readers share it.
                if (File.Exists(ws.FilingInfo.InputXML))
                {
                    using (FileStream stream = new FileStream(ws.FilingInfo.InputXML, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        bytes = new byte[stream.Length];

                        stream.Read(bytes, 0, bytes.Length);
                    }

                    EFI.GSFFile = bytes;
                }

                Logger.WriteToLog("Converted XML to byte stream to log submission.");

                // This reads the original return named in FilingInfo, not the .GS copy made for
                // FIRE types.
                if (File.Exists(ws.FilingInfo.OutputFileName))
                {
                    using (FileStream stream = new FileStream(ws.FilingInfo.OutputFileName, FileMode.Open))
                    {
                        bytes = new byte[stream.Length];

                        stream.Read(bytes, 0, bytes.Length);
                    }

                    EFI.ReturnFile = bytes;
                }

                Logger.WriteToLog("Converted return File to byte stream to log Submission.");


                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    // A logging failure is shown but undoes nothing. The upload has already
                    // happened, the finally block still reports success, and the method returns
                    // true.
                    IF.LogSubmission(EFI, ws.RegistrationInfo.TheirCompanyName);    
                }
                catch (Exception e)
                {
                    Logger.WriteToLog(e, "Logging submission.");

                    MessageBox.Show(e.Message, "Error Logging Submission",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                   
                }
                finally
                {

                    this.Cursor = Cursors.Default;

                    //******************************PROGRESS DONE******************************//
                    this.lbCurrent.Text = "Submission Successful";
                    this.pbTotal.Value = this.pbTotal.Maximum;
                }

				return true;
			}
			catch (Exception ex)
			{
				// Reached by any failure not handled above, such as a failed TCC rewrite.
				Logger.WriteToLog(ex, "Exception: Submitting file.");

				// The user sees only the theme's support contact; the exception details go to the
				// log alone.
				MessageBox.Show("Syvetix experienced a problem submitting your file. Contact " +
                                 Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.SupportName + " for further assistance",
                    "Submit File Error", MessageBoxButtons.OK, MessageBoxIcon.None);
                return false;
			}
		}

        /// <summary>
        /// Maps the TaxType text to a FIRE filer type. It uses the same three checks, in the same
        /// relative order, as the FIRE branches of the filer selection in WizLeavingPage. The out
        /// value is always assigned and is Unknown when false is returned. TaxType must not be
        /// null, which the caller checks before calling.
        /// </summary>
        private bool goesToIRSFireSystem(string TaxType, string subType, out FIREInternetFiler.Type fireType)
        {
            if (TaxType.IndexOf("1099") != -1)
            {
                fireType = FIREInternetFiler.Type.NEC;
                return true;
            }
            else if (TaxType.IndexOf("8027") != -1)
            {
                fireType = FIREInternetFiler.Type.EIC;
                return true;
            }
            else if (TaxType.IndexOf("1042") != -1 && subType == "S")
            {
                fireType = FIREInternetFiler.Type.ECFS;
                return true;
            }
            else
            {
                fireType = FIREInternetFiler.Type.Unknown;
                return false;
            }
        }
    }
}
