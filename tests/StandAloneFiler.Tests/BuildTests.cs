/*
 * Tests run the filing program from the outside. Program.BuildFiling turns a copied sample's
 * filing.xml into a built filing and a SubmitterWizard, and WizardDriver wraps that wizard so a
 * test can press Next or Cancel and read pages, message boxes and controls. Filing reads the
 * FilingInfo back out of the wizard state, and the checks compare it with the files in its
 * OutputDirectory. Other tests reopen the fi.dat a build leaves, including files serialized in the
 * older saved shapes with BinaryFormatter, and check how log.tmp groups become error keys.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml.Linq;
using GSClientSecurityCommon.GSSecureService;
using Syvetix.GSUtils;
using Syvetix.Registration;
using Syvetix.StandAloneFiler;
using Xunit;

namespace StandAloneFiler.Tests
{
    /// <summary>
    /// The build start (Program.BuildFiling: filing.xml, FileBuilder, then the wizard) and the
    /// reopening of a saved filing (Program.ReopenFiling).
    /// </summary>
    public class BuildTests
    {
        /// <summary>
        /// The cast only holds for wizards whose factory state is a SubmitterWizardState; any other
        /// state throws InvalidCastException here.
        /// </summary>
        private static FilingInfo Filing(WizardDriver driver)
        {
            return ((SubmitterWizardState)driver.Control.WizardFactory.GetState()).FilingInfo;
        }

        /// <summary>
        /// The search covers nested controls and takes the first match; a wizard with no bNext
        /// control makes the indexer throw.
        /// </summary>
        private static Control NextButton(WizardDriver driver)
        {
            return driver.Control.Controls.Find("bNext", true)[0];
        }

        [Fact]
        public void BuildOf1099LeavesItsFilesAndFireSubmitterUploadsItsTRecordWithTheTcc()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            string sample = TestFolders.CopySample("build-1099");
            // The TCC is served before the build so the automatic submission made further down has
            // one to write into its T record.
            FireTests.ServeProviderTcc();

            using (WizardDriver driver = new WizardDriver(Program.BuildFiling(sample + "filing.xml", ri)))
            {
                FilingInfo fi = Filing(driver);
                string dir = fi.OutputDirectory;
                // Every path here is built by plain concatenation, so OutputDirectory must end
                // with a separator for these files to sit inside it.
                Assert.Equal(dir + "1099-MISC_US_2026.txt", fi.OutputFileName);
                foreach (string file in new[] { fi.OutputFileName, dir + "log.tmp", dir + "tot.tmp", dir + "totals.html", dir + "XtraInfo.xml", dir + "fi.dat" })
                    Assert.True(File.Exists(file), file);
                // There are three EMP| lines because the sample has three employees. The warning
                // that log.tmp holds does not count toward ErrorCount.
                Assert.Equal(3, Array.FindAll(File.ReadAllLines(fi.OutputFileName), l => l.StartsWith("EMP|")).Length);
                Assert.Equal(3, fi.TotalEmployees);
                Assert.Equal(0, fi.ErrorCount);
                Assert.Contains("Warning~Wages~", File.ReadAllText(dir + "log.tmp"));
                Assert.Contains("17,300.50", File.ReadAllText(dir + "totals.html"));

                // A build with no errors opens on ViewFilingInfo with Next enabled.
                Assert.Equal("ViewFilingInfo", driver.Page.Name);
                Assert.True(NextButton(driver).Enabled);
                driver.Next();
                Assert.Equal("Ten99SubmissionOptions", driver.Page.Name);
                Assert.Empty(driver.Messages);

                driver.Find<RadioButton>("rbAutoSubmit").Checked = true;
                // The driver gives this name to the save dialog that asks where to keep a copy.
                driver.FileName = Path.Combine(TestFolders.NewTemp(), "copy.dat");
                driver.Next();
                Assert.Equal("VerifyContactInfo", driver.Page.Name);
                Assert.Equal("pat@example.com", driver.Find<TextBox>("tbEmail").Text);
                driver.Next();
                Assert.Equal("GenericSubmit", driver.Page.Name);

                int length;
                // By GenericSubmit the upload has already happened. The return.gz in the
                // submission folder for the filing's EFileID is decompressed, and its first line,
                // the T record, must hold the provider TCC between the fixed prefix and the padded
                // company name.
                byte[] uploaded = Crypto.DecompressToBytes(Path.Combine(BuiltFilings.SubmissionFolder(fi.EFileID), "return.gz"), out length);
                Assert.Equal("T2026 123456789" + FireTests.ProviderTcc + "         Example Widgets Inc", new StringReader(Encoding.ASCII.GetString(uploaded)).ReadLine());
            }
        }

        [Fact]
        public void MissingRequiredValueGivesMessagesAndNoNext()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            string sample = TestFolders.CopySample("build-1099");
            XDocument input = XDocument.Load(sample + "input.xml");
            // Removing the first employee's LastName leaves exactly one required value missing, so
            // ErrorCount is 1.
            input.Root.Element("FormSet").Element("Company").Element("Employee").Element("LastName").Remove();
            input.Save(sample + "input.xml");

            using (WizardDriver driver = new WizardDriver(Program.BuildFiling(sample + "filing.xml", ri)))
            {
                FilingInfo fi = Filing(driver);
                Assert.Equal(1, fi.ErrorCount);
                string messages = File.ReadAllText(fi.OutputDirectory + "messages.html");
                Assert.Contains("Employee (Alex)", messages);
                Assert.Contains("The employee has no last name. : LastName", messages);
                // With errors, the first page is titled View Errors and its Next button is
                // disabled.
                Assert.Equal("View Errors", driver.Page.WizTitle);
                Assert.False(NextButton(driver).Enabled);
                driver.Next();
                Assert.Equal("ViewFilingInfo", driver.Page.Name);
            }
        }

        [Fact]
        public void ReopenedFilingIsTheSavedOneAndShowsItsStatus()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            string sample = TestFolders.CopySample("build-1099");
            string fiDat;
            string eFileID;
            using (WizardDriver driver = new WizardDriver(Program.BuildFiling(sample + "filing.xml", ri)))
            {
                FilingInfo built = Filing(driver);
                fiDat = built.OutputDirectory + "fi.dat";
                // The first wizard is still open here, so this reads the fi.dat that the build
                // itself wrote. FromHistory marks the reopened copy.
                FilingInfo reopened = Program.ReopenFiling(fiDat);
                Assert.Equal(built.OutputDirectory, reopened.OutputDirectory);
                Assert.Equal(built.OutputFileName, reopened.OutputFileName);
                Assert.Equal("US - 1099 (MISC)", reopened.FullTaxType);
                Assert.Equal(3, reopened.TotalEmployees);
                Assert.True(reopened.FromHistory);

                // Submitted automatically, as the FIRE pages do it; quitting saves the filing again.
                string message;
                eFileID = new GSService("data-password").UploadSubmission("", false, 1, "Example Widgets Inc", built.RepDate, "1099", "MISC NEWAUTO",
                    "Pat Example", "pat@example.com", "555-555-0100", Crypto.CompressFileToBytes(built.OutputFileName), "", "", out message);
                Assert.NotNull(eFileID);
                built.EFileID = eFileID;
                built.SelectedEFileOption.Format = "AUTO";
                // Cancel saves the built FilingInfo again, so fi.dat now carries the EFileID and
                // the AUTO format that the second wizard reads.
                driver.Cancel();
            }

            // Because the reopened filing has an EFileID, Next from ViewFilingInfo leads to the
            // Status page, which shows that ID.
            using (WizardDriver driver = new WizardDriver(new SubmitterWizard(Program.ReopenFiling(fiDat), ri)))
            {
                Assert.Equal(eFileID, Filing(driver).EFileID);
                Assert.Equal("AUTO", Filing(driver).SelectedEFileOption.Format);
                Assert.Equal("ViewFilingInfo", driver.Page.Name);
                Assert.True(NextButton(driver).Enabled);
                driver.Next();
                Assert.Equal("Status", driver.Page.Name);
                Assert.Equal(eFileID, driver.Find<Label>("labEFileID").Text);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReopeningAnOlderSavedShapeConvertsIt(bool older)
        {
            // Either older class is written to fi.dat with BinaryFormatter. ReopenFiling must turn
            // it into a current FilingInfo that keeps the spec group, the EFileID and the
            // registration's company name.
            string fiDat = Path.Combine(TestFolders.NewTemp(), "fi.dat");
            SpecGroup group = new SpecGroup("1099", "MISC", "US");
            OldRegistrationInfo registration = new OldRegistrationInfo { CompanyName = "Example Payroll Bureau" };
            // The cast to object gives the two branches of the conditional a common type.
            object saved = older
                ? (object)new OlderFilingInfo { SpecGroup = group, ActualCompanyName = "Example Widgets Inc", EFileID = "EFP1", RegistrationInfo = registration }
                : new OldFilingInfo { SpecGroup = group, ActualCompanyName = "Example Widgets Inc", EFileID = "EFP1", RegistrationInfo = registration };
            using (FileStream fs = File.Create(fiDat))
                new BinaryFormatter().Serialize(fs, saved);

            FilingInfo fi = Program.ReopenFiling(fiDat);

            Assert.Equal("US - 1099 (MISC)", fi.FullTaxType);
            Assert.Equal("EFP1", fi.EFileID);
            Assert.Equal("Example Payroll Bureau", fi.RegistrationInfo.CompanyName);
            Assert.True(fi.FromHistory);
        }

        [Fact]
        public void LogMessagesShowEinAndSsnWithDashes()
        {
            // log.tmp comes in groups of three lines: a path of ~-separated Type[Key:value ,]
            // parts, a Severity~Field~ text line, and a blank line.
            string log = Path.Combine(TestFolders.NewTemp(), "log.tmp");
            File.WriteAllLines(log, new[]
            {
                "~Company[EIN:123456789 ,]", "Error~EIN~ The company has no address. ", "",
                "~Company[EIN:123456789 ,]~Employee[SSN:987654321 ,]", "Error~SSN~ The employee has no name. ", "",
            });
            FilingInfo fi = new FilingInfo();

            fi.ReadLogFile(log);

            // Each group is keyed by the last part of its path, and the keys keep file order. A
            // nine-digit EIN is shown split 2-7 (123456789 becomes 12-3456789) and an SSN split
            // 3-2-4 (987654321 becomes 987-65-4321).
            Assert.Equal(new object[] { "Company (EIN: 12-3456789)", "Employee (SSN: 987-65-4321)" }, fi.Errors.Order.ToArray());
        }

        [Fact]
        public void FilingForTheMagMediaEngineEndsInTheLicenceRefusal()
        {
            RegistrationInfo ri = TestFolders.NewRegistration();
            string sample = TestFolders.CopySample("build-state");

            // The build-state sample fails inside the build, and its LicenseException reaches the
            // caller wrapped in a UserFriendlyException with a general message.
            UserFriendlyException error = Assert.Throws<UserFriendlyException>(() => Program.BuildFiling(sample + "filing.xml", ri));

            Assert.Equal("An error occurred building your electronic file.", error.Message);
            Assert.IsType<LicenseException>(error.InnerException);
        }

        [Fact]
        public void OlderShapesCloseTheirMessagesReportWhenTheLogHasOnlyWarnings()
        {
            // A fresh data directory gives both shapes output folders that do not exist yet.
            TestFolders.NewDataDirectory();
            SpecGroup group = new SpecGroup("1099", "MISC", "US");
            OldFilingInfo old = new OldFilingInfo { SpecGroup = group };
            OlderFilingInfo older = new OlderFilingInfo { SpecGroup = group };
            // Each tuple pairs a shape's output folder with its GetMessagesFile, bound to that
            // instance.
            foreach (var shape in new[] { Tuple.Create(old.OutputDirectory, (Func<string>)old.GetMessagesFile), Tuple.Create(older.OutputDirectory, (Func<string>)older.GetMessagesFile) })
            {
                Directory.CreateDirectory(shape.Item1);
                File.WriteAllLines(shape.Item1 + "log.tmp", new[] { "~Company[EIN:123456789 ,]", "Warning~Zip~ The zip code is short. ", "" });

                // With only warnings in log.tmp, GetMessagesFile returns null.
                Assert.Null(shape.Item2());

                // FileMode.Open needs messages.html to exist, and FileShare.None fails while any
                // handle is still open. Opening succeeds only if the report was written and
                // closed.
                using (File.Open(shape.Item1 + "messages.html", FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
            }
        }

        [Fact]
        public void OlderShapesKeepTheNetworkShareOfTheDataDirectory()
        {
            SpecGroup group = new SpecGroup("1099", "MISC", "US");
            // A UNC data directory: the older shapes must build OutputDirectory from it without
            // losing the leading double backslash.
            GeneralProperties.GSCDataDirectory = @"\\server\share\data";
            try
            {
                Assert.StartsWith(@"\\server\share\data\US - ", new OldFilingInfo { SpecGroup = group }.OutputDirectory);
                Assert.StartsWith(@"\\server\share\data\US - ", new OlderFilingInfo { SpecGroup = group }.OutputDirectory);
            }
            finally
            {
                // A fresh data directory is restored even if an assertion fails, so later tests do
                // not build paths on the share.
                TestFolders.NewDataDirectory();
            }
        }
    }
}
