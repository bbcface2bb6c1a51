/*
 * Starts SubmitterWizard on copies of sample builder output folders. It checks the reports the
 * wizard writes into the folder (totals.html, messages.html, Excel Output.xls, MediaLabel.txt) and
 * the state it derives while on ViewFilingInfo. NewStart must come first in each test: it makes a
 * fresh data directory with the registration and copies the sample. Tests then edit one field of
 * AtlasEFiling.xml or BuildResult.xml through Rewrite, which round-trips the file with
 * XmlSerializer, before the wizard reads it. Program.Main is checked separately for its return
 * codes and for the messages the driver collects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using Syvetix;
using Syvetix.EFP;
using Syvetix.StandAloneFiler;
using Syvetix.WizardPages;
using Xunit;

namespace StandAloneFiler.Tests
{
    /// <summary>
    /// The start on an EFP builder output folder: Program.Main's way into SubmitterWizard, what the
    /// wizard writes into the folder and the first page, ViewFilingInfo.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void StartOnABuilderFolderWritesTheReportsAndShowsTheErrors()
        {
            string folder = NewStart("kansas-w2");
            // The sample's own build result, used as the expected source for the totals tables.
            EFPCore.BuildResult build = Read<EFPCore.BuildResult>(folder + "BuildResult.xml");

            using (WizardDriver d = new WizardDriver(new SubmitterWizard(Program.ReadRegistration(), folder)))
            {
                Assert.IsType<ViewFilingInfo>(d.Page);
                Assert.Equal("View Errors", d.Page.WizTitle);
                Assert.False(d.Control.Controls.Find("bNext", true)[0].Enabled);
                // With errors present Next is disabled, so the page stays on ViewFilingInfo.
                d.Next();
                Assert.IsType<ViewFilingInfo>(d.Page);
                Assert.Equal(folder + "messages.html", State(d).ErrorsHtmlFilePath);
            }

            // Each company's heading is followed by a table of its totals, named without the prefix.
            XDocument totals = XDocument.Load(folder + "totals.html");
            foreach (string company in new[] { "Example Widgets Inc", "Example Services LLC" })
            {
                XElement heading = totals.Descendants("h3").Single(h => h.Value == company);
                // Each row is read as first cell "=" last cell, the same shape built from the
                // totals below.
                var rows = heading.ElementsAfterSelf("table").First().Elements("tr")
                    .Select(tr => tr.Elements("td").First().Value + "=" + tr.Elements("td").Last().Value);
                // Substring drops "[", the name, "]" and the space: for "Example Widgets Inc" (19
                // chars) it skips 19+3 = 22 characters.
                var expected = build.Totals.Where(t => t.TotalName.StartsWith("[" + company + "] "))
                    .Select(t => t.TotalName.Substring(company.Length + 3) + "=" + t.FormattedString);
                Assert.Equal(expected, rows);
            }
            // The single h4 section holds the overall totals, among them the 131,500.25 wages.
            Assert.Contains("131,500.25", totals.Descendants("h4").Single().ElementsAfterSelf("table").First().Value);

            XDocument messages = XDocument.Load(folder + "messages.html");
            Assert.Contains("Error E201: The employee's SSN is not valid. (Casey Demo)", messages.Descendants("li").Select(li => li.Value));
            // Excel Output.xls is written as a copy of the builder's Detail.xls.
            Assert.Equal(File.ReadAllText(folder + "Detail.xls"), File.ReadAllText(folder + "Excel Output.xls"));
        }

        [Fact]
        public void AMailedFilingWithWarningsOnlyShowsTotalsAndLabelsItsMedia()
        {
            string folder = NewStart("kansas-w2-mail");
            // A label token without a parameter stays as it is.
            Rewrite<EFPCore.BuildResult>(folder + "BuildResult.xml", b => b.SubmissionParameters.RemoveAll(p => p.Name == "FileName"));

            using (WizardDriver d = new WizardDriver(new SubmitterWizard(Program.ReadRegistration(), folder)))
            {
                Assert.Equal("View Totals", d.Page.WizTitle);
                Assert.True(d.Control.Controls.Find("bNext", true)[0].Enabled);
                SubmitterWizardState state = State(d);
                Assert.Null(state.ErrorsHtmlFilePath);
                // Both media formats appear, in the order Diskette then CD; the selected option's
                // agency carries the mailing address.
                Assert.Equal(new[] { "Diskette", "CD" }, state.EFileOptions.Select(o => o.Format));
                Assert.Equal("W-2 Media Processing", state.SelectedEFileOption.AgencyInfo.Address1);
                Assert.Equal("Transmittal form", state.TransmittalFormInfos.Single().Name);
                Assert.Equal(folder + "MediaLabel.txt", state.MediaLabelPath);
            }

            Assert.False(File.Exists(folder + "messages.html"));
            // The label's lines in the order written; the last keeps its token because its
            // parameter was removed.
            Assert.Equal(new[] { "Example Widgets Inc", "EIN: 12-3456789", "Tax Year: 2026", "Records: 3", "File: @@FileName" },
                File.ReadAllLines(folder + "MediaLabel.txt"));
        }

        [Fact]
        public void AMailedFilingWithoutAMediaEntryTakesTheNonMailPath()
        {
            // 2101 has no media entry in the EFP data; a Wireless filing never uses one.
            foreach (Action<AtlasEFiling> change in new Action<AtlasEFiling>[] { a => a.AtlasID = 2101, a => a.SubmissionType = SubmissionType.Wireless })
            {
                // A fresh copy per change, so the second change does not inherit the first.
                string folder = NewStart("kansas-w2-mail");
                Rewrite(folder + "AtlasEFiling.xml", change);

                using (WizardDriver d = new WizardDriver(new SubmitterWizard(Program.ReadRegistration(), folder)))
                {
                    // Either change leaves a single option with SpecID -99 naming the state
                    // agency, and no media label is made.
                    EFileOption option = State(d).EFileOptions.Single();
                    Assert.Equal(-99, option.SpecID);
                    Assert.Equal("Kansas Department of Revenue", option.AgencyInfo.Name);
                    Assert.Null(State(d).MediaLabelPath);
                }
                Assert.False(File.Exists(folder + "MediaLabel.txt"));
            }
        }

        [Fact]
        public void WageTotalsOfTheWageTypesAreAddedWithoutCents()
        {
            string folder = NewStart("kansas-w2-mail");
            // Each wage-type total counts without its cents: 131,500 + 1,000 = 132,500, not
            // 132,501.
            Rewrite<EFPCore.BuildResult>(folder + "BuildResult.xml", b => b.Totals.Add(new EFPTotal { TotalName = "KS Gross Wages", TypeOfTotal = TotalType.KS_TotalOfAllGrossWagesPaid, NumericValue = 1000.75m, FormattedString = "1,000.75" }));
            using (WizardDriver d = new WizardDriver(new SubmitterWizard(Program.ReadRegistration(), folder)))
            {
                // 131,500.25 overall wages + 1,000.75; the per-company wages are of type None.
                Assert.Equal(132500, State(d).TotalEmployees);
                Assert.True(d.Find<LinkLabel>("lkDetails").Enabled);
            }

            // Without wage totals the page offers no details.
            folder = NewStart("kansas-w2-mail");
            // Only totals of type None remain, so TotalEmployees falls to 0 and the details link
            // is hidden.
            Rewrite<EFPCore.BuildResult>(folder + "BuildResult.xml", b => b.Totals.RemoveAll(t => t.TypeOfTotal != TotalType.None));
            using (WizardDriver d = new WizardDriver(new SubmitterWizard(Program.ReadRegistration(), folder)))
            {
                Assert.Equal(0, State(d).TotalEmployees);
                Assert.False(d.Find<LinkLabel>("lkDetails").Visible);
            }
        }

        [Fact]
        public void TheFilingFileIsThePrimaryElseTheFirstThatIsNoDetailFile()
        {
            // The key is the expected file name. First case: a file inserted ahead of the sample's
            // files still loses to the primary. Second case: with no primary, the list is reversed
            // and Other.txt inserted at index 1 is taken as the first non-DetailFile. Third case:
            // only detail files are left, so FilePath is null.
            var cases = new Dictionary<string, Action<EFPCore.BuildResult>>
            {
                { "Annual_Withholding_US-KS_2026.txt", b => b.Files.Insert(0, new EFile { FileName = "Other.txt", FileType = "EFile" }) },
                { "Other.txt", b => { b.Files.ForEach(f => f.IsPrimary = false); b.Files.Reverse(); b.Files.Insert(1, new EFile { FileName = "Other.txt", FileType = "EFile" }); } },
                { "", b => b.Files.RemoveAll(f => f.FileType != "DetailFile") },
            };
            foreach (var c in cases)
            {
                string folder = NewStart("kansas-w2-mail");
                Rewrite(folder + "BuildResult.xml", c.Value);
                using (WizardDriver d = new WizardDriver(new SubmitterWizard(Program.ReadRegistration(), folder)))
                {
                    Assert.Equal(c.Key == "" ? null : folder + c.Key, State(d).FilePath);
                }
            }
        }

        [Fact]
        public void MainShowsTheProgramsErrorsAndLetsOtherFaultsThrough()
        {
            string empty = TestFolders.NewTemp();
            // Provides the registration that the first Main calls read; it is removed later to
            // reach the last message.
            NewStart("kansas-w2");
            string noBuild = TestFolders.NewTemp();
            // This folder has the filing description but no BuildResult.xml.
            File.Copy(Path.Combine(TestFolders.RepositoryRoot(), "samples", "kansas-w2", "AtlasEFiling.xml"), Path.Combine(noBuild, "AtlasEFiling.xml"));
            string broken = TestFolders.NewTemp();
            // A non-numeric AtlasID makes deserialization fail; Main lets that exception out
            // instead of showing a message.
            File.WriteAllText(Path.Combine(broken, "AtlasEFiling.xml"), "<AtlasEFiling><AtlasID>x</AtlasID></AtlasEFiling>");

            // A plain form, used only so the driver collects the message boxes Main shows.
            using (WizardDriver d = new WizardDriver(new Form()))
            {
                Assert.Equal(1, Program.Main(new[] { Path.Combine(empty, "missing") }));
                Assert.Equal(1, Program.Main(new[] { noBuild }));
                Assert.Throws<InvalidOperationException>(() => Program.Main(new[] { broken }));
                Assert.Equal(1, Program.Main(new string[0]));
                Assert.Equal(1, Program.Main(new[] { "--instructions", "Annual Withholding", "US-OH" }));
                File.Delete(Path.Combine(TestFolders.NewDataDirectory(), "registration.xml"));
                Assert.Equal(1, Program.Main(new[] { noBuild }));

                // Six calls return 1 but the throwing one shows nothing, so five messages.
                Assert.Equal(5, d.Messages.Count);
                Assert.Contains("AtlasEFiling.xml", d.Messages[0]);
                Assert.Contains("BuildResult.xml", d.Messages[1]);
                Assert.Contains("StandAloneFiler.exe --instructions <type>", d.Messages[2]);
                // No arguments and too few --instructions arguments give the same usage text.
                Assert.Equal(d.Messages[2], d.Messages[3]);
                Assert.StartsWith("There is no registration file", d.Messages[4]);
            }
        }

        [Fact]
        public void PrintingThatFailsNamesTheReportToPrint()
        {
            // Mono's WebBrowser cannot print, so the page's own fallback message is what shows.
            string folder = NewStart("kansas-w2-mail");
            using (WizardDriver d = new WizardDriver(new SubmitterWizard(Program.ReadRegistration(), folder)))
            {
                Click(d.Find<LinkLabel>("lkPrint"));
                d.Pump();
                // The message names the full path of totals.html.
                Assert.Contains("Please manually open the file " + folder + "totals.html and print it", d.Messages.Single());
            }
        }

        /// <summary>
        /// A new data directory holding the sample registration, as Main reads it, and a copy of
        /// the sample folder.
        /// </summary>
        private static string NewStart(string sample)
        {
            TestFolders.NewDataDirectory();
            return TestFolders.CopySample(sample);
        }

        /// <summary>
        /// The wizard's state comes through its factory, cast to the submitter's state type.
        /// </summary>
        private static SubmitterWizardState State(WizardDriver d)
        {
            return (SubmitterWizardState)d.Control.WizardFactory.GetState();
        }

        private static T Read<T>(string file)
        {
            using (FileStream fs = File.OpenRead(file))
                return (T)new XmlSerializer(typeof(T)).Deserialize(fs);
        }

        /// <summary>
        /// Reads the file, applies the change, then overwrites it; File.Create truncates, so no old
        /// content is left.
        /// </summary>
        private static void Rewrite<T>(string file, Action<T> change)
        {
            T value = Read<T>(file);
            change(value);
            using (FileStream fs = File.Create(file))
                new XmlSerializer(typeof(T)).Serialize(fs, value);
        }

        /// <summary>
        /// A LinkLabel has no public click; this raises its LinkClicked as a click does.
        /// </summary>
        private static void Click(LinkLabel link)
        {
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
        }

        [Fact]
        public void TheSubmittersStateKeepsTheFilingsSpecification()
        {
            string folder = NewStart("media-cd");
            using (WizardDriver d = new WizardDriver(new SubmitterWizard(Program.ReadRegistration(), folder)))
            {
                Assert.True(State(d).HasSpec);
                d.Next();
                Assert.Equal("SaveMedia", d.Page.Name);
                // HasSpec still holds after moving to SaveMedia.
                Assert.True(State(d).HasSpec);
            }
        }

        [Fact]
        public void TotalsShownAfterTheErrorsAreSavedAsTotals()
        {
            string folder = NewStart("kansas-w2");
            using (WizardDriver d = new WizardDriver(new SubmitterWizard(Program.ReadRegistration(), folder)))
            {
                // The wizard keeps its errors file, so the page is set up again by hand as it is
                // once the errors are gone.
                State(d).ErrorsHtmlFilePath = null;
                // Setting up the page again with the errors path cleared shows it as the totals
                // view, with lksaveTotals active.
                d.Page.WizSetupPage(Syvetix.WizardControl.NavigationDirection.Next);
                d.FileName = Path.Combine(TestFolders.NewTemp(), "saved.html");
                d.ClickLink("lksaveTotals");
                // The saved copy must match totals.html byte for byte as text.
                Assert.Equal(File.ReadAllText(folder + "totals.html"), File.ReadAllText(d.FileName));
            }
        }
    }
}
