/*
 * Wizard page where a 1098 or 1099 filer picks automatic or manual e-filing and, for manual,
 * supplies a Transmitter Control Code. WizSetupPage binds the shared FireSubmitterState and syncs
 * the radio buttons with the selected option's format. The CheckedChanged handler writes MANUAL or
 * AUTO back to that option and enables or disables the TCC inputs. On leaving forward, manual mode
 * validates the typed TCC, while automatic mode takes a TCC from the input XML or the service.
 * Either TCC is written into the output file's first line, and the user must then save a copy.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Syvetix.WizardControl;
using GSClientSecurityCommon.GSSecureService;
using Syvetix.GSUtils;
using Syvetix.StandAloneFiler;
using System.Xml;

namespace Syvetix.Submitter.FireSubmitter
{
    public class Ten99SubmissionOptions : WizardPage
    {
        private FireSubmitterState ws;
        private IContainer components;
        private RadioButton rbAutoSubmit;
        private RadioButton rbManualSubmit;
        private Label label1;
        private Label label2;
        private LinkLabel llTCCLabel;
        private TextBox txtTCC;
        private Label lblTCCError;
        /// <summary>
        /// TCC found in the input XML's TransmitterControlCode element, or fetched from the service
        /// when none is found. It stays empty until the automatic path runs.
        /// </summary>
        private string gsTCCCode = "";
        /// <summary>
        /// Key passed to GetFireTCC when requesting the provider's TCC.
        /// </summary>
        private string WebKey = "YOUR_WEB_KEY";

        public Ten99SubmissionOptions()
        {
            InitializeComponent();

            // Limits the clickable part of the label to the "what is this?" phrase: the link
            // starts at its offset and spans its 13 characters.
            int index = this.llTCCLabel.Text.IndexOf("what is this?");
            llTCCLabel.LinkArea = new System.Windows.Forms.LinkArea(index, ("what is this?").Length);
            // The manual button also raises this handler, so toggling either radio re-syncs the
            // inputs and the option format. The auto button is wired in InitializeComponent.
            rbManualSubmit.CheckedChanged += new EventHandler(rbAutoSubmit_CheckedChanged);
            NotifyOnBackwards = true;
            label1.Text = label1.Text.Replace("[Provider]", GSUtils.GeneralProperties.GlobalThemeInfo.CompanyName);
        }

        public override string WizGetHelp()
        {
            return "ManAuto";
        }

        /// <summary>
        /// Scans the input XML forward-only. Contact details come either as attributes on the first
        /// element whose name contains FORMSET, which ends the scan, or as Value attributes on
        /// children of a Contact element. The TCC comes from the Value attribute of
        /// TransmitterControlCode inside Company1099Info. Does nothing when no input file is
        /// available.
        /// </summary>
        private void loadInfoFromXML()
        {
            if (inputXml == null)
                return;

            XmlTextReader x = new XmlTextReader(inputXml);
            // Stops the reader from resolving external resources, such as DTDs, that the file
            // refers to.
            x.XmlResolver = null;
            while (x.Read())
            {
                if (x.NodeType == XmlNodeType.Element)
                {
                    if (x.Name.ToUpper().IndexOf("FORMSET") != -1)
                    {
                        ws.ContactName = x.GetAttribute("ContactName");
                        ws.ContactPhone = x.GetAttribute("ContactPhone");
                        ws.ContactPhoneExt = x.GetAttribute("ContactPhoneExt");
                        ws.ContactEmail = x.GetAttribute("ContactEmail");
                        break;
                    }

                    // The inner loop stops at the closing Company1099Info tag or right after
                    // taking the TCC, and the outer loop resumes from that point.
                    if (x.Name == "Company1099Info")
                    {
                        while (x.Read())
                        {
                            if (x.NodeType != System.Xml.XmlNodeType.Whitespace && x.NodeType != System.Xml.XmlNodeType.Comment)
                            {
                                if (x.Name == "Company1099Info" && x.NodeType == XmlNodeType.EndElement)
                                {
                                    break;
                                }

                                if (x.Name == "TransmitterControlCode")
                                {
                                    gsTCCCode = x.GetAttribute("Value");
                                    break;
                                }
                            }
                        }
                    }
                    else if (x.Name == "Contact")
                    {
                        while (x.Read())
                        {
                            if (x.NodeType != System.Xml.XmlNodeType.Whitespace && x.NodeType != System.Xml.XmlNodeType.Comment)
                            {
                                if (x.Name == "Contact" && x.NodeType == XmlNodeType.EndElement)
                                {
                                    break;
                                }
                                if (x.Name == "ContactName")
                                {
                                    ws.ContactName = x.GetAttribute("Value");
                                }
                                if (x.Name == "ContactPhone")
                                {
                                    ws.ContactPhone = x.GetAttribute("Value");
                                }
                                if (x.Name == "ContactPhoneExt")
                                {
                                    ws.ContactPhoneExt = x.GetAttribute("Value");
                                }
                                if (x.Name == "ContactEmail")
                                {
                                    ws.ContactEmail = x.GetAttribute("Value");
                                }
                            }
                        }
                    }
                }
            }
            x.Close();
        }

        /// <summary>
        /// Prefers the AtlasEFiling's input path without checking that it exists. Falls back to
        /// FilingInfo's InputXML only if that file exists, and otherwise returns null.
        /// </summary>
        private string inputXml
        {
            get
            {
                if(ws.AtlasEFiling != null)
                    return ws.AtlasEFiling.InputXml;

                if (ws.FilingInfo != null && File.Exists(ws.FilingInfo.InputXML))
                    return ws.FilingInfo.InputXML;

                return null;

            }
        }

        /// <summary>
        /// Reads from FilingInfo when it is present, and otherwise from the state's own option,
        /// matching the two routing tables in FireSubmitter.
        /// </summary>
        private EFileOption selectedEfileOption
        {
            get
            {
                if (ws.FilingInfo == null)
                    return ws.SelectedEFileOption;
                 return ws.FilingInfo.SelectedEFileOption;
            }
            set
            {
                if(ws.SelectedEFileOption != null)
                    ws.SelectedEFileOption = value;

                ws.FilingInfo.SelectedEFileOption = value;
            }
        }

        private string outputFileName
        {
            get
            {
                if (ws.FilingInfo == null)
                    return ws.FilePath;
                return ws.FilingInfo.OutputFileName;
            }
        }

        /// <summary>
        /// Without FilingInfo the date comes from AtlasEFiling, so one of the two must be set.
        /// </summary>
        private DateTime reportingDate
        {
            get
            {
                if (ws.FilingInfo == null)
                    return ws.AtlasEFiling.ReportingPeriodEndDate;
                return ws.FilingInfo.RepDate;
            }
        }

        private string subType
        {
            get
            {
                if (ws.FilingInfo == null) return ws.CrmSubType;
                return ws.FilingInfo.SubType;
            }
        }

        private string taxType
        {
            get
            {
                if (ws.FilingInfo == null) return ws.CrmTaxType;
                return ws.FilingInfo.TaxType;
            }
        }

        /// <summary>
        /// Must run before any handler touches ws. A stored format containing MAN checks Manual; an
        /// empty format leaves the buttons as they are, which is Auto on first display. The handler
        /// is then called directly so the format and TCC inputs match the buttons even when Checked
        /// did not change. For example, an empty format ends up as "AUTO".
        /// </summary>
        public override void WizSetupPage(NavigationDirection nd)
        {
            ws = (FireSubmitterState)State;

            if (!String.IsNullOrEmpty(selectedEfileOption.Format))
                rbManualSubmit.Checked = selectedEfileOption.Format.Contains("MAN");
            rbAutoSubmit_CheckedChanged(null, null);
            lblTCCError.Visible = false;
        }

        /// <summary>
        /// Trims the box in place, then requires exactly 5 letters or digits. For example, " ab12C
        /// " becomes "ab12C" and passes, while "AB-12" fails.
        /// </summary>
        private bool ValidateTCC()
        {
            txtTCC.Text = txtTCC.Text.Trim();
            if (txtTCC.Text.Length != 5)
                return false;

            string tccTemp = txtTCC.Text;

            for (int ii = 0; ii < tccTemp.Length; ii++)
            {
                if (!Char.IsLetterOrDigit(tccTemp[ii]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Overwrites characters 15 through 19 (zero-based) of the first line with tcc. For a
        /// 30-character line, characters 0-14 and 20-29 are kept. A missing or empty file is left
        /// alone. False when the user's own TCC could not be written.
        /// </summary>
        private bool Update1099FileWithClientTCC(string tcc)
        {
            if (!File.Exists(outputFileName))
            {
                return true;
            }

            string[] outputLines = File.ReadAllLines(outputFileName);

            if (outputLines == null || outputLines.Length == 0)
            {
                return true;
            }

            try
            {
                string firstLine = outputLines[0];

                // A first line shorter than 20 characters makes Substring throw, which lands in
                // the catch below.
                firstLine = firstLine.Substring(0, 15) + tcc + firstLine.Substring(20);

                outputLines[0] = firstLine;

                File.WriteAllLines(outputFileName, outputLines);
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Error trying to update TCC in 1099 File", ex);
                // Escalates only when tcc equals gsTCCCode. Any other TCC failure keeps the user
                // on the page.
                if (tcc == gsTCCCode)
                {
                    throw new Exception("Unable to update TCC value for Auto-Submit", ex);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Going back skips all checks. Going forward, the TCC is written before the save dialog so
        /// that the saved copy carries it. The page stays put unless the user saves.
        /// </summary>
        public override bool WizLeavingPage(NavigationDirection nd)
        {
            if (nd == NavigationDirection.Previous)
            {
                return true;
            }

            if (rbManualSubmit.Checked)
            {
                if (!ValidateTCC())
                {
                    lblTCCError.Visible = true;
                    return false;
                }

                // Uppercased before writing, so "ab12c" is written as "AB12C".
                if (!Update1099FileWithClientTCC(txtTCC.Text.ToUpper()))
                {
                    MessageBox.Show("Unable to write your TCC into your electronic file " + outputFileName + ".", "Error Saving File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            else
            {
                // Contact details and any TCC from the input XML are loaded first. The service is
                // queried only when the XML held none.
                loadInfoFromXML();
                if (String.IsNullOrEmpty(gsTCCCode))
                {
                    gsTCCCode = GSSubmitterUtils.GSService.GetFireTCC(WebKey, "1099");
                }

                // The result is ignored here because, with gsTCCCode as the TCC, a write failure
                // throws instead of returning false.
                Update1099FileWithClientTCC(gsTCCCode);
            }

            SaveFileDialog sfDialog = new SaveFileDialog();
            sfDialog.OverwritePrompt = true;
            // The suggested name joins tax type, subtype and year. For example, tax type 1099 and
            // subtype MISC give "1099MISC <year> EFile".
            sfDialog.FileName = string.Format("{0}{1} {2} EFile", taxType, subType, reportingDate.Year);
            sfDialog.DefaultExt = "dat";
            sfDialog.Filter = "Data File (*.dat)|*.dat|All Files (*.*)|*.*";
            sfDialog.Title = string.Format("Save your {0} return", taxType + " " + subType);
            // Cancelling keeps the user on the page, even though the TCC has already been written
            // to the output file.
            if (sfDialog.ShowDialog() != DialogResult.OK)
            {
                MessageBox.Show("You must save your return in order to continue with your submission", "Please save your return");
                return false;
            }

            // A failed copy is logged and reported, but the wizard still continues.
            try
            {
                File.Copy(outputFileName, sfDialog.FileName, true);
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex, "Error saving electronic file");
                MessageBox.Show("Unable to save a copy of your electronic file.  Please manually copy the file " + outputFileName + " to the desired location.", 
                    "Error Saving File", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


            return true;
        }

        /// <summary>
        /// Runs for both radio buttons and from WizSetupPage. It reads only rbManualSubmit, so it
        /// works with a null sender and null args.
        /// </summary>
        private void rbAutoSubmit_CheckedChanged(object sender, EventArgs e)
        {
            llTCCLabel.Enabled = rbManualSubmit.Checked;
            txtTCC.Enabled = rbManualSubmit.Checked;
            selectedEfileOption.Format = rbManualSubmit.Checked? "MANUAL":"AUTO";

        }

        /// <summary>
        /// Builds the TCC explanation as HTML with the tax type and company name, writes it to a
        /// temp file with an .html suffix, and opens it in a popup by that file's path.
        /// </summary>
        private void llTCCLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string htmlInfo =
                string.Format("The IRS assigns a Transmitter Control Code (TCC) to each corporation that has registered to E-File {0} returns.  You should " +
                "have received this code in the US Postal Mail after completing and submitting a <a href=http://www.irs.gov/pub/irs-pdf/f4419.pdf>IRS Form 4419 Application for Filing Information Returns Electronically (FIRE)</a>.   " +
                "It is a 5-digit alpha-numeric code and must be provided on this screen exactly as it was issued to your corporation.  If you have questions about your TCC you may contact " +
                "the IRS Information Returns Branch at (866) 455-7438, however please be aware that the IRs will only release this code through the US Postal Mail, not over the phone or via " +
                "email. ", taxType + " " + subType);
            htmlInfo +=
                string.Format("<br><br>If you choose the option to E-File your return automatically then you do not need to provide a TCC because the {0} TCC will be used to authorize use of" +
                    " the IRS E-File system.", GSUtils.GeneralProperties.GlobalThemeInfo.CompanyName);
            string fileName = "";
            using (StreamWriter sw = new StreamWriter(Path.GetTempFileName() + ".html"))
            {
                sw.WriteLine(htmlInfo);
                // Reads back the full path of the file just written so the popup can open it.
                fileName = ((FileStream)sw.BaseStream).Name;
            }

            GSUtils.WebUtils.ShowWebPopup(fileName, "What is a TCC?");
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Ten99SubmissionOptions));
            this.rbAutoSubmit = new System.Windows.Forms.RadioButton();
            this.rbManualSubmit = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.llTCCLabel = new System.Windows.Forms.LinkLabel();
            this.txtTCC = new System.Windows.Forms.TextBox();
            this.lblTCCError = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // rbAutoSubmit
            // 
            this.rbAutoSubmit.AutoSize = true;
            this.rbAutoSubmit.Checked = true;
            this.rbAutoSubmit.Location = new System.Drawing.Point(28, 16);
            this.rbAutoSubmit.Name = "rbAutoSubmit";
            this.rbAutoSubmit.Size = new System.Drawing.Size(151, 17);
            this.rbAutoSubmit.TabIndex = 0;
            this.rbAutoSubmit.TabStop = true;
            this.rbAutoSubmit.Text = "E-File Return Automatically";
            this.rbAutoSubmit.UseVisualStyleBackColor = true;
            this.rbAutoSubmit.CheckedChanged += new System.EventHandler(this.rbAutoSubmit_CheckedChanged);
            // 
            // rbManualSubmit
            // 
            this.rbManualSubmit.AutoSize = true;
            this.rbManualSubmit.Location = new System.Drawing.Point(28, 108);
            this.rbManualSubmit.Name = "rbManualSubmit";
            this.rbManualSubmit.Size = new System.Drawing.Size(121, 17);
            this.rbManualSubmit.TabIndex = 1;
            this.rbManualSubmit.Text = "Manually File Return";
            this.rbManualSubmit.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(51, 46);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(402, 50);
            this.label1.TabIndex = 2;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(51, 141);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(402, 50);
            this.label2.TabIndex = 3;
            this.label2.Text = resources.GetString("label2.Text");
            // 
            // llTCCLabel
            // 
            this.llTCCLabel.AutoSize = true;
            this.llTCCLabel.Location = new System.Drawing.Point(51, 197);
            this.llTCCLabel.Name = "llTCCLabel";
            this.llTCCLabel.Size = new System.Drawing.Size(197, 13);
            this.llTCCLabel.TabIndex = 4;
            this.llTCCLabel.TabStop = true;
            this.llTCCLabel.Text = "Please provide your TCC (what is this?): ";
            this.llTCCLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llTCCLabel_LinkClicked);
            // 
            // txtTCC
            // 
            this.txtTCC.Location = new System.Drawing.Point(254, 194);
            this.txtTCC.Name = "txtTCC";
            this.txtTCC.Size = new System.Drawing.Size(100, 20);
            this.txtTCC.TabIndex = 5;
            // 
            // lblTCCError
            // 
            this.lblTCCError.AutoSize = true;
            this.lblTCCError.ForeColor = System.Drawing.Color.Red;
            this.lblTCCError.Location = new System.Drawing.Point(51, 225);
            this.lblTCCError.Name = "lblTCCError";
            this.lblTCCError.Size = new System.Drawing.Size(204, 13);
            this.lblTCCError.TabIndex = 6;
            this.lblTCCError.Text = "TCC must be a 5-digit alphanumeric code.";
            this.lblTCCError.Visible = false;
            // 
            // Ten99SubmissionOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTCCError);
            this.Controls.Add(this.txtTCC);
            this.Controls.Add(this.llTCCLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.rbManualSubmit);
            this.Controls.Add(this.rbAutoSubmit);
            this.Name = "Ten99SubmissionOptions";
            this.WizDescription = "Please select the submission method that you would like to use.";
            this.WizTitle = "Submission Methods";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }

    
}
