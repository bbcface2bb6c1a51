/*
 * Drives the internet submitter on filings built by BuiltFilings.Make from samples/internet,
 * through ViewFilingInfo, any login or format page, VerifyContactInfo, SubmitFile and a
 * confirmation or instructions page. The uploads end up as submission folders at the filing
 * service, and the filing is saved as fi.dat for reopening from history. Tests cover the W2
 * website upload and its history status, a second upload of the same return, the test registration
 * key, SUTA and new hire login pages, choosing between two formats, and how link markup in
 * instructions is shown. W2Filing, NewHireFiling, State and FileAutomatically hold the steps the
 * tests share.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml.Linq;
using Syvetix.Registration;
using Syvetix.StandAloneFiler;
using Xunit;

namespace StandAloneFiler.Tests
{
    /// <summary>
    /// The internet submitter on built filings (samples/internet), started as Main starts a
    /// filing it has built: new SubmitterWizard(fi, ri).
    /// </summary>
    public class InternetTests
    {
        /// <summary>
        /// The format text that selects the automatic website upload; the manual option uses
        /// "Website Upload" without the suffix.
        /// </summary>
        private const string Automatic = "Website Upload - Automatic";

        private static FilingInfo W2Filing(RegistrationInfo ri)
        {
            return BuiltFilings.Make(ri, "internet", "Return.txt", "W2", "US", BuiltFilings.Option("W2", "US", 2, Automatic));
        }

        private static InternetSubmitterWizardState State(WizardDriver w)
        {
            // Each page exposes the shared state through Page.State, cast here to read values the
            // wizard collected.
            return (InternetSubmitterWizardState)w.Page.State;
        }

        /// <summary>
        /// Moves from the totals through the contact page to the confirmation.
        /// </summary>
        private static void FileAutomatically(WizardDriver w)
        {
            // Expects the wizard on ViewFilingInfo of a filing with a single automatic option and
            // no login page.
            w.Next();
            Assert.Equal("VerifyContactInfo", w.Page.Name);
            w.Next();
            Assert.Equal("SubmitFile", w.Page.Name);
            w.Next();
            Assert.Equal("ConfirmationAutomatic", w.Page.Name);
        }

        [Fact]
        public void WebsiteUploadStoresTheEFileWithTheContactAndEndsOnTheConfirmation()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi = W2Filing(ri);
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                Assert.Equal("ViewFilingInfo", w.Page.Name);
                w.Next();
                Assert.Equal("VerifyContactInfo", w.Page.Name);
                Assert.Equal("Pat Example", w.Find<TextBox>("tbName").Text);
                // The stored record gets this number with the "x12" extension appended, as checked
                // below.
                w.Find<TextBox>("tbPhone").Text = "555-555-0199";
                w.Next();
                Assert.Equal("SubmitFile", w.Page.Name);
                w.Next();
                Assert.Equal("ConfirmationAutomatic", w.Page.Name);
                Assert.Equal(fi.EFileID, w.Find<Label>("lbEFileID").Text);
                Assert.Equal("pat@example.com", w.Find<Label>("lbEmail").Text);

                string stored = BuiltFilings.SubmissionFolder(fi.EFileID);
                XElement record = XElement.Load(Path.Combine(stored, "record.xml"));
                Assert.Equal(File.ReadAllBytes(fi.OutputFileName), File.ReadAllBytes(Path.Combine(stored, (string)record.Element("FileName"))));
                Assert.Equal("555-555-0199x12", (string)record.Element("ContactPhone"));
                // A normal registration key always sends a live submission.
                Assert.Equal("false", (string)record.Element("SendTest"));

                w.Next();
                // Next on the confirmation closes the wizard and leaves fi.dat in the output
                // directory for later history use.
                Assert.True(w.Closed);
                Assert.True(File.Exists(fi.OutputDirectory + "fi.dat"));
            }
        }

        [Fact]
        public void AFilingOpenedFromHistoryShowsTheStatusOfItsUpload()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi = W2Filing(ri);
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                FileAutomatically(w);
                // This Next closes the wizard, which writes the fi.dat that is read below.
                w.Next();
            }

            FilingInfo saved;
            using (FileStream fs = File.OpenRead(fi.OutputDirectory + "fi.dat"))
            {
                // fi.dat holds the FilingInfo serialized with BinaryFormatter, so it is read back
                // the same way.
                saved = (FilingInfo)new BinaryFormatter().Deserialize(fs);
            }
            // Reopened from history, the wizard shows the CheckStatus page for the stored ID
            // instead of a new upload.
            saved.FromHistory = true;
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(saved, ri)))
            {
                w.Next();
                Assert.Equal("CheckStatus", w.Page.Name);
                Assert.Equal(fi.EFileID, w.Find<Label>("lbEFileID").Text);
                // bGo asks the service for the upload's status; a new upload is "Pending".
                w.Find<Button>("bGo").PerformClick();
                Assert.Equal("Pending", w.Find<Label>("lbStatus").Text);
                w.Next();
                Assert.True(w.Closed);
            }
        }

        [Fact]
        public void FilingTheSameReturnAgainAsksFirstAndNoStopsIt()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi = W2Filing(ri);
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                FileAutomatically(w);
            }
            string first = fi.EFileID;

            FilingInfo again = W2Filing(ri);
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(again, ri)))
            {
                // The first two Nexts reach SubmitFile; the third starts the upload and meets the
                // duplicate question.
                w.Next();
                w.Next();
                w.Answer = DialogResult.No;
                w.Next();
                // No to the "already submitted" question keeps the wizard on SubmitFile without
                // uploading.
                Assert.Equal("SubmitFile", w.Page.Name);
                Assert.Contains(w.Messages, m => m.Contains("has already been submitted"));
            }
            Assert.Null(again.EFileID);
            // The parent of the first submission's folder holds every submission, and it still has
            // only one.
            Assert.Single(Directory.GetDirectories(Path.GetDirectoryName(BuiltFilings.SubmissionFolder(first))));
        }

        [Fact]
        public void TheTestRegistrationKeyAsksTestOrLiveAndKeepsTheChoiceOnBack()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            // This key makes the wizard add a TestFile page that asks for a test or live
            // submission.
            ri.RegistrationKey = "TEST-REGISTRATION-KEY";
            FilingInfo fi = W2Filing(ri);
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                w.Next();
                w.Next();
                Assert.Equal("TestFile", w.Page.Name);
                w.Find<RadioButton>("rbTest").Checked = true;
                w.Next();
                Assert.Equal("SubmitFile", w.Page.Name);
                w.Back();
                Assert.Equal("TestFile", w.Page.Name);
                // The test choice is still checked after Back, because the page keeps its state.
                Assert.True(w.Find<RadioButton>("rbTest").Checked);

                w.Next();
                w.Next();
                Assert.Equal("ConfirmationAutomatic", w.Page.Name);
                // A test upload shows "<Test Submission>" in place of an ID, yet an ID is still
                // stored on the filing.
                Assert.Equal("<Test Submission>", w.Find<Label>("lbEFileID").Text);
                Assert.Equal("true", (string)XElement.Load(Path.Combine(BuiltFilings.SubmissionFolder(fi.EFileID), "record.xml")).Element("SendTest"));
            }
        }

        [Fact]
        public void SutaFilingAsksOneRowPerScriptParameterAndRefusesAnEmptyOne()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi = BuiltFilings.Make(ri, "internet", "Return.txt", "Suta", "GA", BuiltFilings.Option("Suta", "GA", 501, Automatic));
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                w.Next();
                Assert.Equal("LoginInfoSUTA", w.Page.Name);
                LoginParameter[] rows = w.Page.Controls.OfType<LoginParameter>().ToArray();
                // One row per script parameter, in the order the script lists them.
                Assert.Equal(new[] { "@User", "@Password", "@AccountNumber" }, rows.Select(r => r.Parameter));
                rows[0].Controls["tbValue"].Text = "employer1";
                rows[1].Controls["tbValue"].Text = "secret";
                w.Next();
                // Leaving the third row empty keeps the page and shows the "fill in all
                // information" message.
                Assert.Equal("LoginInfoSUTA", w.Page.Name);
                Assert.Contains(w.Messages, m => m.Contains("You must fill in all information"));

                rows[2].Controls["tbValue"].Text = "7654321";
                w.Next();
                Assert.Equal("VerifyContactInfo", w.Page.Name);
                w.Back();
                // Back returns to the same row controls rather than new ones, so the values typed
                // earlier stay.
                Assert.Equal(rows, w.Page.Controls.OfType<LoginParameter>().ToArray());
                w.Next();
                // After the Back above, three Nexts go from the login page through
                // VerifyContactInfo and SubmitFile to ConfirmationAutomatic.
                w.Next();
                w.Next();
                Assert.Equal("ConfirmationAutomatic", w.Page.Name);

                Hashtable values = State(w).WebAutomaterParams;
                Assert.Equal("employer1", values["@User"]);
                Assert.Equal("7654321", values["@AccountNumber"]);
                // The wizard adds @Filename itself, pointing at the built return, next to the
                // values the user typed.
                Assert.Equal(fi.OutputFileName, values["@Filename"]);
                // The script is written to the output directory for the upload.
                Assert.True(File.Exists(fi.OutputDirectory + "WebAutomaterScript.xml"));
                Assert.NotNull(fi.EFileID);
            }
        }

        [Fact]
        public void NewHireLoginRowsStayTheSameAfterBackAndNext()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi = NewHireFiling(ri);
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                w.Next();
                Assert.Equal("LoginInformation", w.Page.Name);
                Assert.Equal("User ID", w.Find<Label>("lbField1").Text);
                Assert.Equal("Password", w.Find<Label>("lbField2").Text);
                // This filing asks for two fields only, so the third label stays hidden.
                Assert.False(w.Find<Label>("lbField3").Visible);
                w.Find<TextBox>("tbField1").Text = "employer1";
                w.Find<TextBox>("tbField2").Text = "secret";
                w.Next();
                Assert.Equal("VerifyContactInfo", w.Page.Name);
                w.Back();

                Assert.Equal("LoginInformation", w.Page.Name);
                // Coming back with valid values shows no error and keeps the two-field layout.
                Assert.False(w.Find<RichTextBox>("rtbError").Visible);
                Assert.True(w.Find<TextBox>("tbField2").Visible);
                Assert.False(w.Find<Label>("lbField3").Visible);
                w.Next();
                w.Next();
                w.Next();
                Assert.Equal("ConfirmationAutomatic", w.Page.Name);
                Hashtable values = State(w).NhInputValues;
                // Five entries are collected for the portal, more than the two typed on the page.
                Assert.Equal(5, values.Count);
                // The portal takes the password inverted, as GetInputValue gives it.
                Assert.Equal("terces", values[values.Keys.Cast<Syvetix.InternetFilers.com.syvetix.www.AutoSubURLinput>().Single(i => i.inputName == "password")]);
            }
        }

        [Fact]
        public void TwoFormatsOfferAChoiceAndTheManualOneEndsOnItsInstructions()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            EFileOption manual = BuiltFilings.Option("W2", "US", 2, "Website Upload");
            // Link markup has the form {display="…" url="…"}; the page shows only the display
            // text.
            manual.Instructions1 = "Sign in to {display=\"Business Services Online\" url=\"https://www.ssa.gov/bso/\"}.";
            manual.Instructions2 = "Upload the saved file.";
            FilingInfo fi = BuiltFilings.Make(ri, "internet", "Return.txt", "W2", "US", BuiltFilings.Option("W2", "US", 2, Automatic), manual);
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                w.Next();
                Assert.Equal("FilingOption", w.Page.Name);
                RadioButton[] choices = w.Page.Controls.OfType<RadioButton>().ToArray();
                Assert.Equal(new[] { Automatic, "Website Upload" }, choices.Select(c => c.Text));
                choices[1].Checked = true;
                w.Next();
                Assert.Equal("Instructions", w.Page.Name);
                // Choosing the second radio button makes the manual option the selected one on the
                // filing.
                Assert.Same(manual, fi.SelectedEFileOption);
                string text = w.Find<RichTextBox>("rtbInstruction").Text;
                // Each instruction is numbered "1)" and "2)", and the link markup is replaced by
                // its display text.
                Assert.Contains("1) Sign in to Business Services Online", text);
                Assert.Contains("2) Upload the saved file.", text);

                w.Next();
                // Leaving the instructions page warns about going on without saving a copy, then
                // the wizard closes without uploading.
                Assert.Contains(w.Messages, m => m.Contains("without saving a copy"));
                Assert.True(w.Closed);
                Assert.Null(fi.EFileID);
            }
        }

        [Fact]
        public void BackToTheFormatChoiceShowsEachFormatOnceWithTheChosenOneChecked()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi = BuiltFilings.Make(ri, "internet", "Return.txt", "W2", "US", BuiltFilings.Option("W2", "US", 2, Automatic), BuiltFilings.Option("W2", "US", 2, "Website Upload"));
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                w.Next();
                // The last radio button is the manual "Website Upload" option.
                w.Page.Controls.OfType<RadioButton>().Last().Checked = true;
                w.Next();
                Assert.Equal("Instructions", w.Page.Name);
                w.Back();

                Assert.Equal("FilingOption", w.Page.Name);
                RadioButton[] choices = w.Page.Controls.OfType<RadioButton>().ToArray();
                Assert.Equal(new[] { Automatic, "Website Upload" }, choices.Select(c => c.Text));
                // After Back, each format appears once and only the chosen manual one is checked.
                Assert.Equal(new[] { false, true }, choices.Select(c => c.Checked));
            }
        }

        private static FilingInfo NewHireFiling(RegistrationInfo ri)
        {
            // Kansas new hire with a single automatic option, which gives the LoginInformation
            // page.
            return BuiltFilings.Make(ri, "internet", "Return.txt", "NewHire", "KS", BuiltFilings.Option("NewHire", "KS", 601, Automatic));
        }

        [Fact]
        public void TheNewHireRegistrationLinkIsFollowed()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(NewHireFiling(ri), ri)))
            {
                w.Next();
                // The test checks only that the link was marked visited.
                w.ClickLink("llbInstructions");
                Assert.True(w.Find<LinkLabel>("llbInstructions").Links[0].Visited);
            }
        }

        [Fact]
        public void AdjacentAndRepeatedLinksAreEachShownInTheirInstruction()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            EFileOption manual = BuiltFilings.Option("W2", "US", 2, "Website Upload");
            // Two links with nothing between them, then the same link twice in one instruction.
            manual.Instructions1 = "{display=\"BSO\" url=\"https://www.ssa.gov/bso/\"}{display=\"Help\" url=\"https://www.ssa.gov/help/\"}";
            manual.Instructions2 = "Open {display=\"BSO\" url=\"https://www.ssa.gov/bso/\"} or {display=\"BSO\" url=\"https://www.ssa.gov/bso/\"} again.";
            FilingInfo fi = BuiltFilings.Make(ri, "internet", "Return.txt", "W2", "US", manual);
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                w.Next();
                Assert.Equal("Instructions", w.Page.Name);
                string text = w.Find<RichTextBox>("rtbInstruction").Text;
                // Adjacent links are shown with a space between their display texts, as "BSO
                // Help".
                Assert.Contains("1) BSO Help", text);
                Assert.Contains("2) Open BSO or BSO again.", text);
            }
        }

        [Fact]
        public void AnExtractWithoutACompanyNameStopsTheNewHireLoginPage()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi = NewHireFiling(ri);
            // Removing the CompanyName element leaves the extract without a company name.
            File.WriteAllText(fi.InputXML, File.ReadAllText(fi.InputXML).Replace("<CompanyName Value=\"Example Widgets Inc\" />", ""));
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                w.Next();
                Assert.Equal("LoginInformation", w.Page.Name);
                Assert.True(w.Find<RichTextBox>("rtbError").Visible);
                Assert.Contains("No Company Name", w.Find<RichTextBox>("rtbError").Text);
                // Find searches child controls too; the wizard's Next button is disabled, so the
                // user cannot go past the error.
                Assert.False(w.Control.Controls.Find("bNext", true)[0].Enabled);
            }
        }

        [Fact]
        public void AnOptionWithoutATaxTypeIsUploadedToo()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            // An option whose tax type is null still goes through the whole automatic upload.
            FilingInfo fi = BuiltFilings.Make(ri, "internet", "Return.txt", "W2", "CA", BuiltFilings.Option(null, "CA", 2, Automatic));
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                FileAutomatically(w);
                Assert.Equal(fi.EFileID, w.Find<Label>("lbEFileID").Text);
            }
        }
    }
}
