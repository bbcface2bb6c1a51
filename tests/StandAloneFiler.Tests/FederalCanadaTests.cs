/*
 * Runs the submitter wizards without a user through WizardDriver, on filings built from the
 * federal-canada samples. Each test steps pages with Next and pumps the message loop while a
 * Submit page's timer polls. It then checks the page controls, the records written under
 * StandIn.StandInFolder, the saved history and the reopened filing. BuiltFiling gives each filing
 * both an automatic and a manual option, so ManOrAuto has a choice to offer or withhold. Tests
 * that set EFPWebService.CanadaAutoSubmitter put it back to null in finally. Submitters that claim
 * no built filing are run through RunSubmitter, which hands the submitter's own pages to a bare
 * WizardControl by way of SubmitterPages.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using Syvetix.EFP;
using Syvetix.EFP.EFPCommon;
using Syvetix.GSUtils;
using Syvetix.Registration;
using Syvetix.StandAloneFiler;
using Syvetix.StandAloneFiler.HistoryClasses;
using Syvetix.WizardControl;
using Syvetix.WizardControl.WizardFactories;
using Xunit;

namespace StandAloneFiler.Tests
{
    /// <summary>
    /// The federal W-2, T4 and RL-1 submitters on built filings (samples/federal-canada), started
    /// as Main starts a filing it has built: new SubmitterWizard(fi, ri).
    /// </summary>
    public class FederalCanadaTests
    {
        /// <summary>
        /// The automatic Submit pages poll every 10 s; the stand-ins answer the second poll with
        /// the final status, so a page completes in about 20 s.
        /// </summary>
        private static readonly TimeSpan PollWait = TimeSpan.FromSeconds(45);

        /// <summary>
        /// A filing as the build leaves it, with an automatic and a manual option.
        /// </summary>
        private static FilingInfo BuiltFiling(RegistrationInfo ri, string taxType, string jurisdiction, int specID, string efile)
        {
            // Only the manual option gets instruction text, which the T4 and RL-1 tests later find
            // as a link label on the Instructions page.
            EFileOption manual = BuiltFilings.Option(taxType, jurisdiction, specID, "Manual");
            manual.Instructions1 = "Sign in to the agency's site and upload the saved file.";
            return BuiltFilings.Make(ri, "federal-canada", efile, taxType, jurisdiction, BuiltFilings.Option(taxType, jurisdiction, specID, "Automatic"), manual);
        }

        /// <summary>
        /// Lets the Submit page's status timer run until the page shows its completed panel, or
        /// until the wait is over.
        /// </summary>
        private static bool PumpUntilCompleted(WizardDriver w)
        {
            // The panel is looked up once and its Visible flag is read on each pass. Each Pump(10)
            // lets queued messages run, and the page's status timer only fires while they do.
            Panel completed = w.Find<Panel>("panCompleted");
            DateTime end = DateTime.Now + PollWait;
            while (!completed.Visible && DateTime.Now < end)
                w.Pump(10);
            // Returns the state rather than throwing, so the caller's assert message names the
            // submission that did not finish.
            return completed.Visible;
        }

        /// <summary>
        /// ViewFilingInfo, ManOrAuto (automatic), VerifyContactInfo, Submit.
        /// </summary>
        private static void GoToSubmit(WizardDriver w)
        {
            // Each Next is checked against the expected page, so a test fails at the first wrong
            // turn instead of later at Submit.
            Assert.Equal("ViewFilingInfo", w.Page.Name);
            w.Next();
            Assert.Equal("ManOrAuto", w.Page.Name);
            w.Next();
            Assert.Equal("VerifyContactInfo", w.Page.Name);
            w.Next();
            Assert.Equal("Submit", w.Page.Name);
        }

        [Fact]
        public void W2FilingIsUploadedAutomaticallyPolledUntilSubmittedAndReopensOnItsStatus()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi = BuiltFiling(ri, "W2", "US", 1, "W2.txt");
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                Assert.Equal("ViewFilingInfo", w.Page.Name);
                w.Next();
                Assert.Equal("ManOrAuto", w.Page.Name);
                // With an automatic option available and nothing blocking it, the automatic choice
                // is the one already checked.
                Assert.True(w.Find<RadioButton>("radAuto").Checked);
                w.Next();
                Assert.Equal("VerifyContactInfo", w.Page.Name);
                // The contact page is filled from the registration before anything is typed.
                Assert.Equal("Sam Example", w.Find<TextBox>("tbName").Text);
                w.Next();
                Assert.Equal("Submit", w.Page.Name);
                // Reaching Submit has already uploaded the file: the filing has an EFileID before
                // any poll.
                Assert.NotNull(fi.EFileID);
                // Cancel stays visible until the status reaches Submitted and is hidden once the
                // completed panel shows.
                Assert.True(w.Find<Button>("bCancel").Visible);

                Assert.True(PumpUntilCompleted(w), "The W-2 submission did not reach Submitted.");
                Assert.Equal("W2 Transmitted", w.Find<Label>("labTrans").Text);
                Assert.False(w.Find<Button>("bCancel").Visible);

                // The service's record of the upload: tax type, sub type, company, contact, and
                // the number of status queries answered; 2 matches the second poll that finished
                // it.
                XElement record = XElement.Load(Path.Combine(BuiltFilings.SubmissionFolder(fi.EFileID), "record.xml"));
                Assert.Equal("W2", (string)record.Element("TaxType"));
                Assert.Equal("NEWAUTO", (string)record.Element("SubType"));
                Assert.Equal("1001", (string)record.Element("CompanyID"));
                Assert.Equal("sam@example.com", (string)record.Element("ContactEmail"));
                Assert.Equal(2, (int)record.Element("StatusQueries"));
                int trailing;
                // The upload is stored compressed; decompressing it must give back the exact bytes
                // of the built e-file.
                Assert.Equal(File.ReadAllBytes(fi.OutputFileName), Crypto.DecompressToBytes(Path.Combine(BuiltFilings.SubmissionFolder(fi.EFileID), (string)record.Element("FileName")), out trailing));

                // The submission history in the output folder names this submission as the last
                // one, sent in Auto mode.
                SubmissionInfo history = EFPSubmissionCollection.DeserializeEFPSubmissionCollection(fi.OutputDirectory).LastSubmission;
                Assert.Equal(fi.EFileID, history.SubmissionID);
                Assert.Equal(HistoryUtils.SubmissionMode.Auto, history.SubmissionMode);
                string keys = File.ReadAllText(Path.Combine(StandIn.StandInFolder.Sub("KeyStore"), "TFCDataPasswordSecretKeyStore.xml"));
                // The key store names the submission by its ID with the "EFP" prefix removed, as
                // the Replace here does.
                Assert.Contains("<SubmissionID>" + fi.EFileID.Replace("EFP", "") + "</SubmissionID>", keys);

                Assert.Empty(w.Messages);
                // Next on the completed page closes the wizard; the saved filing in fi.dat is read
                // only after this.
                w.Next();
                Assert.True(w.Closed);
            }

            FilingInfo saved;
            using (FileStream fs = File.OpenRead(fi.OutputDirectory + "fi.dat"))
            {
                // fi.dat holds the filing serialized with BinaryFormatter and is read back the
                // same way.
                saved = (FilingInfo)new BinaryFormatter().Deserialize(fs);
            }
            // With FromHistory set, the wizard opens on the filing's status instead of repeating
            // the submission: one Next reaches Status and the next closes it.
            saved.FromHistory = true;
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(saved, ri)))
            {
                w.Next();
                Assert.Equal("Status", w.Page.Name);
                w.Next();
                Assert.True(w.Closed);
            }
        }

        [Fact]
        public void CancellingAW2BeforeItIsSubmittedAbortsItAndStopsThePolling()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi = BuiltFiling(ri, "W2", "US", 356, "W2.txt");
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                GoToSubmit(w);
                // The cancel is sent before any poll, so the service records a cancelled time on
                // the submission.
                w.Find<Button>("bCancel").PerformClick();
                Assert.Equal("Your transmission has been cancelled.", w.Find<Label>("labTrans").Text);
                XElement record = XElement.Load(Path.Combine(BuiltFilings.SubmissionFolder(fi.EFileID), "record.xml"));
                Assert.NotEqual("", (string)record.Element("CancelledTime"));

                // One status period later the page has asked nothing more and shows no error.
                DateTime end = DateTime.Now.AddSeconds(12);
                // Twelve seconds covers one 10 s status period; StatusQueries staying at 0 shows
                // that no query was made after the cancel.
                while (DateTime.Now < end)
                    w.Pump(10);
                record = XElement.Load(Path.Combine(BuiltFilings.SubmissionFolder(fi.EFileID), "record.xml"));
                Assert.Equal(0, (int)record.Element("StatusQueries"));
                Assert.False(w.Find<Panel>("panCompleted").Visible);
                Assert.Empty(w.Messages);
                // Control is back with the user: Back is enabled and the page cursor is the
                // default one again.
                Assert.True(w.BackEnabled);
                Assert.Equal(Cursors.Default, w.Page.Cursor);

                // Answer is the reply given to the confirmation box that this Next raises, which
                // warns that the filing was not yet transmitted; Yes lets the wizard close.
                w.Answer = DialogResult.Yes;
                w.Next();
                Assert.Contains(w.Messages, m => m.Contains("not yet transmitted"));
                Assert.True(w.Closed);
            }
        }

        [Fact]
        public void T4FilingGoesToTheManualInstructionsWhileTheAutomaticSubmitterIsOff()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi = BuiltFiling(ri, "T4", "CAN", 836, "T4.xml");
            // With CanadaAutoSubmitter off, ManOrAuto disables the automatic choice and checks
            // manual; finally resets it so the value does not carry into other tests.
            EFPWebService.CanadaAutoSubmitter = false;
            try
            {
                using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
                {
                    w.Next();
                    Assert.Equal("ManOrAuto", w.Page.Name);
                    Assert.False(w.Find<RadioButton>("radAuto").Enabled);
                    Assert.True(w.Find<RadioButton>("radManual").Checked);
                    Assert.Contains("not yet been activated", w.Find<Label>("labAuto").Text);
                    w.Next();
                    Assert.Equal("Instructions", w.Page.Name);
                    Assert.Contains(w.Page.Controls.OfType<LinkLabel>(), k => k.Text == "Sign in to the agency's site and upload the saved file.");
                    w.Next();
                    Assert.True(w.Closed);
                }
            }
            finally
            {
                EFPWebService.CanadaAutoSubmitter = null;
            }
            // Nothing was uploaded, so no Submissions folder was made.
            Assert.False(Directory.Exists(Path.Combine(StandIn.StandInFolder.Root, "EFP", "Submissions")));
        }

        [Fact]
        public void T4FilingIsBuiltAndSubmittedThroughTheEngineWhenTheServiceAllowsIt()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi = BuiltFiling(ri, "T4", "CAN", 837, "T4.xml");
            EFPWebService.CanadaAutoSubmitter = true;
            try
            {
                using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
                {
                    w.Next();
                    Assert.Equal("ManOrAuto", w.Page.Name);
                    Assert.True(w.Find<RadioButton>("radAuto").Enabled);
                    w.Find<RadioButton>("radAuto").Checked = true;
                    // Choosing automatic for a T4 shows the web access fields, whose values travel
                    // on as submission parameters.
                    Assert.True(w.Find<TextBox>("tbxWebAccessCode").Visible);
                    w.Find<TextBox>("tbxWebAccessAccountNumber").Text = "123456789RP0001";
                    w.Find<TextBox>("tbxWebAccessCode").Text = "AB12CD";
                    w.Next();
                    Assert.Equal("VerifyContactInfo", w.Page.Name);
                    w.Next();
                    Assert.Equal("Submit", w.Page.Name);
                    Assert.True(PumpUntilCompleted(w), "The T4 submission did not reach Done.");
                    Assert.Equal("T4 Transmitted", w.Find<Label>("labTrans").Text);
                    Assert.Empty(w.Messages);

                    // The submission ID is taken from the Submit page's T4 state to find the
                    // folder the engine wrote.
                    string id = ((Syvetix.Submitter.T4Auto.T4AutoState)w.Page.State).submissionID;
                    string folder = Path.Combine(StandIn.StandInFolder.Root, "EFP", "Submissions", id);
                    XElement submission = XElement.Load(Path.Combine(folder, "Submission.xml"));
                    Assert.Equal("3001", (string)submission.Attribute("AtlasID"));
                    Assert.Equal("ProductionSubmission", (string)submission.Attribute("SubmissionType"));
                    Assert.Equal("false", (string)submission.Attribute("Flag"));
                    // TheirCompanyID is the account number typed above cut to its first nine
                    // characters: "123456789RP0001" gives "123456789".
                    Assert.Equal("123456789", (string)submission.Attribute("TheirCompanyID"));
                    EFPCore.BuildResult build;
                    using (FileStream fs = File.OpenRead(Path.Combine(folder, "BuildResult.xml")))
                    {
                        // BuildResult.xml is deserialized with XmlSerializer so its
                        // SubmissionParameters can be looked up by name.
                        build = (EFPCore.BuildResult)new XmlSerializer(typeof(EFPCore.BuildResult)).Deserialize(fs);
                    }
                    // Single throws if a parameter is missing or appears twice.
                    Func<string, object> parameter = name => build.SubmissionParameters.Single(p => p.Name == name).Value;
                    Assert.Equal("2", parameter("RecordCount"));
                    Assert.Equal("123456789RP0001", parameter("WebAccessAccountNumber"));
                    Assert.Equal("AB12CD", parameter("WebAccessCode"));
                    w.Next();
                    Assert.True(w.Closed);
                }
            }
            finally
            {
                EFPWebService.CanadaAutoSubmitter = null;
            }
        }

        [Fact]
        public void RL1FilingCanOnlyGoManualEvenWhenTheServiceAllowsAutomatic()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi = BuiltFiling(ri, "RL1", "QC", 58, "RL1.xml");
            EFPWebService.CanadaAutoSubmitter = true;
            try
            {
                using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
                {
                    w.Next();
                    Assert.Equal("ManOrAuto", w.Page.Name);
                    // Even with the service allowing automatic submission, the RL-1's ManOrAuto
                    // keeps the automatic choice disabled and manual checked.
                    Assert.False(w.Find<RadioButton>("radAuto").Enabled);
                    Assert.True(w.Find<RadioButton>("radManual").Checked);
                    w.Next();
                    Assert.Equal("Instructions", w.Page.Name);
                    Assert.Contains(w.Page.Controls.OfType<LinkLabel>(), k => k.Text == "Sign in to the agency's site and upload the saved file.");
                }
            }
            finally
            {
                EFPWebService.CanadaAutoSubmitter = null;
            }
        }

        /// <summary>
        /// A submitter's own pages from the one after the page named from, as SubmitterWizardFactory
        /// runs the submitter that claims a filing: for the CA SUTA and new hire submitters, which
        /// claim none, and the RL-1's automatic path, which its ManOrAuto keeps off.
        /// </summary>
        private class SubmitterPages : DefaultWizardFactory
        {
            /// <summary>
            /// The submitter whose GetNext supplies every page; the factory adds no pages of its
            /// own.
            /// </summary>
            private readonly ISubmitter submitter;
            /// <summary>
            /// The page name whose successor is the first page shown.
            /// </summary>
            private readonly string from;

            public SubmitterPages(ISubmitter submitter, string from) : base(submitter.GetState())
            {
                this.submitter = submitter;
                this.from = from;
            }

            public override WizardPage GetFirst()
            {
                // Starting at the successor of from skips the pages before it; for example, from
                // "ManOrAuto" the RL-1 opens on VerifyContactInfo.
                return submitter.GetNext(from);
            }

            public override WizardPage GetNext(string id)
            {
                return submitter.GetNext(id);
            }
        }

        private static (ISubmitter Submitter, string TaxType)[] CaliforniaSubmitters()
        {
            // SUTA and NEWHIRE are the tax types that each California filing is built with.
            return new (ISubmitter, string)[] { (new Syvetix.Submitter.CaSutaAuto.CASUTAAutoSubmitter(), "SUTA"), (new Syvetix.Submitter.CaNewhireAuto.CANewHireAutoSubmitter(), "NEWHIRE") };
        }

        private static WizardDriver RunSubmitter(ISubmitter submitter, FilingInfo fi, RegistrationInfo ri, string from)
        {
            SubmitterWizardState state = (SubmitterWizardState)submitter.GetState();
            // The filing and registration are set on the submitter's state before Init asks the
            // factory for its first page.
            state.FilingInfo = fi;
            state.RegistrationInfo = ri;
            // A plain form with a docked WizardControl takes the place of SubmitterWizard's form,
            // so the driver finds pages and controls the same way.
            Form form = new Form();
            WizardControl wizard = new WizardControl();
            wizard.Dock = DockStyle.Fill;
            form.Controls.Add(wizard);
            wizard.Init(new SubmitterPages(submitter, from));
            return new WizardDriver(form);
        }

        [Fact]
        public void InstructionLinksOfTheSameOrAnInnerDisplayTextAreEachLinkedWhereTheirTokenStood()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            EFileOption manual = BuiltFilings.Option("RL1", "QC", 58, "Manual");
            // The display text "the agency's site" appears three times with two URLs, and
            // Instructions2 has one display text that contains the other, so a link can only be
            // placed by its token's own position.
            manual.Instructions1 = "Get the form on {display=\"the agency's site\" url=\"https://agency.example/forms\"} with {display=\"its help\" url=\"https://agency.example/help\"}, send it on {display=\"the agency's site\" url=\"https://agency.example/upload\"} and keep {display=\"the agency's site\" url=\"https://agency.example/forms\"}.";
            manual.Instructions2 = "Sign in to {display=\"My Account\" url=\"https://agency.example/account\"} or {display=\"My Account for businesses\" url=\"https://agency.example/business\"}.";
            FilingInfo fi = BuiltFilings.Make(ri, "federal-canada", "RL1.xml", "RL1", "QC", manual);
            using (WizardDriver w = new WizardDriver(new SubmitterWizard(fi, ri)))
            {
                w.Next();
                w.Next();
                Assert.Equal("Instructions", w.Page.Name);
                // lkDesc is excluded, which leaves the two instruction labels in the order of
                // Instructions1 and Instructions2.
                LinkLabel[] items = w.Page.Controls.OfType<LinkLabel>().Where(k => k.Name != "lkDesc").ToArray();
                Assert.Equal("Get the form on the agency's site with its help, send it on the agency's site and keep the agency's site.", items[0].Text);
                // Each start is where its token stood in the rendered text: "Get the form on " is
                // 16 characters, and 16 + 17 for the display text + 6 for " with " gives 39. A
                // repeated display text keeps its own token's URL.
                Assert.Equal(new[] { "16 https://agency.example/forms", "39 https://agency.example/help", "60 https://agency.example/upload", "87 https://agency.example/forms" }, items[0].Links.Cast<LinkLabel.Link>().Select(l => l.Start + " " + l.LinkData));
                Assert.Equal("Sign in to My Account or My Account for businesses.", items[1].Text);
                // "Sign in to " is 11 characters, and 11 + 10 + 4 for " or " gives 25, so the
                // longer display text is linked where its own token stood.
                Assert.Equal(new[] { "11 https://agency.example/account", "25 https://agency.example/business" }, items[1].Links.Cast<LinkLabel.Link>().Select(l => l.Start + " " + l.LinkData));
            }
        }

        [Fact]
        public void ACaliforniaUploadTheServiceRefusesShowsItsMessageAndLetsTheUserGoBack()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            foreach (var california in CaliforniaSubmitters())
            {
                // The California filings are built with spec 0 and the US-CA jurisdiction.
                FilingInfo fi = BuiltFiling(ri, california.TaxType, "US-CA", 0, "W2.txt");
                // The service refuses an empty e-file.
                File.WriteAllText(fi.OutputFileName, "");
                using (WizardDriver w = RunSubmitter(california.Submitter, fi, ri, "ViewFilingInfo"))
                {
                    w.Next();
                    Assert.Equal("Submit", w.Page.Name);
                    // After the refusal the page shows only the service's message, labels the
                    // submission cancelled, gives back Back and the normal cursor, and leaves no
                    // EFileID because nothing was accepted.
                    Assert.Equal(new[] { "The return file is empty." }, w.Messages);
                    Assert.Equal("Submission cancelled.", w.Find<Label>("labTrans").Text);
                    Assert.True(w.BackEnabled);
                    Assert.Equal(Cursors.Default, w.Page.Cursor);
                    Assert.Null(fi.EFileID);
                }
            }
        }

        [Fact]
        public void CancellingACaliforniaSubmissionLetsTheUserGoBackAndEndsTheWait()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            // Both California wizards are made first so that one pump loop serves them both;
            // finally disposes them even when an assert fails.
            WizardDriver[] drivers = CaliforniaSubmitters().Select(california => RunSubmitter(california.Submitter, BuiltFiling(ri, california.TaxType, "US-CA", 0, "W2.txt"), ri, "ViewFilingInfo")).ToArray();
            try
            {
                foreach (WizardDriver w in drivers)
                {
                    w.Next();
                    Assert.Equal("Submit", w.Page.Name);
                    w.Find<Button>("bCancel").PerformClick();
                    Assert.Equal("Your transmission has been cancelled.", w.Find<Label>("labTrans").Text);
                }

                // One status period later each page has had its tick.
                DateTime end = DateTime.Now.AddSeconds(12);
                while (DateTime.Now < end)
                    drivers[0].Pump(10);
                foreach (WizardDriver w in drivers)
                {
                    Assert.Empty(w.Messages);
                    Assert.True(w.BackEnabled);
                    Assert.Equal(Cursors.Default, w.Page.Cursor);
                }
            }
            finally
            {
                foreach (WizardDriver w in drivers)
                    w.Dispose();
            }
        }

        [Fact]
        public void RL1SentAutomaticallyIsNoTestSubmission()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            FilingInfo fi = BuiltFiling(ri, "RL1", "QC", 58, "RL1.xml");
            // Running the RL-1 submitter's own pages from ManOrAuto goes past the ManOrAuto that
            // keeps the automatic choice off.
            using (WizardDriver w = RunSubmitter(new Syvetix.Submitter.RL1.RL1Submitter(), fi, ri, "ManOrAuto"))
            {
                Assert.Equal("VerifyContactInfo", w.Page.Name);
                w.Next();
                Assert.Equal("Submit", w.Page.Name);
                Assert.Empty(w.Messages);
                string id = ((Syvetix.Submitter.RL1.RL1State)w.Page.State).submissionID;
                XElement submission = XElement.Load(Path.Combine(StandIn.StandInFolder.Root, "EFP", "Submissions", id, "Submission.xml"));
                // A SubmissionType of SelfSubmit with Flag false shows that the automatic RL-1 was
                // sent as a real submission.
                Assert.Equal("SelfSubmit", (string)submission.Attribute("SubmissionType"));
                Assert.Equal("false", (string)submission.Attribute("Flag"));
                // Cancelled, so that the page's status timer asks nothing more.
                w.Find<Button>("bCancel").PerformClick();
            }
        }
    }
}
