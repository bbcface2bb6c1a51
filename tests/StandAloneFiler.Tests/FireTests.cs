/*
 * Runs IRS FIRE 1099 and 1042 filings through SubmitterWizard with a WizardDriver, and checks what
 * lands in the e-file, the saved copy, the submission history and the filing service's submission
 * folders. xUnit builds a new instance for each test, so the constructor gives every test its own
 * copy of the sample, a fresh data directory and a freshly written FireTCC.xml. Folder-based tests
 * go through Start, SaveAs and SubmitAutomatically. Built-filing tests use InternetFiling and
 * ToSubmitFile instead. The TCC is always checked with Substring(15, 5) on the e-file's first
 * line.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Syvetix.GSUtils;
using Syvetix.Registration;
using Syvetix.StandAloneFiler;
using Syvetix.StandAloneFiler.HistoryClasses;
using Xunit;

namespace StandAloneFiler.Tests
{
    /// <summary>
    /// IRS FIRE 1099 filings started as Main starts them, on a copy of samples/fire-1099.
    /// </summary>
    public class FireTests
    {
        /// <summary>
        /// The same value is written into FireTCC.xml for both tax types, and automatic uploads are
        /// expected to carry it in the return.
        /// </summary>
        internal const string ProviderTcc = "P7Q2Z";

        private readonly RegistrationInfo ri;
        /// <summary>
        /// Path of the copied sample; it is joined to file names by plain concatenation, so it must
        /// end in a directory separator.
        /// </summary>
        private readonly string folder;
        /// <summary>
        /// The e-file inside the sample folder; the wizard writes the chosen TCC into its first
        /// line.
        /// </summary>
        private readonly string eFile;
        /// <summary>
        /// Lives in its own temp folder so the saved copy never collides with the sample's files;
        /// SaveAs answers the save dialog with this path.
        /// </summary>
        private readonly string savedCopy;

        public FireTests()
        {
            // Called before ReadRegistration so the registration is read from the new data
            // directory, and each test starts without files left by earlier ones.
            TestFolders.NewDataDirectory();
            ri = Program.ReadRegistration();

            folder = TestFolders.CopySample("fire-1099");
            eFile = folder + "1099-MISC_US_2026.txt";
            savedCopy = Path.Combine(TestFolders.NewTemp(), "1099MISC 2026 EFile.dat");
            // The EFP builder names the input XML by its full path.
            string atlas = folder + "AtlasEFiling.xml";
            // The replace only matches the exact text ">Input.xml<" with no whitespace inside the
            // element; if the sample spells it differently, the input path stays relative.
            File.WriteAllText(atlas, File.ReadAllText(atlas).Replace(">Input.xml<", ">" + folder + "Input.xml<"));

            // Runs after the copy, so every test starts from the two-entry TCC file even if an
            // earlier test overwrote it.
            ServeProviderTcc();
        }

        /// <summary>
        /// Gives the filing service the provider's TCC that it hands out, ProviderTcc.
        /// </summary>
        internal static void ServeProviderTcc()
        {
            // Sub gives the FilingService folder; CreateDirectory is needed because
            // File.WriteAllText does not create missing folders.
            string serviceData = Path.Combine(StandIn.StandInFolder.Sub("FilingService"), "Data");
            Directory.CreateDirectory(serviceData);
            // Both entries use Location 16 and Length 5, which is 1-based; the tests read the same
            // five characters with the 0-based Substring(15, 5).
            File.WriteAllText(Path.Combine(serviceData, "FireTCC.xml"),
                "<FireTCCs><TCC TaxType=\"1099\" Location=\"16\" Length=\"5\" Value=\"" + ProviderTcc + "\" />" +
                "<TCC TaxType=\"1042\" Location=\"16\" Length=\"5\" Value=\"" + ProviderTcc + "\" /></FireTCCs>");
        }

        [Fact]
        public void AutomaticEFileUploadsTheReturnWithTheTccAndKeepsItsID()
        {
            string id = SubmitAutomatically();

            // Automatic FIRE submission IDs start with "EFP"; 94x submissions in Form94xTests
            // start with "FGS" instead.
            Assert.StartsWith("EFP", id);
            Assert.Equal(ProviderTcc, FirstLine(File.ReadAllBytes(eFile)).Substring(15, 5));
            // The saved copy matching the e-file byte for byte shows that the TCC was written
            // before the copy was saved.
            Assert.Equal(File.ReadAllBytes(eFile), File.ReadAllBytes(savedCopy));
            string stored = BuiltFilings.SubmissionFolder(id);
            int length;
            // The service keeps the return gzip-compressed; the length out value is not checked.
            Assert.Equal(File.ReadAllBytes(eFile), Crypto.DecompressToBytes(Path.Combine(stored, "return.gz"), out length));
            XElement record = XElement.Load(Path.Combine(stored, "record.xml"));
            Assert.Equal("MISC NEWAUTO", (string)record.Element("SubType"));
            // The stored contact phone gets an "x12" extension appended to the number shown on the
            // contact page.
            Assert.Equal("555-555-0100x12", (string)record.Element("ContactPhone"));
        }

        [Fact]
        public void ManualFilingWritesTheUsersOwnTccIntoTheTRecord()
        {
            using (var d = Start())
            {
                d.Next();
                d.Find<RadioButton>("rbManualSubmit").Checked = true;
                // Leading and trailing spaces and lower case are accepted: " 12abc " is trimmed
                // and upper-cased, which gives the "12ABC" checked below.
                d.Find<TextBox>("txtTCC").Text = " 12abc ";
                SaveAs(d);

                Assert.Equal("InstructionsWithSubmit", d.Page.Name);
                Assert.Equal("12ABC", FirstLine(File.ReadAllBytes(eFile)).Substring(15, 5));
                Assert.True(File.Exists(savedCopy));

                // Next on the instructions page finishes the wizard and closes it.
                d.Next();
                Assert.True(d.Closed);
            }
            // Read after the driver is disposed, from the history file the wizard wrote into the
            // sample folder.
            Assert.Equal(HistoryUtils.SubmissionMode.Manual, EFPSubmissionCollection.DeserializeEFPSubmissionCollection(folder).LastSubmission.SubmissionMode);
        }

        [Fact]
        public void AFourCharacterTccAndAnEmptyPhoneAreRefused()
        {
            using (var d = Start())
            {
                d.Next();
                d.Find<RadioButton>("rbManualSubmit").Checked = true;
                d.Find<TextBox>("txtTCC").Text = "12AB";
                // "12AB" is one character short of five, so Next is refused and the page stays on
                // the options step.
                d.Next();
                Assert.Equal("Ten99SubmissionOptions", d.Page.Name);
                Assert.True(d.Find<Label>("lblTCCError").Visible);
                // The e-file's TCC field still holds the sample's five spaces: a refused TCC is
                // never written.
                Assert.Equal("     ", FirstLine(File.ReadAllBytes(eFile)).Substring(15, 5));

                // Switching to automatic submission lets the wizard move on without a TCC, so the
                // contact page's own check can be tested.
                d.Find<RadioButton>("rbAutoSubmit").Checked = true;
                SaveAs(d);
                d.Find<TextBox>("tbPhone").Text = "";
                d.Next();
                Assert.Equal("VerifyContactInfo", d.Page.Name);
                Assert.Contains("phone number is a required field", d.Find<Label>("lbError").Text);
                // No Submissions folder at the service means the upload was never attempted.
                Assert.False(Directory.Exists(Path.Combine(StandIn.StandInFolder.Root, "FilingService", "Submissions")));
            }
        }

        [Fact]
        public void ASecondStartOnASubmittedFolderShowsItsStatus()
        {
            string id = SubmitAutomatically();

            using (var d = Start())
            {
                // When the folder already holds a submission, the first Next goes to the Status
                // page instead of the submission options.
                d.Next();
                Assert.Equal("Status", d.Page.Name);
                Assert.Equal(id, d.Find<Label>("labEFileID").Text);
                Assert.Equal("Pending", d.Find<Label>("labStatus").Text);
            }
        }

        [Fact]
        public void CancelTakesBackAnUploadWhoseHistoryCouldNotBeWritten()
        {
            // A folder in the history file's place makes the page fail after the upload.
            Directory.CreateDirectory(folder + "EFPSubmissionCollection.xml");
            using (var d = Start())
            {
                d.Next();
                SaveAs(d);
                d.Next();
                // The submission ID is already in AtlasEFiling.xml, so the upload itself succeeded
                // before the history write failed.
                string id = ReadSubmissionID();
                Assert.NotNull(id);

                Button cancel = d.Find<Button>("bCancel");
                Assert.True(cancel.Visible);
                cancel.PerformClick();
                // Pump handles the messages queued by the click, so the cancellation finishes
                // before the labels and record are read.
                d.Pump();

                Assert.Equal("Your transmission has been cancelled.", d.Find<Label>("labTrans").Text);
                XElement record = XElement.Load(Path.Combine(StandIn.StandInFolder.Root, "FilingService", "Submissions", id, "record.xml"));
                // The service stamps the cancel time on the stored submission record.
                Assert.NotEqual("", (string)record.Element("CancelledTime"));
            }
        }

        /// <summary>
        /// Goes through the automatic e-file and gives the submission ID kept in AtlasEFiling.xml.
        /// </summary>
        private string SubmitAutomatically()
        {
            using (var d = Start())
            {
                // Automatic submission is the option already selected, so this test selects
                // nothing before SaveAs.
                d.Next();
                Assert.Equal("Ten99SubmissionOptions", d.Page.Name);
                SaveAs(d);
                Assert.Equal("VerifyContactInfo", d.Page.Name);
                // The contact page is filled in from the registration.
                Assert.Equal("pat@example.com", d.Find<TextBox>("tbEmail").Text);
                d.Next();
                Assert.Equal("GenericSubmit", d.Page.Name);
                Assert.True(d.Find<Panel>("panCompleted").Visible);
                // An empty message list shows that no error or warning dialog appeared during the
                // upload.
                Assert.Empty(d.Messages);
            }
            // Read after the wizard is disposed; the ID comes from the copy of AtlasEFiling.xml in
            // the sample folder.
            return ReadSubmissionID();
        }

        private WizardDriver Start()
        {
            // The (registration, folder) constructor starts from a sample folder, while
            // ToSubmitFile uses the (FilingInfo, registration) one for built filings.
            return new WizardDriver(new SubmitterWizard(ri, folder));
        }

        private string ReadSubmissionID()
        {
            // The explicit string conversion yields null when SubmissionID is missing, which is
            // what the cancel test checks against.
            return (string)XElement.Load(folder + "AtlasEFiling.xml").Element("SubmissionID");
        }

        /// <summary>
        /// Next, with the save dialog it opens answered with savedCopy.
        /// </summary>
        private void SaveAs(WizardDriver d)
        {
            d.FileName = savedCopy;
            d.Next();
            // Cleared after the one Next, so the path applies only to the dialog opened by this
            // step.
            d.FileName = null;
        }

        private static string FirstLine(byte[] file)
        {
            // Only the first line of the return, the transmitter record, is read; ReadLine ends it
            // at CR, LF or CRLF.
            return new StringReader(System.Text.Encoding.ASCII.GetString(file)).ReadLine();
        }

        /// <summary>
        /// An automatic website upload of a built filing, which the internet submitter files
        /// through FIRE on its SubmitFile page, opened on that page.
        /// </summary>
        private WizardDriver ToSubmitFile(FilingInfo fi)
        {
            WizardDriver d = new WizardDriver(new SubmitterWizard(fi, ri));
            d.Next();
            // From ViewFilingInfo, two Nexts (through the contact page) reach SubmitFile; the
            // assert fails fast if a sample change adds or drops a page.
            d.Next();
            Assert.Equal("SubmitFile", d.Page.Name);
            return d;
        }

        private FilingInfo InternetFiling(string taxType, string jurisdiction)
        {
            // Builds from samples/internet with a single automatic website-upload option, so no
            // format-choice page appears.
            return BuiltFilings.Make(ri, "internet", "Return.txt", taxType, jurisdiction, BuiltFilings.Option(taxType, jurisdiction, 2, "Website Upload - Automatic"));
        }

        [Fact]
        public void AnAutomatic1099UploadSaysItIsNotFiledUnderTheUsersTcc()
        {
            using (var d = ToSubmitFile(InternetFiling("1099", "OH")))
            {
                Assert.True(d.Find<Label>("lbMessage").Visible);
                Assert.Contains("you will not be filing under your own TCC", d.Find<Label>("lbMessage").Text);
            }
        }

        [Fact]
        public void A1042SReturnIsUploadedWithTheProvidersTcc()
        {
            FilingInfo fi = InternetFiling("1042", "US");
            // Only the "S" subtype of 1042 is tested here.
            fi.SpecGroup.SubType = "S";
            using (var d = ToSubmitFile(fi))
            {
                d.Next();
                Assert.Equal("ConfirmationAutomatic", d.Page.Name);
            }
            string stored = BuiltFilings.SubmissionFolder(fi.EFileID);
            // The service stores this upload as Return.txt.GS, with the provider's TCC in the same
            // five characters as a FIRE 1099 return.
            Assert.Equal(ProviderTcc, FirstLine(File.ReadAllBytes(Path.Combine(stored, "Return.txt.GS"))).Substring(15, 5));

            // FromHistory reopens the same filing as a past submission, so the wizard goes to its
            // status check instead of a new upload.
            fi.FromHistory = true;
            using (var d = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                d.Next();
                d.Find<Button>("bGo").PerformClick();
                Assert.Equal("Pending", d.Find<Label>("lbStatus").Text);
            }
        }

        [Fact]
        public void AnUploadWithoutTheProvidersTccIsRefused()
        {
            // The 1099 entry has an empty Value and there is no 1042 entry, so the service has no
            // provider TCC to give.
            File.WriteAllText(Path.Combine(StandIn.StandInFolder.Sub("FilingService"), "Data", "FireTCC.xml"),
                "<FireTCCs><TCC TaxType=\"1099\" Location=\"16\" Length=\"5\" Value=\"\" /></FireTCCs>");
            FilingInfo fi = InternetFiling("1099", "OH");
            using (var d = ToSubmitFile(fi))
            {
                d.Next();
                Assert.Equal("SubmitFile", d.Page.Name);
                Assert.Contains(d.Messages, m => m.Contains("problem submitting your file"));
            }
            // A refused upload leaves no e-file ID on the filing.
            Assert.Null(fi.EFileID);
        }

        [Fact]
        public void BackToTheFilingOptionsShowsEachFormatOnce()
        {
            // Two options for the same tax type and jurisdiction, AUTO and MANUAL, produce the
            // FilingOption page.
            FilingInfo fi = BuiltFilings.Make(ri, "federal-canada", "W2.txt", "1098", "US", BuiltFilings.Option("1098", "US", 0, "AUTO"), BuiltFilings.Option("1098", "US", 0, "MANUAL"));
            using (var d = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                d.Next();
                Assert.Equal("FilingOption", d.Page.Name);
                // Next with the preselected option moves on to the contact page.
                d.Next();
                Assert.Equal("VerifyContactInfo", d.Page.Name);
                d.Back();
                Assert.Equal("FilingOption", d.Page.Name);
                // After Back the page is rebuilt, yet it holds exactly two radio buttons, not
                // four.
                Assert.Equal(new[] { "AUTO", "MANUAL" }, d.Page.Controls.OfType<RadioButton>().Select(r => r.Text));
                Assert.Equal(2, d.Page.Controls.OfType<Label>().Count());
            }
        }
    }
}
