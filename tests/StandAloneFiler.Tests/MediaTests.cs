using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Syvetix.Diskette;
using Syvetix.GSUtils;
using Syvetix.StandAloneFiler;
using Xunit;

namespace StandAloneFiler.Tests
{
    /// <summary>
    /// Mailed returns (DefaultSubmissionMethod SNAILMAIL): the diskette/CD submitter's pages
    /// SaveMedia and TransForm, and the transmittal form screen.
    /// </summary>
    public class MediaTests
    {
        private static SubmitterWizard StartWizard(string folder)
        {
            TestFolders.NewDataDirectory();
            return new SubmitterWizard(Program.ReadRegistration(), folder);
        }

        /// <summary>
        /// Goes from ViewFilingInfo to SaveMedia on the diskette path. The page's drive list asks
        /// kernel32's GetDriveType, which Mono lacks, so entering the page throws there, after it
        /// has set the medium's wording and cleared the list.
        /// </summary>
        private static void EnterDiskettePage(WizardDriver driver)
        {
            Assert.ThrowsAny<TypeLoadException>(() => driver.Control.ClickNextButton());
            driver.Pump();
            Assert.Equal("SaveMedia", driver.Page.Name);
            Assert.Equal("Diskette", ((DisketteSubmitterWizState)driver.Page.State).MediaText);
        }

        [Fact]
        public void CdFilingIsBurnedAndThenListsItsTransmittalForm()
        {
            string folder = TestFolders.CopySample("media-cd");
            using (var driver = new WizardDriver(StartWizard(folder)))
            {
                Assert.Equal("ViewFilingInfo", driver.Page.Name);
                driver.Next();
                Assert.Equal("SaveMedia", driver.Page.Name);
                Assert.Equal("CD Burner (stand-in)", driver.Find<ComboBox>("cbDrives").Text);

                driver.Find<Button>("bSave").PerformClick();
                driver.Pump();
                Assert.Equal(new[] { "Your files were successfully burned to CD" }, driver.Messages);
                Assert.Equal(File.ReadAllText(folder + "Annual_Withholding_US-MO_2026.txt"),
                    File.ReadAllText(Path.Combine(StandIn.StandInFolder.Sub("CD"), "Annual_Withholding_US-MO_2026.txt")));

                driver.Next();
                Assert.Equal("TransForm", driver.Page.Name);
                Control form = driver.Find<Panel>("pTransForms").Controls.Cast<Control>().Single();
                Assert.Equal("Annual transmittal form", form.Controls["labName"].Text);
                // The form's link has no name: it reads "Official Form" and opens the form's address.
                LinkLabel site = (LinkLabel)form.Controls["linkSite"];
                Assert.Equal("Official Form", site.Text.Trim());
                Assert.Equal("http://www.example.com/forms/annual-transmittal.pdf", site.Links[0].LinkData);
                // Without the filing's input no transmittal screen is built, so its link stays hidden.
                Assert.False(driver.Page.Controls["linkGreen"].Visible);
            }
            Assert.Equal(new[] { "Example Widgets Inc", "EIN: 12-3456789", "Tax Year: 2026", "File: Annual_Withholding_US-MO_2026.txt" },
                File.ReadAllLines(folder + "MediaLabel.txt"));
        }

        [Fact]
        public void TransmittalScreenOpensWithTheFormFilledFromTheFilingsInput()
        {
            string folder = TestFolders.CopySample("media-cd");
            // The builder records the payroll input the filing was built from.
            XDocument atlas = XDocument.Load(folder + "AtlasEFiling.xml");
            atlas.Root.Add(new XElement("InputXml", folder + "input.xml"));
            atlas.Save(folder + "AtlasEFiling.xml");

            using (var driver = new WizardDriver(StartWizard(folder)))
            {
                driver.Next();
                driver.Answer = DialogResult.Yes;
                driver.Next();
                Assert.Equal("TransForm", driver.Page.Name);

                // The page's own link (each listed form has a hidden one of the same name).
                LinkLabel link = (LinkLabel)driver.Page.Controls["linkGreen"];
                Assert.True(link.Visible);
                Assert.Equal("Annual Transmittal", link.Text);
                // A click on the link raises LinkClicked; the screen opens as a dialog, which the
                // driver closes and records by its title.
                driver.Messages.Clear();
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                Assert.Equal(new[] { "Annual Transmittal" }, driver.Messages);
            }

            int trailing;
            string merged = Encoding.UTF8.GetString(Crypto.DecompressToBytes(folder + "Annual Transmittal.gsf", out trailing));
            Assert.Contains("<FormBox BoxID=\"Name\">Example Widgets Inc</FormBox>", merged);
            Assert.Contains("<FormBox BoxID=\"ContactPhone\">555-555-0100</FormBox>", merged);
        }

        [Fact]
        public void DisketteSaveErasesTheDiskAndCopiesTheEFile()
        {
            string folder = TestFolders.CopySample("media-diskette");
            string disk = TestFolders.NewTemp() + Path.DirectorySeparatorChar;
            File.WriteAllText(disk + "old.txt", "old");
            Directory.CreateDirectory(disk + "olddir");

            using (var driver = new WizardDriver(StartWizard(folder)))
            {
                EnterDiskettePage(driver);
                // The list as the page fills it on Windows: "A:\ Drive".
                ComboBox drives = driver.Find<ComboBox>("cbDrives");
                drives.Items.Add(disk + " Drive");
                drives.SelectedIndex = 0;

                driver.Find<Button>("bSave").PerformClick();
                driver.Pump();
                Assert.StartsWith("One or more files were found on the Diskette", driver.Messages[0]);
                Assert.Equal("Your files were successfully saved to Diskette", driver.Messages[1]);
            }
            Assert.Equal(new[] { disk + "Quarterly_Unemployment_US-MO_2026Q4.txt" }, Directory.GetFileSystemEntries(disk));
            Assert.Equal(File.ReadAllBytes(folder + "Quarterly_Unemployment_US-MO_2026Q4.txt"), File.ReadAllBytes(disk + "Quarterly_Unemployment_US-MO_2026Q4.txt"));
        }

        [Fact]
        public void WithoutTransmittalFormsLeavingSaveMediaEndsTheWizardOnceConfirmed()
        {
            string folder = TestFolders.CopySample("media-diskette");
            using (var driver = new WizardDriver(StartWizard(folder)))
            {
                EnterDiskettePage(driver);
                driver.Answer = DialogResult.No;
                driver.Next();
                Assert.Equal("You have not yet saved your file to Diskette.  Are you sure you wish to continue?", driver.Messages.Last());
                Assert.Equal("SaveMedia", driver.Page.Name);

                driver.Answer = DialogResult.Yes;
                driver.Next();
                Assert.True(driver.Closed);
            }
        }

        [Fact]
        public void CdBurnEndingWithAnErrorStatusIsNotTakenAsSaved()
        {
            string folder = TestFolders.CopySample("media-cd");
            using (var driver = new WizardDriver(StartWizard(folder)))
            {
                driver.Next();
                Assert.Equal("SaveMedia", driver.Page.Name);
                // The burner's completion with an error status, which the burner stand-in never gives.
                typeof(SaveMedia).GetMethod("burner_BurnComplete", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(driver.Page, new object[] { 1u });
                driver.Pump();
                Assert.StartsWith("Your file could not be burned to CD.", driver.Messages.Single());

                driver.Answer = DialogResult.No;
                driver.Next();
                Assert.Equal("You have not yet saved your file to CD.  Are you sure you wish to continue?", driver.Messages.Last());
                Assert.Equal("SaveMedia", driver.Page.Name);
            }
        }

        [Fact]
        public void ClicksDuringTheDisketteCopyWaitForItsEnd()
        {
            string folder = TestFolders.CopySample("media-diskette");
            string efile = folder + "Quarterly_Unemployment_US-MO_2026Q4.txt";
            // An e-file of several of the copy's 25,600-byte pieces, still small enough for a diskette.
            File.WriteAllText(efile, string.Concat(Enumerable.Repeat(File.ReadAllText(efile), 200000 / File.ReadAllText(efile).Length + 1)));
            string disk = TestFolders.NewTemp() + Path.DirectorySeparatorChar;

            using (var driver = new WizardDriver(StartWizard(folder)))
            {
                EnterDiskettePage(driver);
                ComboBox drives = driver.Find<ComboBox>("cbDrives");
                drives.Items.Add(disk + " Drive");
                drives.SelectedIndex = 0;

                // Once the copy has begun, the user clicks Next and Save; the copy lets the clicks
                // through between its pieces. EndInvoke gives what they threw.
                Button save = driver.Find<Button>("bSave");
                Button next = (Button)driver.Form.Controls.Find("bNext", true).Single();
                IAsyncResult clicks = null;
                driver.Find<ProgressBar>("pbSaved").Invalidated += (s, e) =>
                {
                    if (clicks == null && File.Exists(disk + "Quarterly_Unemployment_US-MO_2026Q4.txt"))
                        clicks = save.BeginInvoke(new MethodInvoker(() => { next.PerformClick(); save.PerformClick(); }));
                };
                save.PerformClick();
                driver.Pump();
                save.EndInvoke(clicks);
                Assert.Equal(new[] { "Your files were successfully saved to Diskette" }, driver.Messages);
                Assert.Equal("SaveMedia", driver.Page.Name);
            }
            Assert.Equal(File.ReadAllBytes(efile), File.ReadAllBytes(disk + "Quarterly_Unemployment_US-MO_2026Q4.txt"));
        }

        [Fact]
        public void TransmittalFormSkipsASelfClosingPageOfAnotherNumber()
        {
            TestFolders.NewDataDirectory();
            // No transmittal form for spec 0: the screen is only the reader of form pages.
            using (TransmittalScreen screen = new TransmittalScreen(0, "input.xml"))
            {
                var reader = new System.Xml.XmlTextReader(new StringReader(
                    "<Form><Page Number=\"2\" MetaFile=\"Back.emf\" /><Page Number=\"1\" MetaFile=\"Front.emf\">" +
                    "<FormBox BoxID=\"Name\" Type=\"Text\" PX=\"0.06\" PY=\"0.10\" PDX=\"0.50\" PDY=\"0.025\">Example Widgets Inc</FormBox>" +
                    "</Page></Form>"));
                reader.Read();
                var boxes = new Syvetix.Cosmos.BoxInfoCollection();
                screen.GetBoxInfosFromXML(reader, boxes, "1");
                Assert.Equal("Example Widgets Inc", boxes.GetBoxInfos().Single().val);
            }
        }
    }
}
