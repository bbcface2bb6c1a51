/*
 * Tests 94x filings in two halves: the build, which stores the input XML as a snapshot under the
 * filing service's Snapshots folder, and the wizard that submits that snapshot. Filing builds a
 * FilingInfo by hand for FileBuilder, while Built941 goes through Program.BuildFiling on the
 * sample's filing.xml and takes the FilingInfo back out of the wizard state. Snapshots lists the
 * stored snapshot folders, so tests can count what a build uploaded. GoToSubmit drives the common
 * path to the Submit page for the tests on failure and declined submissions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using GSC.Messaging.Objects.Nine4x;
using Syvetix.Registration;
using Syvetix.StandAloneFiler;
using Syvetix.StandAloneFiler.HistoryClasses;
using Syvetix.StandAloneFiler.ICreators.EFP94xSnapshotCreators;
using Syvetix.Submitter.S94x;
using Xunit;

namespace StandAloneFiler.Tests
{
    /// <summary>
    /// 94x filings (samples/form-941): built as Main's --build does, new FileBuilder(fi).Build,
    /// which uploads the input as the employer's filing snapshot, then submitted through
    /// new SubmitterWizard(fi, ri): ViewFilingInfo, NCC, VerifyContactInfo, Submit.
    /// </summary>
    public class Form94xTests
    {
        /// <summary>
        /// A 94x filing set up to be built from the sample's input XML.
        /// </summary>
        private static FilingInfo Filing(RegistrationInfo ri, string subType, DateTime repDate)
        {
            // Checked first, so on other platforms without MONO_IOMAP=all the test stops with this
            // message before any file work.
            Assert.True(Path.DirectorySeparatorChar == '\\' || Environment.GetEnvironmentVariable("MONO_IOMAP") == "all", "Run the tests with MONO_IOMAP=all, as .ci/run does.");
            // Each call makes its own copy of the sample, so InputXML points at a file the test
            // can change freely.
            string sample = TestFolders.CopySample("form-941");
            EFileOption option = new EFileOption();
            option.JurisdictionAbbr = "US";
            option.TaxType = "94x";
            option.SubType = subType;
            option.Format = "IRS E-File";
            option.Description = "Electronic filing of the " + subType + " with the IRS.";
            option.AgencyInfo = new AgencyInfo();
            // The filing has exactly one option, so it is offered as both the internet option and
            // the selected option.
            EFileOption[] options = { option };
            FilingInfo fi = new FilingInfo();
            fi.RegistrationInfo = ri;
            fi.ActualCompanyName = ri.TheirCompanyName;
            fi.SpecGroup = new SpecGroup("94x", subType, "US");
            fi.SpecGroup.JurisdictionName = "Internal Revenue Service";
            fi.SpecGroup.InternetOptions = options;
            fi.EFileOptions = options;
            fi.SelectedEFileOption = option;
            fi.RepDate = repDate;
            fi.InputXML = sample + "input.xml";
            // An empty list rather than null.
            fi.TransmittalFormInfos = new ArrayList();
            return fi;
        }

        /// <summary>
        /// The wizard of samples/form-941 as the --build start gives it, with the filing it built.
        /// </summary>
        private static WizardDriver Built941(RegistrationInfo ri, out FilingInfo fi)
        {
            WizardDriver w = new WizardDriver(Program.BuildFiling(TestFolders.CopySample("form-941") + "filing.xml", ri));
            // BuildFiling returns only the wizard; the FilingInfo it built is reached through the
            // wizard factory's state.
            fi = ((SubmitterWizardState)w.Control.WizardFactory.GetState()).FilingInfo;
            return w;
        }

        private static string[] Snapshots()
        {
            string dir = Path.Combine(StandIn.StandInFolder.Root, "FilingService", "Snapshots");
            // Returns an empty array before the first build creates the folder, so Assert.Empty
            // and Assert.Single work without a special case.
            return Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0];
        }

        [Fact]
        public void Built941IsSubmittedFromItsSnapshotAfterTheNameControlAndContact()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi;
            using (WizardDriver w = Built941(ri, out fi))
            {
                // The build made exactly one snapshot, named by its folder, before the wizard was
                // shown.
                string snapshot = Assert.Single(Snapshots());
                XElement stored = XElement.Load(Path.Combine(snapshot, "record.xml"));
                Assert.Equal("1001", (string)stored.Element("CompanyID"));
                Assert.Equal("123456789", (string)stored.Element("Ein"));
                Assert.Equal(new DateTime(2026, 12, 31), (DateTime)stored.Element("ReportingDate"));
                // The snapshot is the input XML byte for byte.
                Assert.Equal(File.ReadAllBytes(fi.InputXML), File.ReadAllBytes(Path.Combine(snapshot, "snapshot.xml")));
                // A snapshot build writes no output file; only the older 940 path does, as the
                // 2011 test shows.
                Assert.False(File.Exists(fi.OutputFile));
                Assert.Equal(0, fi.ErrorCount);

                Assert.Equal("ViewFilingInfo", w.Page.Name);
                w.Next();
                Assert.Equal("NCC", w.Page.Name);
                // Next with an empty name control is refused and the NCC page stays.
                w.Next();
                Assert.Equal("NCC", w.Page.Name);
                Assert.Equal("Please enter your Name Control Code before continuing.", w.Find<Label>("lbError").Text);
                w.Find<TextBox>("tbNCC").Text = "EX M";
                w.Next();
                // A space anywhere in the code is refused; "EX M" has the right length but still
                // fails.
                Assert.Equal("Your Name Control Code must not contain any spaces.", w.Find<Label>("lbError").Text);
                w.Find<TextBox>("tbNCC").Text = "EXAM";
                w.Next();
                // The accepted code is held in the wizard state as BNC, which is read here through
                // the page that follows NCC.
                Assert.Equal("EXAM", ((Submitter94xWizardState)w.Page.State).BNC);

                Assert.Equal("VerifyContactInfo", w.Page.Name);
                Assert.Equal("pat@example.com", w.Find<TextBox>("tbEmail").Text);
                w.Next();
                Assert.Equal("Submit", w.Page.Name);
                Assert.True(w.Find<Panel>("panCompleted").Visible);
                Assert.Equal("File Transmitted", w.Find<Label>("labTrans").Text);

                // 94x submission IDs start with "FGS", unlike the "EFP" IDs of FIRE filings.
                Assert.StartsWith("FGS", fi.EFileID);
                XElement record = XElement.Load(Path.Combine(BuiltFilings.SubmissionFolder(fi.EFileID), "record.xml"));
                // The submission points back to its snapshot through the snapshot folder's name.
                Assert.Equal(Path.GetFileName(snapshot), (string)record.Element("SnapshotID"));
                Assert.Equal("941", (string)record.Element("SubType"));
                Assert.Equal(File.ReadAllBytes(fi.InputXML), File.ReadAllBytes(Path.Combine(BuiltFilings.SubmissionFolder(fi.EFileID), (string)record.Element("FileName"))));
                // The history file lands in the filing's output directory, and its last entry
                // holds the new ID.
                Assert.Equal(fi.EFileID, EFPSubmissionCollection.DeserializeEFPSubmissionCollection(fi.OutputDirectory).LastSubmission.SubmissionID);
            }
        }

        [Fact]
        public void ContactEmailOfARefusedDomainStopsTheSubmissionWithTheServicesMessage()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi;
            using (WizardDriver w = Built941(ri, out fi))
            {
                w.Next();
                w.Find<TextBox>("tbNCC").Text = "EXAM";
                w.Next();
                Assert.Equal("VerifyContactInfo", w.Page.Name);
                w.Find<TextBox>("tbEmail").Text = "pat@example.invalid";
                w.Next();

                // The service refusal still ends on the Submit page, but with the failure label
                // and without the completed panel.
                Assert.Equal("Submit", w.Page.Name);
                Assert.Equal("Submission failed", w.Find<Label>("labTrans").Text);
                Assert.False(w.Find<Panel>("panCompleted").Visible);
                Assert.Contains(w.Messages, m => m.StartsWith("The email used in the wizard does not match any email on record."));
                Assert.Null(fi.EFileID);
                // Passes both when the Submissions folder was never made and when it exists but is
                // empty.
                Assert.False(Directory.Exists(Path.Combine(StandIn.StandInFolder.Root, "FilingService", "Submissions")) && Directory.GetDirectories(Path.Combine(StandIn.StandInFolder.Root, "FilingService", "Submissions")).Any());
            }
        }

        [Fact]
        public void Only940sBefore2011AreLeftToThe94xBuilderAndTheRestBecomeSnapshots()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo old940 = Filing(ri, "940", new DateTime(2010, 12, 31));
            // Build takes null here; the earlier 940 goes to the 94x builder, which writes
            // OutputFile and uploads no snapshot.
            new FileBuilder(old940).Build(null);
            Assert.Empty(Snapshots());
            Assert.True(File.Exists(old940.OutputFile));

            FilingInfo new940 = Filing(ri, "940", new DateTime(2011, 12, 31));
            // The same 940 at the later reporting date is uploaded as a snapshot instead, and no
            // output file is written.
            new FileBuilder(new940).Build(null);
            Assert.Single(Snapshots());
            Assert.False(File.Exists(new940.OutputFile));
        }

        [Fact]
        public void AdvancedModeOpensTheWebEditorOnTheSnapshotAndAsksBeforeClosingIt()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi = Filing(ri, "941", new DateTime(2026, 12, 31));
            // Advanced mode makes Build open the web editor on the snapshot and block until the
            // editor closes.
            fi.AdvancedMode = true;
            List<string> seen = new List<string>();
            // The editor's page never comes back to the return page here: the user closes the
            // editor (one timer) and answers the question its closing asks (another timer, as the
            // first one waits inside that question).
            using (Timer user = new Timer { Interval = 50 })
            using (Timer answer = new Timer { Interval = 50 })
            {
                // Polls every 50 ms until the editor appears, then stops itself so the editor is
                // closed only once.
                user.Tick += (s, e) =>
                {
                    EFPWebEditor94x editor = Application.OpenForms.OfType<EFPWebEditor94x>().FirstOrDefault();
                    if (editor == null)
                        return;
                    user.Stop();
                    seen.Add(editor.Text);
                    // Closing the editor asks for confirmation, and this handler does not return
                    // until that question is answered.
                    editor.Close();
                };
                answer.Tick += (s, e) =>
                {
                    // Any open form that is not the editor is taken as the question; ToList copies
                    // the list first, because closing a form changes Application.OpenForms during
                    // the loop.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => !(f is EFPWebEditor94x)).ToList())
                    {
                        // The dialog's text is read through its non-public msgbox_text field, as
                        // the form has no public property for it.
                        seen.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                        // Yes confirms the exit, so the editor closes and Build can return.
                        box.DialogResult = DialogResult.Yes;
                        box.Close();
                    }
                };
                user.Start();
                answer.Start();
                new FileBuilder(fi).Build(null);
            }
            // Checks the order as well as the text: the editor's title first, then the exit
            // question.
            Assert.Equal(new[] { "Advanced Editor", "Any unsaved edits will be lost. Are you sure you wish to exit?" }, seen);
            // Leaving the editor does not undo the snapshot upload.
            Assert.Single(Snapshots());
        }

        [Fact]
        public void EachCompanysSnapshotHoldsOnlyItsOwnScheduleRClients()
        {
            TestFolders.NewDataDirectory();
            MagDataSet mds = new MagDataSet();
            foreach (string company in new[] { "C1", "C2" })
            {
                mds.CompanyInfoTable.Rows.Add(company);
                mds.Company941.Rows.Add(company);
                // Each company gets one Schedule R row, naming "Client of C1" or "Client of C2".
                mds.Company941ScheduleR.Rows.Add(company, "Client of " + company);
            }

            // The returned ID is also the name of the snapshot folder read below.
            int id = new Form94xAPISnapshotCreator(mds).CreateSnapshot(1, "");

            XDocument posted = XDocument.Load(Path.Combine(StandIn.StandInFolder.Root, "FilingService", "Snapshots", id.ToString(), "snapshot.xml"));
            // Each company element maps to its own client list joined by commas; for C1 this gives
            // "C1=Client of C1", and a leaked row would show up as a second name.
            Assert.Equal(new[] { "C1=Client of C1", "C2=Client of C2" }, posted.Root.Elements().Select(c => c.Element("CompanyInfo").Element("CompanyID").Value
                + "=" + string.Join(",", c.Element("DataScheduleR").Elements().Select(r => r.Element("ClientCompanyID").Value))));
        }

        /// <summary>
        /// ViewFilingInfo, NCC and VerifyContactInfo, then Next to the Submit page.
        /// </summary>
        private static void GoToSubmit(WizardDriver w)
        {
            // Expects the wizard on ViewFilingInfo; the NCC is filled in after this Next, because
            // the NCC page only exists from here on.
            w.Next();
            w.Find<TextBox>("tbNCC").Text = "EXAM";
            w.Next();
            Assert.Equal("VerifyContactInfo", w.Page.Name);
            // Leaves the contact page as filled in from the registration.
            w.Next();
            Assert.Equal("Submit", w.Page.Name);
        }

        [Fact]
        public void AFailedSubmissionLetsTheUserGoBackAndTryAgain()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi;
            using (WizardDriver w = Built941(ri, out fi))
            {
                // The service has no snapshot of the filing (any service error does the same).
                Directory.Delete(Assert.Single(Snapshots()), true);
                GoToSubmit(w);
                Assert.Equal("Submission failed", w.Find<Label>("labTrans").Text);
                Assert.Contains(w.Messages, m => m.StartsWith("An unexpected error occurred while submitting your file."));
                // Back stays enabled after a failure, so the user can return to earlier pages and
                // submit again.
                Assert.True(w.BackEnabled);
            }
        }

        [Fact]
        public void ALateFilingTheUserDeclinesLetsTheUserGoBack()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            string sample = TestFolders.CopySample("form-941");
            // Moves the reporting date in filing.xml back a year, so the wizard treats the return
            // as late.
            File.WriteAllText(sample + "filing.xml", File.ReadAllText(sample + "filing.xml").Replace("2026-12-31", "2025-12-31"));
            using (WizardDriver w = new WizardDriver(Program.BuildFiling(sample + "filing.xml", ri)))
            {
                // Answers No to the late-filing question the Submit page asks.
                w.Answer = DialogResult.No;
                GoToSubmit(w);
                Assert.Contains(w.Messages, m => m.StartsWith("You are attempting to file your"));
                Assert.Equal("Submission cancelled.", w.Find<Label>("labTrans").Text);
                // A declined submission is reported as cancelled, not failed, and Back stays
                // enabled.
                Assert.True(w.BackEnabled);
            }
        }
    }
}
