/*
 * Hosts a wizard control in a Windows Forms dialog to submit an electronic filing, and writes the
 * HTML totals and messages pages the wizard shows. Each of the three constructors builds a
 * SubmitterWizardFactory from its inputs and passes it to the wizard control's Init. The first two
 * also subscribe to the wizard state's completion event, which the form re-raises through its own
 * SubmissionCompleteEvent. The output-directory constructor reads AtlasEFiling.xml and
 * BuildResult.xml, copies the detail file to an Excel file, writes any missing HTML pages, picks
 * mail or non-mail submission options from a cached web-service list, and sums wage totals before
 * creating the factory. When the wizard quits, the filing info is saved in binary form into its
 * output directory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Syvetix.EFP;
using Syvetix.Registration;
using Syvetix.WizardControl;
using Syvetix.GSUtils;
using Syvetix.EFP.EFPCommon.EFPWebServiceSpace;
using static Syvetix.EFP.EFPCore;
using Syvetix.EFP.EFPCommon;
using System.Runtime.Serialization.Formatters.Binary;

namespace Syvetix.StandAloneFiler
{
    public partial class SubmitterWizard : Form
    {
        /// <summary>
        /// Set by every constructor; GetSubmissionStatus and GetFinishedState read it, so they can
        /// only be called on a fully constructed form.
        /// </summary>
        private SubmitterWizardFactory submitterWizardFactory = null;
        /// <summary>
        /// Set only by the FilingInfo constructor and null for the other two, so the Load caption
        /// and the save on quit do nothing for those paths.
        /// </summary>
        private FilingInfo filingInfo;
        /// <summary>
        /// Caption override; the Load handler applies it only when filingInfo is set, so it has
        /// effect only through the first constructor.
        /// </summary>
        private string title;
        private Syvetix.WizardControl.WizardControl wizardControl;
        private System.ComponentModel.Container components = null;
        public static GSUtils.GeneralProperties.ThemeInfo ti;
        public void LookLikeDynamics2013()
        {
            wizardControl.LookLikeDynamics2013();
        }
        public void LookLikeCmicRed()
        {
            wizardControl.LookLikeCmicRed();
        }

        /// <summary>
        /// Backing delegate for the explicit event accessors; both OnSubmissionComplete and
        /// state_SubmissionCompleteEvent invoke this same field.
        /// </summary>
        SubmissionCompleteDelegate submissionCompleteEvent;
        public event SubmissionCompleteDelegate SubmissionCompleteEvent
        {
            add { this.submissionCompleteEvent += value; }
            remove { this.submissionCompleteEvent -= value; }
        }

        /// <summary>
        /// Raises the completion event with the given result; does nothing when no handler is
        /// attached.
        /// </summary>
        public void OnSubmissionComplete(bool success)
        {
            if (submissionCompleteEvent != null)
                submissionCompleteEvent.Invoke(success);
        }

        /// <summary>
        /// Applies the global theme to the wizard control, which InitializeComponent must already
        /// have created. A null ThumbnailLocation keeps the control's own thumbnail, an empty one
        /// removes it, and any other value is loaded from that file. Load failures are only logged,
        /// so the wizard still opens with whatever image it had.
        /// </summary>
        public void SetUpVisuals()
        {
            this.wizardControl.LookLikeLongHornAbout();
            // Changes the process-wide current directory, so relative theme image paths below
            // resolve against GSCCorePath; this also affects any later relative path in the
            // process.
            System.IO.Directory.SetCurrentDirectory(GSUtils.GeneralProperties.GSCCorePath);
            if (GSUtils.GeneralProperties.GlobalThemeInfo.ThumbnailLocation != null)
            {
                if (GSUtils.GeneralProperties.GlobalThemeInfo.ThumbnailLocation == string.Empty)
                {
                    this.wizardControl.DefaultThumbnail = null;
                }
                else
                {
                    try
                    {
                        this.wizardControl.DefaultThumbnail = new System.Drawing.Bitmap(System.Drawing.Image.FromFile(GSUtils.GeneralProperties.GlobalThemeInfo.ThumbnailLocation));
                    }
                    catch (Exception e)
                    {
                        Logger.WriteToLog(e, "Error while setting the submittce wizard's thumbnail.");
                    }
                }
            }
            // The background image and the split colours are applied together: if the file fails
            // to load, the colours stay as they were, because the exception skips their
            // assignments.
            if (GSUtils.GeneralProperties.GlobalThemeInfo.BackgroundImage != null && GSUtils.GeneralProperties.GlobalThemeInfo.BackgroundImage != string.Empty)
            {
                try
                {
                    this.wizardControl.DefaultTopImage = new System.Drawing.Bitmap(System.Drawing.Image.FromFile(GSUtils.GeneralProperties.GlobalThemeInfo.BackgroundImage));
                    this.wizardControl.DefaultSplitTopColor = Color.White;
                    this.wizardControl.DefaultSplitBottomColor = Color.Black;
                    this.wizardControl.DefaultSplitFadeColor = Color.Empty;
                }
                catch (Exception e)
                {
                    Logger.WriteToLog(e, "Error while setting the submitter wizard's background image.");
                }
            }

            // Built from the executable's folder, not the current directory set above, so help
            // still resolves after that change.
            this.wizardControl.HelpPath = Path.GetDirectoryName(Application.ExecutablePath) + "\\Help Files";
        }


        /// <summary>
        /// Constructor. Starts the wizard for the given filing and registration information.
        /// </summary>
        public SubmitterWizard(FilingInfo fi, RegistrationInfo ri, string title = null)
        {
            InitializeComponent();
           

            // The factory is created before Init, and the wizard state used on the next line is
            // taken from it, so the completion subscription must follow Init.
            this.submitterWizardFactory = new SubmitterWizardFactory(fi, ri);
            this.wizardControl.Init(submitterWizardFactory);
            ((SubmitterWizardState)wizardControl.WizardFactory.GetState()).SubmissionCompleteEvent += new SubmissionCompleteDelegate(this.state_SubmissionCompleteEvent);
            this.title = title;

            SetUpVisuals();
            // Stored after the visuals are set; the Load and quit handlers read it later.
            this.filingInfo = fi;
        }

        /// <summary>
        /// Builds the wizard from files an earlier build left in outputDirectory. Both serialized
        /// files must exist, or it throws before InitializeComponent runs, so no controls are
        /// created on failure.
        /// </summary>
        public SubmitterWizard(RegistrationInfo regInfo, string outputDirectory)
        {


            string atlasEFilingFile = Path.Combine(outputDirectory, "AtlasEFiling.xml");
            if (!File.Exists(atlasEFilingFile))
                throw new Exception(string.Format("Attempting to start the SubmitterWizard from an EFPBuilder path (new) and there is no serialized AtlasEFiling.xml file in the output directory.  {0}", atlasEFilingFile));

            AtlasEFiling atlasEFiling = null;
            XmlSerializer serializer = new XmlSerializer(typeof(AtlasEFiling));
            using (FileStream fs = new FileStream(atlasEFilingFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                atlasEFiling = (AtlasEFiling)serializer.Deserialize(fs);
            }

            string buildResultFile = Path.Combine(outputDirectory, "BuildResult.xml");
            if (!File.Exists(buildResultFile))
                throw new Exception(string.Format("Attempting to start the SubmitterWizard from an EFPBuilder path (new) and there is no serialized BuildResult.xml file in the output directory.  {0}", buildResultFile));

            BuildResult buildResult = null;
            XmlSerializer buildResultSerializer = new XmlSerializer(typeof(BuildResult));
            using (FileStream buildResultStream = new FileStream(buildResultFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                buildResult = (BuildResult)buildResultSerializer.Deserialize(buildResultStream);
            }

            //figure out our file names from buildResult.Files
            string fileName = null;
            // Primary file choice: the first file flagged IsPrimary, otherwise the first that is
            // not a DetailFile. If none qualify, fileName stays null and every option below gets
            // SpecID 0.
            EFP.EFile eFile = buildResult.Files.Where(f => f.IsPrimary).FirstOrDefault();
            if (eFile == null)
                eFile = buildResult.Files.Where(f => f.FileType != "DetailFile").FirstOrDefault();

            if (eFile != null)
                fileName = Path.Combine(outputDirectory, eFile.FileName);

            // The Excel output always has this fixed name; it is produced by copying the build's
            // detail file, not by converting it.
            string excelFileName = Path.Combine(outputDirectory, "Excel Output.xls");
            EFP.EFile ef = buildResult.Files.Where(f => f.FileType == "DetailFile").FirstOrDefault();
            if (ef != null)
            {
                string efFileName = Path.Combine(outputDirectory, ef.FileName);
                if (!File.Exists(efFileName))
                {
                    Logger.WriteToLog(string.Format("Attempting to start the SubmitterWizard from an EFPBuilder path (new) and the detail file that BuildResult said existed is missing.  There will be no Excel output.  File - {0}", efFileName));
                }
                else
                {

                    // File.Copy without overwrite throws if the target exists, so the old copy is
                    // deleted first. Errors from both the delete and the copy are swallowed, so a
                    // locked file can leave the old output or none at all.
                    if (File.Exists(excelFileName))
                    {
                        try
                        {
                            File.Delete(excelFileName);
                        }
                        catch { }
                    }

                    try
                    {
                        File.Copy(efFileName, excelFileName);
                    }
                    catch
                    { }
                }
            }

            // Written only when absent; an existing totals page is reused as it stands.
            string totalsHtmlFile = Path.Combine(outputDirectory, "totals.html");
            if (!File.Exists(totalsHtmlFile))
            {
                WriteTotalsHtmlFile(atlasEFiling.FriendlyDisplayName, totalsHtmlFile, buildResult.Totals);
            }

            // A messages page is tied to Error-severity entries: with warnings only,
            // messagesHtmlFile stays null. When it is written, it lists both the errors and the
            // warnings.
            string messagesHtmlFile = null;
            if (buildResult.Errors.Where(e => e.Severity == EFPErrorSeverity.Error).Count() > 0)
            {
                messagesHtmlFile = Path.Combine(outputDirectory, "messages.html");
                if (!File.Exists(messagesHtmlFile))
                {
                    WriteMessagesFile(messagesHtmlFile, buildResult.Errors);
                }
            }

            List<EFileOption> options = new List<EFileOption>();
            List<TransmittalFormInfo> transmittals = new List<TransmittalFormInfo>();

            // Kept only on the mail path; the non-mail branch sets it back to null before it
            // reaches the factory.
            string mediaLabelFile = Path.Combine(outputDirectory, "MediaLabel.txt");
            // A mailed filing with no media entry (none for its ID, or a Wireless one) takes the
            // non-mail path below.
            MediaFilingSubmissionInfo mfsi = atlasEFiling.DefaultSubmissionMethod != "SNAILMAIL" ? null : SubmitterWizard.EFPMediaFilingSubmissionInfo.Where(m => m.AtlasEFilingID == atlasEFiling.AtlasID && atlasEFiling.SubmissionType != SubmissionType.Wireless).FirstOrDefault();
            if (mfsi != null)
            {

                if (mfsi.RequiredFileMedia == "CD or Diskette")
                {
                    EFileOption diskOption = new EFileOption();
                    diskOption.Format = "Diskette";
                    diskOption.SpecID = eFile == null ? 0 : eFile.SpecID;
                    diskOption.JurisdictionAbbr = atlasEFiling.CrmJurisdiction;
                    diskOption.TaxType = atlasEFiling.CrmMagMediaType;
                    diskOption.SubType = atlasEFiling.CrmSubType;
                    diskOption.AgencyInfo = new AgencyInfo();
                    diskOption.AgencyInfo.Name = mfsi.AddressLabelLine1;
                    diskOption.AgencyInfo.Address1 = mfsi.AddressLabelLine2;
                    diskOption.AgencyInfo.Address2 = mfsi.AddressLabelLine3;
                    diskOption.AgencyInfo.Address3 = mfsi.AddressLabelLine4;
                    diskOption.AgencyInfo.Address4 = mfsi.AddressLabelLine5;
                    options.Add(diskOption);
                }

                EFileOption otherOption = new EFileOption();
                otherOption.Format = "CD";
                otherOption.SpecID = eFile == null ? 0 : eFile.SpecID;
                otherOption.JurisdictionAbbr = atlasEFiling.CrmJurisdiction;
                otherOption.TaxType = atlasEFiling.CrmMagMediaType;
                otherOption.SubType = atlasEFiling.CrmSubType;
                otherOption.AgencyInfo = new AgencyInfo();
                otherOption.AgencyInfo.Name = mfsi.AddressLabelLine1;
                otherOption.AgencyInfo.Address1 = mfsi.AddressLabelLine2;
                otherOption.AgencyInfo.Address2 = mfsi.AddressLabelLine3;
                otherOption.AgencyInfo.Address3 = mfsi.AddressLabelLine4;
                otherOption.AgencyInfo.Address4 = mfsi.AddressLabelLine5;
                options.Add(otherOption);

                // The two additional forms are checked independently, so zero, one or two
                // transmittals result, in form 1 then form 2 order.
                if (mfsi.RequiredAdditionalForm1Name != null)
                {
                    transmittals.Add(new TransmittalFormInfo(mfsi.RequiredAdditionalForm1Name, mfsi.RequiredAdditionalForm1Instructions, mfsi.RequiredAdditionalForm1Link));
                }

                if (mfsi.RequiredAdditionalForm2Name != null)
                {
                    transmittals.Add(new TransmittalFormInfo(mfsi.RequiredAdditionalForm2Name, mfsi.RequiredAdditionalForm2Instructions, mfsi.RequiredAdditionalForm2Link));
                }

                // The StreamWriter creates or overwrites MediaLabel.txt. Null label lines are
                // skipped rather than written blank, and each written line has its @@ placeholders
                // filled from the build's submission parameters.
                using (System.IO.StreamWriter stw = new System.IO.StreamWriter(mediaLabelFile))
                {
                    if (mfsi.LabelLine1 != null)
                        stw.WriteLine(ReplaceVarsWithParameters(mfsi.LabelLine1, buildResult.SubmissionParameters));
                    if (mfsi.LabelLine2 != null)
                        stw.WriteLine(ReplaceVarsWithParameters(mfsi.LabelLine2, buildResult.SubmissionParameters));
                    if (mfsi.LabelLine3 != null)
                        stw.WriteLine(ReplaceVarsWithParameters(mfsi.LabelLine3, buildResult.SubmissionParameters));
                    if (mfsi.LabelLine4 != null)
                        stw.WriteLine(ReplaceVarsWithParameters(mfsi.LabelLine4, buildResult.SubmissionParameters));
                    if (mfsi.LabelLine5 != null)
                        stw.WriteLine(ReplaceVarsWithParameters(mfsi.LabelLine5, buildResult.SubmissionParameters));
                    if (mfsi.LabelLine6 != null)
                        stw.WriteLine(ReplaceVarsWithParameters(mfsi.LabelLine6, buildResult.SubmissionParameters));
                    if (mfsi.LabelLine7 != null)
                        stw.WriteLine(ReplaceVarsWithParameters(mfsi.LabelLine7, buildResult.SubmissionParameters));
                    if (mfsi.LabelLine8 != null)
                        stw.WriteLine(ReplaceVarsWithParameters(mfsi.LabelLine8, buildResult.SubmissionParameters));
                    if (mfsi.LabelLine9 != null)
                        stw.WriteLine(ReplaceVarsWithParameters(mfsi.LabelLine9, buildResult.SubmissionParameters));
                    if (mfsi.LabelLine10 != null)
                        stw.WriteLine(ReplaceVarsWithParameters(mfsi.LabelLine10, buildResult.SubmissionParameters));
                }


            }
            else
            {
                // Non-mail path: a single option named after the agency with SpecID -99 and format
                // "PTS Submitter", and no media label file.
                EFileOption option = new EFileOption();
                option.AgencyInfo = new AgencyInfo();
                option.AgencyInfo.Name = atlasEFiling.AgencyName;
                option.SpecID = -99;
                option.JurisdictionAbbr = atlasEFiling.CrmJurisdiction;
                option.TaxType = atlasEFiling.CrmMagMediaType;
                option.SubType = atlasEFiling.CrmSubType;
                option.Format = "PTS Submitter";
                option.Instructions1 = "It doesnt matter, we get the instructions from an atlas call later on like a smart person.";
                options.Add(option);

                mediaLabelFile = null;
            }

            // Adds up NumericValue, cast to int, for the listed wage total types only. For
            // example, OverallWages 1500, TotalOfAllQrtrWagesPaid 2000 and a non-wage total of 50
            // give 3500.
            int fileWageCount = 0;
            foreach (EFPTotal t in buildResult.Totals)
            {
                if (t.TypeOfTotal == TotalType.OverallWages ||
                    t.TypeOfTotal == TotalType.RI_TotalOfAllQrtrWagesPaid||
                    t.TypeOfTotal == TotalType.MA_TotalOfAllUCWages ||
                    t.TypeOfTotal == TotalType.MI_TotalOfAllQrtrWagesPaid ||
                    t.TypeOfTotal == TotalType.MS_TotalofAllPayRecordWages ||
                    t.TypeOfTotal == TotalType.MN_TotalOfAllQrtrWagesPaid ||
                    t.TypeOfTotal == TotalType.KS_TotalOfAllGrossWagesPaid ||
                    t.TypeOfTotal == TotalType.IL_GrandTotalOfUnemployment_Plus_Medicare_Plus_IL_Tax ||
                    t.TypeOfTotal == TotalType.HI_TotalUI_And_TDI_WagesPaid ||
                    t.TypeOfTotal == TotalType.VA_TotalOfAllQuartersWages ||
                    t.TypeOfTotal == TotalType.TotalOfAllQrtrWagesPaid)
                    fileWageCount += (int)t.NumericValue;
            }


            // Controls are created only after all the file work above, which the factory needs in
            // full.
            this.InitializeComponent();

            // messagesHtmlFile and mediaLabelFile may be null here, and fileName is null when no
            // suitable file was found.
            submitterWizardFactory = new SubmitterWizardFactory(atlasEFiling, regInfo, outputDirectory, fileName, totalsHtmlFile, messagesHtmlFile, mediaLabelFile, options.ToArray(), fileWageCount, transmittals);
            this.wizardControl.Init(this.submitterWizardFactory);
            ((SubmitterWizardState)wizardControl.WizardFactory.GetState()).SubmissionCompleteEvent += new SubmissionCompleteDelegate(this.state_SubmissionCompleteEvent);
            SetUpVisuals();

        }

        /// <summary>
        /// Handles the wizard state's completion and passes the result on to this form's
        /// subscribers.
        /// </summary>
        private void state_SubmissionCompleteEvent(bool success)
        {
            if (submissionCompleteEvent != null)
                submissionCompleteEvent.Invoke(success);
        }

        private string ReplaceVarsWithParameters(string inputString, List<SubmissionParameter> parameters)
        {
            if (inputString == null)
                return inputString;

            foreach (Match m in Regex.Matches(inputString, "@@\\w+"))
            {
                SubmissionParameter sp = parameters.Where(p => p.Name == m.Value.Replace("@@", "")).FirstOrDefault();
                if (sp != null && sp.Value != null)
                    inputString = inputString.Replace(m.Value, sp.Value.ToString());
            }

            return inputString;
        }

        /// <summary>
        /// Builds the wizard from explicit filing values. Unlike the other constructors it fixes an
        /// 800 by 700 sizable window, sets AllowQuit to false, uses the Dynamics 2013 look, and
        /// does not subscribe to the completion event. Its theme setup repeats SetUpVisuals except
        /// for the LongHornAbout look.
        /// </summary>
        public SubmitterWizard(string type, string jur, DateTime repDate, RegistrationInfo ri,
            string dataDir, string submissionType, int atlasID, string returnName, string agencyName)
        {
            InitializeComponent();

            this.SetClientSizeCore(800, 700);
            this.FormBorderStyle = FormBorderStyle.Sizable;

            this.submitterWizardFactory = new SubmitterWizardFactory(type,
                jur, dataDir, ri, repDate, submissionType, atlasID, returnName, agencyName);
            this.wizardControl.Init(submitterWizardFactory);
            wizardControl.LookLikeDynamics2013();
            this.wizardControl.AllowQuit = false;

            System.IO.Directory.SetCurrentDirectory(GSUtils.GeneralProperties.GSCCorePath);
            if (GSUtils.GeneralProperties.GlobalThemeInfo.ThumbnailLocation != null)
            {
                if (GSUtils.GeneralProperties.GlobalThemeInfo.ThumbnailLocation == string.Empty)
                {
                    this.wizardControl.DefaultThumbnail = null;
                }
                else
                {
                    try
                    {
                        this.wizardControl.DefaultThumbnail = new System.Drawing.Bitmap(System.Drawing.Image.FromFile(GSUtils.GeneralProperties.GlobalThemeInfo.ThumbnailLocation));
                    }
                    catch (Exception e)
                    {
                        Logger.WriteToLog(e, "Error while setting the submittce wizard's thumbnail.");
                    }
                }
            }
            if (GSUtils.GeneralProperties.GlobalThemeInfo.BackgroundImage != null && GSUtils.GeneralProperties.GlobalThemeInfo.BackgroundImage != string.Empty)
            {
                try
                {
                    this.wizardControl.DefaultTopImage = new System.Drawing.Bitmap(System.Drawing.Image.FromFile(GSUtils.GeneralProperties.GlobalThemeInfo.BackgroundImage));
                    this.wizardControl.DefaultSplitTopColor = Color.White;
                    this.wizardControl.DefaultSplitBottomColor = Color.Black;
                    this.wizardControl.DefaultSplitFadeColor = Color.Empty;
                }
                catch (Exception e)
                {
                    Logger.WriteToLog(e, "Error while setting the submitter wizard's background image.");
                }
            }

            this.wizardControl.HelpPath = Path.GetDirectoryName(Application.ExecutablePath) + "\\Help Files";
        }

        /// <summary>
        /// Disposes the designer component container when disposing managed resources, then defers
        /// to the Form base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Result comes from the factory; valid only once a constructor has set it.
        /// </summary>
        public bool GetSubmissionStatus()
        {
            return submitterWizardFactory.GetSubmissionStatus();
        }

        /// <summary>
        /// Reports, via the factory, whether the wizard's finish was clicked.
        /// </summary>
        public bool GetFinishedState()
        {
            return submitterWizardFactory.GetClickedFinishedStatus();
        }

        /// <summary>
        /// Runs when the wizard quits. When filingInfo exists and has a non-blank EFileID, it is
        /// written with BinaryFormatter to fi.dat, replacing any earlier one. The path is built by
        /// plain concatenation, so OutputDirectory must end in a separator for the file to land
        /// inside it. Save failures are logged, and the form closes in every case.
        /// </summary>
        private void wc_OnWizardQuit(object sender, Syvetix.WizardControl.WizardButton lastbutton)
        {

            if (this.filingInfo != null && this.filingInfo.EFileID != null && this.filingInfo.EFileID.Trim().Length > 0)
            {
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    using (FileStream fs = new FileStream(this.filingInfo.OutputDirectory + "fi.dat", FileMode.Create))
                    {
                        formatter.Serialize(fs, this.filingInfo);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(string.Format("Unable to save history information for: {0}.", this.filingInfo.OutputDirectory), ex);
                }
            }

            this.Close();
        }

        /// <summary>
        /// Sets the caption from the tax type, or from title when one was given; forms built
        /// without a FilingInfo keep their designer caption.
        /// </summary>
        private void SubmitterWizard_Load(object sender, EventArgs e)
        {
            if (this.filingInfo != null)
            {
                this.Text = string.Format("{0} - Submission Wizard", this.filingInfo.FullTaxType);
                if (title != null)
                    this.Text = title;
            }
        }

        /// <summary>
        /// Process-wide cache shared by all instances: the web service is called on first access
        /// and again only while the result is null.
        /// </summary>
        static MediaFilingSubmissionInfo[] _mediaFilingSubmissionInfo = null;
        public static MediaFilingSubmissionInfo[] EFPMediaFilingSubmissionInfo
        {
            get
            {
                if (_mediaFilingSubmissionInfo == null)
                {
                    _mediaFilingSubmissionInfo = EFPWebService.Client.GetMediaFilingSubmissionInfo();
                }
                return _mediaFilingSubmissionInfo;
            }
        }

        #region Totals and Messages

        /// <summary>
        /// Writes the totals page. A total whose name starts with "[" belongs to the company named
        /// between the brackets, and all others are overall totals. Company names are kept in
        /// first-seen order without duplicates, for example "[East] Wages" belongs to East. A table
        /// of contents and its anchors appear only when there are two or more companies. An empty
        /// list writes the filing name and a "no totals" sentence.
        /// </summary>
        public static void WriteTotalsHtmlFile(string filingName, string totalsHtmlFilePath, List<EFPTotal> totals)
        {
            using (XmlTextWriter xtw = new XmlTextWriter(totalsHtmlFilePath, System.Text.Encoding.ASCII))
            {
                xtw.WriteStartElement("html");
                xtw.WriteStartElement("head");
                xtw.WriteStartElement("style");
                xtw.WriteAttributeString("type", "text/css");
                xtw.WriteString(@"body { background-color: #FFFFFF; }
body, table { font-family: Times New Roman; font-size: 12px; }
a:link, a:visited { color: #0000FF; }
table { border-collapse: collapse; margin-left: 20px; border: 1px solid #CCCCCC; }
td { padding: 2px 5px; }
.tr1 { background-color: #D7E6FE; text-align: right; }
.tr2 { text-align: right; }
.indent { margin-left: 20px; }
.header { background-color: #DDDDDD; padding: 1px 5px; margin: 5px 0px; font-size: 1.5em; font-weight: bold; }");
                xtw.WriteEndElement();
                xtw.WriteEndElement();
                xtw.WriteStartElement("body");

                List<EFPTotal> overallTotals = totals.Where(t => !t.TotalName.StartsWith("[")).ToList();
                List<EFPTotal> companyTotals = totals.Where(t => t.TotalName.StartsWith("[")).ToList();

                List<string> companyNames = new List<string>();
                foreach (EFPTotal ct in companyTotals)
                {
                    // Takes the text between the leading "[" and the first "]" as the company
                    // name.
                    string companyName = ct.TotalName.Substring(1, ct.TotalName.IndexOf(']') - 1);
                    if (!companyNames.Contains(companyName))
                        companyNames.Add(companyName);
                }

                bool includeTOC = false;
                if (companyNames.Count > 1)
                    includeTOC = true;

                xtw.WriteElementString("h3", filingName);
                if (overallTotals.Count > 0)
                    WriteOverallTotals(xtw, overallTotals, includeTOC);

                if (includeTOC)
                    WriteTOC(xtw, companyNames);

                foreach (string companyName in companyNames)
                {
                    // Selects by the full "[name]" prefix including the closing bracket, so "East"
                    // does not pick up totals of "Eastern".
                    List<EFPTotal> tots = companyTotals.Where(t => t.TotalName.StartsWith(string.Format("[{0}]", companyName))).ToList();
                    WriteCompanyTotals(xtw, tots, companyName, includeTOC);
                }

                if (totals.Count == 0)
                    xtw.WriteString("No totals were found in your electronic file.");

                xtw.WriteEndElement();
                xtw.WriteEndElement();
                xtw.Close();
            }
        }

        /// <summary>
        /// Writes the overall section. With a table of contents, the intro links to the ctotals0
        /// anchor that WriteTOC creates. The table itself reuses WriteCompanyTotals without
        /// anchors.
        /// </summary>
        private static void WriteOverallTotals(XmlTextWriter xtw, List<EFPTotal> totals, bool toc)
        {
            if (toc)
            {
                xtw.WriteString("The table below represents the overall totals found within your electronic file.  A breakdown of the totals by company can be found in the ");
                xtw.WriteStartElement("a");
                xtw.WriteAttributeString("href", "#ctotals0");
                xtw.WriteString("Company Totals");
                xtw.WriteEndElement();
                xtw.WriteString(" section.");
            }

            WriteCompanyTotals(xtw, totals, "Overall Totals", false);
        }

        /// <summary>
        /// Writes one heading and one table of totals. "Overall Totals" gets an h4 heading, and
        /// companies get h3. With href, the heading becomes an anchor named by CleanCompanyName,
        /// matching the table-of-contents links, and a back link follows the table. Rows alternate
        /// tr1 and tr2 starting with tr1, and each has an empty middle cell.
        /// </summary>
        private static void WriteCompanyTotals(XmlTextWriter xtw, List<EFPTotal> totals, string companyName, bool href)
        {
            string h = companyName == "Overall Totals" ? "h4" : "h3";
            xtw.WriteStartElement(h);
            if (href)
            {
                xtw.WriteStartElement("a");
                xtw.WriteAttributeString("name", CleanCompanyName(companyName));
                xtw.WriteString(companyName);
                xtw.WriteEndElement();
            }
            else
            {
                xtw.WriteString(companyName);
            }
            xtw.WriteEndElement();

            xtw.WriteStartElement("table");

            string trClass = null;
            int row = 0;
            foreach (EFPTotal total in totals)
            {
                string totalName = total.TotalName;
                if (companyName != "Overall Totals")
                    totalName = total.TotalName.Substring(companyName.Length + 3);

                xtw.WriteStartElement("tr");
                trClass = row % 2 == 0 ? "tr1" : "tr2";
                xtw.WriteAttributeString("class", trClass);
                xtw.WriteElementString("td", totalName);
                xtw.WriteElementString("td", "");
                xtw.WriteElementString("td", total.FormattedString);
                xtw.WriteEndElement();
                row++;
            }
            xtw.WriteEndElement();

            if (href)
            {
                xtw.WriteStartElement("p");
                xtw.WriteStartElement("a");
                xtw.WriteAttributeString("href", "#ctotals0");
                xtw.WriteString("Back to Company Totals");
                xtw.WriteEndElement();
                xtw.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the ctotals0 anchor that the intro and back links target, followed by one list
        /// link per company, using the same cleaned anchor names as the headings.
        /// </summary>
        private static void WriteTOC(XmlTextWriter xtw, List<string> companyNames)
        {
            xtw.WriteStartElement("h3");
            xtw.WriteStartElement("a");
            xtw.WriteAttributeString("name", "ctotals0");
            xtw.WriteString("Company Totals");
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            xtw.WriteStartElement("ul");
            foreach (string compName in companyNames)
            {
                xtw.WriteStartElement("li");
                xtw.WriteStartElement("a");
                xtw.WriteAttributeString("href", "#" + CleanCompanyName(compName));
                xtw.WriteString(compName);
                xtw.WriteEndElement();
                xtw.WriteEndElement();
            }
            xtw.WriteEndElement();
        }

        /// <summary>
        /// Keeps only letters and digits, so "A &amp; B, Inc." becomes "ABInc"; names that differ
        /// only in punctuation share one anchor.
        /// </summary>
        private static string CleanCompanyName(string company)
        {
            string clean = string.Empty;
            foreach (char c in company)
            {
                if (!Char.IsLetterOrDigit(c))
                    continue;
                clean += c;
            }
            return clean;
        }

        /// <summary>
        /// Writes the messages page. An empty list produces only an empty body. Any exception is
        /// logged and then thrown again to the caller.
        /// </summary>
        public static void WriteMessagesFile(string messagesHtmlFilePath, List<EFPError> errors)
        {
            try
            {
                Logger.WriteToLog("Starting to write messages from filinginfo.writemessagesfile");
                using (XmlTextWriter xtw = new XmlTextWriter(messagesHtmlFilePath, System.Text.Encoding.ASCII))
                {
                    xtw.WriteStartElement("html");
                    xtw.WriteStartElement("head");


                    xtw.WriteStartElement("style");
                    xtw.WriteAttributeString("type", "text/css");
                    xtw.WriteString(@"body { background-color: #FFFFFF; }
body, table { font-family: Times New Roman; font-size: 12px; }
toc ul { display: block; }
ul { display: list-item; }
li { margin-left: -25px; }
.critical { color: #FF0000; font-weight: bold; font-size: 12px; }
.indent { margin-left: 40px; }
.warnings { color: #000000; font-weight: bold; font-size: 16px; }
.errors { color: #FF0000; font-weight: bold; font-size: 16px; }
");
                    xtw.WriteEndElement();
                    xtw.WriteEndElement();
                    xtw.WriteStartElement("body");

                    if (errors.Count > 0)
                    {
                        xtw.WriteStartElement("a");
                        xtw.WriteAttributeString("name", "top");
                        xtw.WriteEndElement();
                        xtw.WriteString("Messages are broken down into two sections: ");
                        xtw.WriteStartElement("a");
                        xtw.WriteAttributeString("href", "#errors");
                        xtw.WriteString("Errors");
                        xtw.WriteEndElement();
                        xtw.WriteString(" and ");
                        xtw.WriteStartElement("a");
                        xtw.WriteAttributeString("href", "#warnings");
                        xtw.WriteString("Warnings");
                        xtw.WriteEndElement();
                        xtw.WriteString(".  Errors will cause your electronic file to be rejected by the filing agency and must be corrected prior to submitting your file.  Warnings, however, will not cause your file to be rejected and can be ignored.  Warnings are displayed in this report for your information only.");


                        errors[0].ToString();

                        // Errors are written before warnings; entries with any other severity are
                        // not listed.
                        WriteMessages(xtw, errors.Where(e => e.Severity == EFPErrorSeverity.Error).ToList(), "errors");
                        WriteMessages(xtw, errors.Where(e => e.Severity == EFPErrorSeverity.Warning).ToList(), "warnings");
                    }

                    xtw.WriteEndElement();
                    xtw.WriteEndElement();
                    xtw.Close();
                    Logger.WriteToLog("Finished writing messages from writemessagesfile");
                }


            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex, "Error writing messages");
                throw ex;
            }
        }



        /// <summary>
        /// The heading doubles as the CSS class and the anchor name, matching the #errors and
        /// #warnings links and the style rules. An empty list writes a "none found" sentence,
        /// picked by whether the heading contains "WARN", and still writes an empty list element.
        /// </summary>
        private static void WriteMessages(XmlTextWriter xtw, List<EFPError> errorsOrWarnings, string heading)
        {
            xtw.WriteElementString("p", string.Empty);

            xtw.WriteStartElement("div");
            xtw.WriteAttributeString("class", heading);
            xtw.WriteStartElement("a");
            xtw.WriteAttributeString("name", heading);
            xtw.WriteString(heading.ToUpper());
            xtw.WriteEndElement();
            xtw.WriteEndElement();


            if (errorsOrWarnings.Count == 0)
            {
                if (heading.ToUpper().IndexOf("WARN") != -1)
                    xtw.WriteString("There were no warnings found in your electronic file.");
                else
                    xtw.WriteString("There were no errors found in your electronic file.");
            }

            xtw.WriteStartElement("ul");

            foreach (EFPError error in errorsOrWarnings)
            {
                // Each entry is shown by its own ToString text.
                xtw.WriteElementString("li", error.ToString());
            }
            xtw.WriteEndElement();

            xtw.WriteStartElement("p");
            xtw.WriteStartElement("a");
            xtw.WriteAttributeString("href", "#top");
            xtw.WriteString("Back to Top");
            xtw.WriteEndElement();
            xtw.WriteEndElement();
        }

        #endregion
    }
}
