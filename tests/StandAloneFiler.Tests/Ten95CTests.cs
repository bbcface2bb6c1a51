/*
 * Drives the stand-alone filer wizard through copies of 1095-C sample filings and checks how the
 * per-company code rows on the BNCC page reach the e-file, the saved copy and the uploaded return.
 * Start builds each run from a copied sample folder, after setting up a new data directory unless
 * fresh is false, and can edit the copy before the wizard reads it. Row and FillCodes find and
 * fill the rows of the panMultiCompanyNCC panel by company name. NamesAndCodes, EFile,
 * SubmissionID and UploadedReturn read the results back from disk. Tests that start twice with
 * fresh: false keep the first run's data directory, so whatever that run left there is present for
 * the second.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Syvetix.GSUtils;
using Syvetix.StandAloneFiler;
using Syvetix.StandAloneFiler.BNCCUtils;
using Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup;
using Syvetix.WizardPages;
using Xunit;
using GenericSubmit = Syvetix.Submitter.CommonPages.GenericSubmit;
using VerifyContactInfo = Syvetix.Submitter.CommonPages.VerifyContactInfo;

namespace StandAloneFiler.Tests
{
    /// <summary>
    /// 1095-C filings: the Business Name Control page, the save pages and the upload.
    /// </summary>
    public class Ten95CTests
    {
        /// <summary>
        /// Row lookups and expected name=code pairs compare these exact strings, so they must match
        /// the company name text in the sample e-files.
        /// </summary>
        private const string Northwind = "Northwind Widgets Inc";
        private const string Harbor = "Harbor Services LLC";

        /// <summary>
        /// Starts the wizard as Main does on a copy of the sample (changed first by change, if
        /// given), in a new data directory when fresh is true.
        /// </summary>
        private static WizardDriver Start(string sample, out string folder, bool fresh = true, Action<string> change = null)
        {
            if (fresh)
            {
                TestFolders.NewDataDirectory();
            }
            // Each call copies into a new temporary folder, so a second Start gets an unedited
            // copy and overwrites folder.
            folder = TestFolders.CopySample(sample);
            // The edit runs before the wizard is built, so the wizard reads the changed files from
            // its first page on.
            if (change != null)
                change(folder);
            // ReadRegistration reads registration.xml from the current data directory, so edits
            // made to that file between two starts take effect here.
            return new WizardDriver(new SubmitterWizard(Program.ReadRegistration(), folder)) { Answer = DialogResult.Yes };
        }

        private static BNCInputControl Row(WizardDriver d, string company)
        {
            // Single throws when no row, or more than one, carries that company name, so every
            // lookup also asserts that the page shows the company exactly once.
            return d.Find<Panel>("panMultiCompanyNCC").Controls.OfType<BNCInputControl>().Single(c => c.BNCCompanyName == company);
        }

        private static void FillCodes(WizardDriver d)
        {
            // Setting BNCC on the control skips keystroke handling; TypeKeys covers the typed
            // path.
            Row(d, Northwind).BNCC = "NORT";
            Row(d, Harbor).BNCC = "HARB";
        }

        /// <summary>
        /// (name, code after it) for each BusinessName of a 1095-C XML e-file.
        /// </summary>
        private static string[] NamesAndCodes(string xml)
        {
            // XDocument.Parse drops the whitespace between elements, so NextNode is the element
            // after BusinessName; for example a BusinessName holding "X" followed by a code
            // element holding NORT yields "X=NORT". A BusinessName with no element after it makes
            // this throw rather than yield an empty code.
            return XDocument.Parse(xml).Descendants("BusinessName")
                .Select(b => b.Element("BusinessNameLine1Txt").Value + "=" + ((XElement)b.NextNode).Value).ToArray();
        }

        private static string EFile(string folder)
        {
            // Single also asserts that the folder holds exactly one file starting with 1095C_.
            return File.ReadAllText(Directory.GetFiles(folder, "1095C_*").Single());
        }

        [Fact]
        public void UsFilingUploadsEachCompanysCodeAfterItsName()
        {
            string folder;
            using (WizardDriver d = Start("1095c-us", out folder))
            {
                File.WriteAllText(Path.Combine(StandIn.StandInFolder.Sub("Ten95C"), "OriginalSubmissionID.txt"), "EFP0000100001");
                d.Next();
                Assert.IsType<BNCC>(d.Page);
                FillCodes(d);

                d.Next();
                Assert.IsType<VerifyContactInfo>(d.Page);
                Assert.Equal("Pat Example", d.Find<TextBox>("tbName").Text);

                d.Next();
                Assert.IsType<GenericSubmit>(d.Page);
                Assert.Contains(d.Messages, m => m.Contains("verified your employees' SSNs"));
            }

            // The stored submission is found by the SubmissionID read from the output folder's
            // AtlasEFiling.xml.
            string stored = BuiltFilings.SubmissionFolder(SubmissionID(folder));
            Assert.Equal("EFP0000100001", XDocument.Load(Path.Combine(stored, "record.xml")).Root.Element("OriginalSubmissionID").Value);
            Assert.Equal(new[] { Northwind + "=NORT", Harbor + "=HARB" }, NamesAndCodes(UploadedReturn(folder)));
            string log = File.ReadAllText(Path.Combine(StandIn.StandInFolder.Sub("Registration"), "ProductActionLog.log"));
            Assert.Contains("SSNv1095CUserVerified", log);
        }

        private static string SubmissionID(string folder)
        {
            return XDocument.Load(Path.Combine(folder, "AtlasEFiling.xml")).Root.Element("SubmissionID").Value;
        }

        private static string UploadedReturn(string folder)
        {
            int length;
            // return.gz is decompressed to bytes and decoded as UTF-8 before its XML is read.
            return Encoding.UTF8.GetString(Crypto.DecompressToBytes(Path.Combine(BuiltFilings.SubmissionFolder(SubmissionID(folder)), "return.gz"), out length));
        }

        [Fact]
        public void DcPipeFileGetsEachCompanysCodeAfterItsName()
        {
            string folder;
            using (WizardDriver d = Start("1095c-dc", out folder))
            {
                d.Next();
                FillCodes(d);
                d.Next();

                Assert.IsType<SaveEFile>(d.Page);
                // The save link writes its copy to FileName, and the next assertion requires that
                // copy to equal the e-file text.
                d.FileName = Path.Combine(TestFolders.NewTemp(), "copy.txt");
                d.ClickLink("lkSave");
                string efile = EFile(folder);
                Assert.Equal(efile, File.ReadAllText(d.FileName));
                // In the pipe-separated DC file the code is expected as its own field between the
                // company name and BUS.
                Assert.Contains("|" + Northwind + "|NORT|BUS|", efile);
                Assert.Contains("|" + Harbor + "|HARB|BUS|", efile);

                d.Next();
                Assert.IsType<InstructionsWithSubmit>(d.Page);
            }
        }

        /// <summary>
        /// Sends the characters to the box as typed keys.
        /// </summary>
        private static void TypeKeys(TextBox box, string text)
        {
            // Reflection reaches Control's non-public WndProc, so each character passes through
            // the box's own message handling, which assigning Text would bypass. Reading
            // box.Handle creates the window handle if the box has none yet.
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (char c in text)
                wndProc.Invoke(box, new object[] { Message.Create(box.Handle, 0x102, (IntPtr)c, IntPtr.Zero) });
        }

        [Fact]
        public void EmptyOrFiveCharacterCodeIsRefused()
        {
            string folder;
            using (WizardDriver d = Start("1095c-us", out folder))
            {
                d.Next();
                Row(d, Northwind).BNCC = "NORT";
                // With the second company's row still empty, Next is refused: the page stays on
                // BNCC and lbError names that company.
                d.Next();

                Assert.IsType<BNCC>(d.Page);
                Assert.Contains(Harbor, d.Find<Label>("lbError").Text);

                TextBox box = Row(d, Harbor).Controls.OfType<TextBox>().Single();
                // Five lower-case characters are expected to end up as four upper-case ones, so
                // the box itself both limits the length and converts the case.
                TypeKeys(box, "harbo");
                Assert.Equal("HARB", box.Text);

                d.Next();
                Assert.IsType<VerifyContactInfo>(d.Page);
                d.Next();
                Assert.IsType<GenericSubmit>(d.Page);
            }

            string uploaded = UploadedReturn(folder);
            Assert.Equal(new[] { Northwind + "=NORT", Harbor + "=HARB" }, NamesAndCodes(uploaded));
            // Exactly two code elements: the refused Next left no extra code in the return.
            Assert.Equal(2, XDocument.Parse(uploaded).Descendants("BusinessNameControlTxt").Count());
        }

        [Fact]
        public void DcRefusedNextLeavesTheFileAndBackShowsEachCompanyWithItsOneCode()
        {
            string folder, original;
            using (WizardDriver d = Start("1095c-dc", out folder))
            {
                // Captured before any page runs, so the comparison after the refused Next shows
                // that the refusal did not write to the file.
                original = EFile(folder);
                d.Next();
                Row(d, Northwind).BNCC = "ROCK";
                d.Next();
                Assert.IsType<BNCC>(d.Page);
                Assert.Contains(Harbor, d.Find<Label>("lbError").Text);
                Assert.Equal(original, EFile(folder));

                Row(d, Northwind).BNCC = "RCKB";
                Row(d, Harbor).BNCC = "HARB";
                d.Next();
                Assert.IsType<SaveEFile>(d.Page);
                // Back from the save page must rebuild the rows from the current e-file, with one
                // code each.
                d.Back();

                Assert.Equal("RCKB", Row(d, Northwind).BNCC);
                Assert.Equal("HARB", Row(d, Harbor).BNCC);
                // A three-character code is accepted here; in these tests only the empty and the
                // five-character entries were refused.
                Row(d, Harbor).BNCC = "HSL";
                d.Next();
                Assert.IsType<SaveEFile>(d.Page);
            }

            // The name field stays; the code field after it holds the last code typed.
            Assert.Equal(original.Replace("|" + Northwind + "|BUS|", "|RCKB|BUS|").Replace("|" + Harbor + "|BUS|", "|HSL|BUS|"), EFile(folder));
        }

        [Fact]
        public void CodesTypedOnceComeBackOnTheNextStart()
        {
            string folder;
            using (WizardDriver d = Start("1095c-us", out folder))
            {
                d.Next();
                FillCodes(d);
                d.Next();
                Assert.IsType<VerifyContactInfo>(d.Page);
            }

            // A new, uncoded copy of the sample but the same data directory, so the codes shown
            // can only come from what the first run left behind.
            using (WizardDriver d = Start("1095c-us", out folder, fresh: false))
            {
                d.Next();
                Assert.Equal("NORT", Row(d, Northwind).BNCC);
                Assert.Equal("HARB", Row(d, Harbor).BNCC);
            }
        }

        [Fact]
        public void GoingBackShowsEachCompanyOnceWithTheCodeInTheFile()
        {
            string folder;
            using (WizardDriver d = Start("1095c-us", out folder))
            {
                d.Next();
                FillCodes(d);
                d.Next();
                d.Back();

                // Two controls, not four: going back does not add the rows a second time.
                Assert.Equal(2, d.Find<Panel>("panMultiCompanyNCC").Controls.Count);
                Assert.Equal("NORT", Row(d, Northwind).BNCC);
                Row(d, Harbor).BNCC = "HSL";
                d.Next();

                // The file is read while the wizard is still open, right after the Next that
                // writes it.
                Assert.Equal(new[] { Northwind + "=NORT", Harbor + "=HSL" }, NamesAndCodes(EFile(folder)));
            }
        }

        /// <summary>
        /// A 1095-C of a state that the Ten95 kits don't read goes through the old kit, whose
        /// e-file names its companies in irs:BusinessNameLine1.
        /// </summary>
        [Theory]
        [InlineData("US-MA", typeof(SaveEFile))]
        [InlineData("US-CA", typeof(SaveEFileWithManifest))]
        public void OtherStatesUseTheOldKitAndGoToTheirSavePage(string jurisdiction, Type savePage)
        {
            string folder;
            // The jurisdiction edit moves the filing away from the Ten95 kits. The tag edits give
            // the names of the old kit's e-file: "BusinessNameLine1Txt" becomes
            // "irs:BusinessNameLine1", and "BusinessName>" becomes "irs:BusinessName>", which
            // catches both the opening and the closing tag but not the already renamed
            // "BusinessNameLine1>".
            Action<string> toOldKit = dir =>
            {
                string atlas = Path.Combine(dir, "AtlasEFiling.xml");
                File.WriteAllText(atlas, File.ReadAllText(atlas).Replace("<Jurisdiction>US<", "<Jurisdiction>" + jurisdiction + "<"));
                string efile = Directory.GetFiles(dir, "1095C_*").Single();
                File.WriteAllText(efile, File.ReadAllText(efile).Replace("BusinessNameLine1Txt", "irs:BusinessNameLine1").Replace("BusinessName>", "irs:BusinessName>"));
            };
            using (WizardDriver d = Start("1095c-us", out folder, change: toOldKit))
            {
                string file = Directory.GetFiles(folder, "1095C_*").Single();
                d.Next();
                Panel rows = d.Find<Panel>("panMultiCompanyNCC");
                // Rows here are plain Panels holding a Label and a TextBox rather than
                // BNCInputControl, so Row can't find them, and they are checked in file order.
                Assert.Equal(new[] { Northwind, Harbor }, rows.Controls.Cast<Panel>().Select(p => p.Controls.OfType<Label>().Single().Text));
                rows.Controls[0].Controls.OfType<TextBox>().Single().Text = "NORT";
                rows.Controls[1].Controls.OfType<TextBox>().Single().Text = "HARB";
                d.Next();

                Assert.IsType(savePage, d.Page);
                string efile = File.ReadAllText(file);
                // The company name is used unescaped inside the regex, so it must contain no
                // metacharacters. The code element must come right after the closing
                // irs:BusinessName and before EmployerEIN, with only whitespace between them.
                Assert.Matches(Northwind + @"</irs:BusinessNameLine1>\s*</irs:BusinessName>\s*<irs:BusinessNameControlTxt>NORT</irs:BusinessNameControlTxt>\s*<EmployerEIN>", efile);
                Assert.Matches(Harbor + @"</irs:BusinessNameLine1>\s*</irs:BusinessName>\s*<irs:BusinessNameControlTxt>HARB</irs:BusinessNameControlTxt>\s*<EmployerEIN>", efile);

                d.Next();
                Assert.IsType<InstructionsWithSubmit>(d.Page);
            }
        }

        [Fact]
        public void CodeAlreadyInTheEFileIsShownAndReplacedWithAmpersandEscaped()
        {
            // Hand-built input with newlines and indentation inside BusinessName: the first
            // company already has a code containing an escaped ampersand, and the second has none.
            string xml = "<R><G><BusinessName>\n  <BusinessNameLine1Txt>" + Northwind + "</BusinessNameLine1Txt>\n</BusinessName>\n<BusinessNameControlTxt>N&amp;W</BusinessNameControlTxt></G>"
                + "<G><BusinessName>\n  <BusinessNameLine1Txt>" + Harbor + "</BusinessNameLine1Txt>\n</BusinessName></G></R>";
            // Only Type and Jurisdiction are set on the filing, and no wizard is involved.
            IMultiCompanySetupKit kit = MultiCompanySetupKitFactory.GetMultiCompanySetupKit(new Syvetix.AtlasEFiling { Type = "1095-C", Jurisdiction = "US-NJ" });
            Panel panel = new Panel();
            // The reader's controls are moved into a Panel because the writer takes a panel.
            panel.Controls.AddRange(kit.MakeReader().ReadInputXML(xml).Controls.ToArray());

            BNCInputControl[] rows = panel.Controls.OfType<BNCInputControl>().ToArray();
            Assert.Equal(new[] { Northwind, Harbor }, rows.Select(r => r.BNCCompanyName));
            // The row shows the unescaped text.
            Assert.Equal("N&W", rows[0].BNCC);

            rows[0].BNCC = "A&B";
            rows[1].BNCC = "HARB";
            // For NamesAndCodes to parse the output and return A&B, the writer must escape the
            // ampersand. The second company must also gain a new code element right after its
            // name.
            string written = kit.MakeWriter().ProcessXML(panel, xml).OutputXML;

            Assert.Equal(new[] { Northwind + "=A&B", Harbor + "=HARB" }, NamesAndCodes(written));
        }

        [Fact]
        public void AnotherAccountsStoredCodeFillsOnlyAnEmptyRow()
        {
            string folder;
            using (WizardDriver d = Start("1095c-us", out folder))
            {
                d.Next();
                FillCodes(d);
                d.Next();
            }

            // Another account opens a filing whose e-file already has Northwind's code.
            string registration = Path.Combine(GeneralProperties.GSCDataDirectory, "registration.xml");
            // Changing TheirID in the shared registration makes the next Start read a different
            // account.
            File.WriteAllText(registration, File.ReadAllText(registration).Replace("<TheirID>123456789<", "<TheirID>555000111<"));
            Action<string> northwindCoded = dir =>
            {
                string efile = Directory.GetFiles(dir, "1095C_*").Single();
                // Inserts a code between the first company's BusinessName and its EmployerEIN. The
                // match needs the sample's exact newline and six-space indent, or nothing changes.
                File.WriteAllText(efile, File.ReadAllText(efile).Replace("</BusinessName>\n      <EmployerEIN>123456789<", "</BusinessName>\n      <BusinessNameControlTxt>NWID</BusinessNameControlTxt>\n      <EmployerEIN>123456789<"));
            };
            using (WizardDriver d = Start("1095c-us", out folder, fresh: false, change: northwindCoded))
            {
                d.Next();
                // The code already in the e-file wins over the stored one, while the row that is
                // empty in the file is filled from the store.
                Assert.Equal("NWID", Row(d, Northwind).BNCC);
                Assert.Equal("HARB", Row(d, Harbor).BNCC);
            }
        }
    }
}
