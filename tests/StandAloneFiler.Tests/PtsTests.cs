using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Syvetix.StandAloneFiler;
using Syvetix.StandAloneFiler.HistoryClasses;
using Xunit;

namespace StandAloneFiler.Tests
{
    /// <summary>
    /// PTS engine filings: the instructions page, reached from an EFP builder output folder or
    /// started directly with --instructions, its "I have submitted" box and the history it keeps.
    /// </summary>
    public class PtsTests
    {
        /// <summary>
        /// The bold first paragraph of the written instructions; for a submission type with no
        /// instructions it is the whole body.
        /// </summary>
        private const string Headline = "You can submit your Ohio Annual Withholding using the Ohio Department of Taxation website.";

        /// <summary>
        /// Order after --instructions: type, jurisdiction, period end, data directory, submission
        /// type, AtlasID 1360, then two more values; the issue log line in MissingInstructions
        /// confirms the type, jurisdiction, AtlasID and submission type positions.
        /// </summary>
        private static string[] InstructionsArgs(string dataDir, string submissionType = "Filing")
        {
            return new[] { "--instructions", "Annual Withholding", "US-OH", "2026-12-31", dataDir, submissionType, "1360", "IT-3", "Ohio Department of Taxation" };
        }

        private static void AssertInstructionsAndManualEntry(string dataDir)
        {
            string html = File.ReadAllText(Path.Combine(dataDir, "SubmissionInstructions.html"));
            Assert.Contains(Headline, html);
            // The period end is formatted with the running culture's short date, so this check
            // holds under any culture.
            Assert.Contains("period ending " + new DateTime(2026, 12, 31).ToShortDateString(), html);
            // No "@@" left means every token in the template was replaced.
            Assert.DoesNotContain("@@", html);
            // The history file is read back from the same folder; its last entry must be the
            // filing just recorded, as a manual submission with an empty ID.
            SubmissionInfo entry = EFPSubmissionCollection.DeserializeEFPSubmissionCollection(dataDir).LastSubmission;
            Assert.Equal(HistoryUtils.SubmissionMode.Manual, entry.SubmissionMode);
            Assert.Equal("", entry.SubmissionID);
        }

        [Fact]
        public void PtsFolderGoesFromTotalsToInstructionsAndRecordsTheFiling()
        {
            var ri = TestFolders.NewRegistration();
            string folder = TestFolders.CopySample("pts-filing");
            SubmitterWizard wizard = Program.CreateWizard(new[] { folder }, ri);
            using (var driver = new WizardDriver(wizard))
            {
                Assert.Equal("ViewFilingInfo", driver.Page.Name);
                driver.Next();
                Assert.Equal("InstructionsWithSubmit", driver.Page.Name);
                driver.Next();
                // On the folder path, Next on the instructions page ends the wizard without
                // showing any message.
                Assert.True(driver.Closed);
                Assert.Empty(driver.Messages);
            }
            AssertInstructionsAndManualEntry(folder);
            Assert.True(wizard.GetSubmissionStatus());
        }

        [Fact]
        public void InstructionsStartShowsTheInstructionsAndRecordsTheFiling()
        {
            var ri = TestFolders.NewRegistration();
            string dataDir = TestFolders.NewTemp();
            SubmitterWizard wizard = Program.CreateWizard(InstructionsArgs(dataDir), ri);
            using (var driver = new WizardDriver(wizard))
            {
                Assert.Equal("InstructionsWithSubmit", driver.Page.Name);
                Assert.False(driver.Find<CheckBox>("chkIHaveSubmitted").Visible);
                Assert.False(wizard.GetFinishedState());
                // With the "Filing" type the box is hidden and Next leaves the wizard open; only
                // Cancel closes it, and the filing is still recorded as submitted and finished.
                driver.Next();
                Assert.False(driver.Closed);
                driver.Cancel();
                Assert.True(driver.Closed);
            }
            AssertInstructionsAndManualEntry(dataDir);
            Assert.True(wizard.GetSubmissionStatus());
            Assert.True(wizard.GetFinishedState());
        }

        [Fact]
        public void UncheckedBoxFinishesWithoutCompletingOrRecording()
        {
            var ri = TestFolders.NewRegistration();
            string dataDir = TestFolders.NewTemp();
            // Written beside the application before the wizard is built and deleted in finally, so
            // no later test starts with it.
            string settings = Path.Combine(Application.StartupPath, "deadlinesettings.xml");
            File.WriteAllText(settings, "<appSettings><add key=\"LastModeUsed\" value=\"NewCalendar\" /></appSettings>");
            try
            {
                SubmitterWizard wizard = Program.CreateWizard(InstructionsArgs(dataDir, "Payment"), ri);
                using (var driver = new WizardDriver(wizard))
                {
                    CheckBox box = driver.Find<CheckBox>("chkIHaveSubmitted");
                    Assert.True(box.Visible);
                    Assert.Equal("I have successfully submitted my payment.  Please update my homescreen calendar.", box.Text);
                    // Unchecking the box before Cancel finishes the wizard without marking a
                    // submission or writing the history file.
                    box.Checked = false;
                    driver.Cancel();
                }
                Assert.True(wizard.GetFinishedState());
                Assert.False(wizard.GetSubmissionStatus());
                Assert.False(File.Exists(Path.Combine(dataDir, EFPSubmissionCollection.FILENAME)));
            }
            finally
            {
                File.Delete(settings);
            }
        }

        [Fact]
        public void FirstRowMarkedExactlyTrueIsThePrimaryBuiltFile()
        {
            var ri = TestFolders.NewRegistration();
            string dataDir = TestFolders.NewTemp();
            // Tab-separated with a header row; IsPrimary is compared exactly, so the lowercase
            // "true" row is skipped and the first "True" row wins over the later one.
            File.WriteAllText(Path.Combine(dataDir, "BuiltFiles.txt"),
                "FileName\tFileType\tSubType\tSpecID\tIsPrimary\r\n" +
                "Detail.xls\tDetailFile\tA\t1360\tFalse\r\n" +
                "lower.txt\tEFile\tA\t1360\ttrue\r\n" +
                "first.txt\tEFile\tA\t1360\tTrue\r\n" +
                "second.txt\tEFile\tA\t1360\tTrue\r\n");
            using (var driver = new WizardDriver(Program.CreateWizard(InstructionsArgs(dataDir), ri)))
            {
                // The chosen file lives in a private field, read by reflection.
                FieldInfo name = driver.Page.GetType().GetField("builtFileName", BindingFlags.Instance | BindingFlags.NonPublic);
                Assert.Equal("first.txt", name.GetValue(driver.Page));
            }
        }

        [Fact]
        public void MissingInstructionsAreReportedAndTheHeadlineStillShows()
        {
            var ri = TestFolders.NewRegistration();
            string dataDir = TestFolders.NewTemp();
            using (var driver = new WizardDriver(Program.CreateWizard(InstructionsArgs(dataDir, "Wireless"), ri)))
            {
                Assert.Equal("InstructionsWithSubmit", driver.Page.Name);
            }
            // "Wireless" has no instructions, so the page writes only the headline paragraph and
            // logs the gap to ClientIssues.log under StandInFolder's FilingService folder.
            Assert.Equal("<HTML><P><b>" + Headline + "</b></P></HTML>", File.ReadAllText(Path.Combine(dataDir, "SubmissionInstructions.html")));
            string issues = File.ReadAllText(Path.Combine(StandIn.StandInFolder.Sub("FilingService"), "ClientIssues.log"));
            Assert.Contains("Missing submission instructions for AtlasID (1360), SubType (Wireless), Jur (US-OH), Type (Annual Withholding)", issues);
        }
    }
}
