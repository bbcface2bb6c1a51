/*
 * Shows the manual submission instructions for the selected e-file option and offers a link to
 * save a copy of the electronic file. WizSetupPage gathers five instruction strings and checks
 * whether an EFPCreator claims the filing. If it does, the strings are written as HTML into a web
 * browser control; otherwise they become numbered lines with clickable links in a rich text box.
 * Link clicks in either view are handed to external processes rather than followed in place. The
 * saved flag, set only after a successful copy, decides whether WizLeavingPage asks for
 * confirmation before reporting the submission complete.
 */
using System;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

using System.Windows.Forms;
using Syvetix.GSUtils;
using Syvetix.StandAloneFiler;
using Syvetix.StandAloneFiler.ICreators;
using Syvetix.WizardControl;

namespace Syvetix.WizardPages
{
    public class Instructions : Syvetix.WizardControl.WizardPage
    {
        /// <summary>
        /// Set in WizSetupPage; the save link and WizLeavingPage read the filing info through it.
        /// </summary>
        private Syvetix.StandAloneFiler.InternetSubmitterWizardState wizardstate;
        private System.Windows.Forms.LinkLabel lkDesc;
        private SaveFileDialog sfd;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.WebBrowser wbHtmlInstructions;
        private RichTextBoxEx rtbInstruction;
        /// <summary>
        /// Starts false for each new page instance and is never reset, so one successful save
        /// satisfies every later leave check.
        /// </summary>
        private bool saved;

        public Instructions()
        {
            InitializeComponent();
            this.lkDesc.Links.Clear();
            string saveTxt = "Save a Copy";
            this.lkDesc.Text = String.Format("Before submitting your return manually via the Internet, you must {0} of your " +
               "electronic file.  After you've saved a copy of your file, please follow the instructions below.  Once " +
               "finished, click Finish to exit the wizard.", saveTxt);
            // The link range is found by offset in the finished text. It is added with no
            // LinkData, which generic_LinkClicked treats as the save action.
            this.lkDesc.Links.Add(this.lkDesc.Text.IndexOf(saveTxt), saveTxt.Length);
            this.DisplayButtons = Syvetix.WizardControl.WizardButtonSets.StandardButtonsWithFinish;
        }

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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lkDesc = new System.Windows.Forms.LinkLabel();
            this.sfd = new SaveFileDialog();
            this.wbHtmlInstructions = new System.Windows.Forms.WebBrowser();
            this.rtbInstruction = new RichTextBoxEx();
            this.SuspendLayout();
            // 
            // lkDesc
            // 
            this.lkDesc.Location = new System.Drawing.Point(8, 8);
            this.lkDesc.Name = "lkDesc";
            this.lkDesc.Size = new System.Drawing.Size(488, 40);
            this.lkDesc.TabIndex = 0;
            this.lkDesc.TabStop = true;
            this.lkDesc.Text = "linkLabel1";
            this.lkDesc.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.generic_LinkClicked);
            // 
            // sfd
            // 
            this.sfd.AddExtension = false;
            this.sfd.Filter = "All Files (*.*) | *.*";
            this.sfd.Title = "Save File";
            // 
            // wbHtmlInstructions
            //
            this.wbHtmlInstructions.IsWebBrowserContextMenuEnabled = false;
            this.wbHtmlInstructions.Location = new System.Drawing.Point(24, 69);
            this.wbHtmlInstructions.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbHtmlInstructions.Name = "wbHtmlInstructions";
            this.wbHtmlInstructions.Size = new System.Drawing.Size(441, 167);
            this.wbHtmlInstructions.TabIndex = 1;
            this.wbHtmlInstructions.Visible = false;
            this.wbHtmlInstructions.Navigated += new WebBrowserNavigatedEventHandler(wbHtmlInstructions_Navigated);
            this.wbHtmlInstructions.Navigating += new WebBrowserNavigatingEventHandler(wbHtmlInstructions_Navigating);
            this.wbHtmlInstructions.NewWindow += new CancelEventHandler(wbHtmlInstructions_NewWindow);
            // 
            // rtbInstruction
            //
            this.rtbInstruction.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.rtbInstruction.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbInstruction.BulletNumberStart = 1;
            this.rtbInstruction.BulletStyle = RichTextBoxEx.AdvRichTextBulletStyle.Plain;
            this.rtbInstruction.BulletType = RichTextBoxEx.AdvRichTextBulletType.Normal;
            this.rtbInstruction.Location = new System.Drawing.Point(16, 64);
            this.rtbInstruction.Name = "rtbInstruction";
            this.rtbInstruction.ReadOnly = true;
            this.rtbInstruction.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.rtbInstruction.Size = new System.Drawing.Size(441, 191);
            this.rtbInstruction.TabIndex = 2;
            this.rtbInstruction.Text = "";
            this.rtbInstruction.Visible = false;
            rtbInstruction.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(rtbInstruction_LinkClicked);
            // 
            // Instructions
            //
            this.Controls.Add(this.rtbInstruction);
            this.Controls.Add(this.wbHtmlInstructions);
            this.Controls.Add(this.lkDesc);
            this.Name = "Instructions";
            this.Size = new System.Drawing.Size(500, 375);
            this.WizDescription = "Please follow the directions below to submit your electronic file.";
            this.WizTitle = "Manual Filing Instructions";
            this.ResumeLayout(false);
        }
        #endregion

        public override string WizGetHelp()
        {
            return "ManualInternet";
        }

        public override void WizSetupPage(Syvetix.WizardControl.NavigationDirection nd)
        {
            wizardstate = (Syvetix.StandAloneFiler.InternetSubmitterWizardState)this.State;

            // All five slots are added, blanks included; each rendering path below skips null or
            // whitespace entries.
            ArrayList instructionList = new ArrayList();
            instructionList.Add(wizardstate.FilingInfo.SelectedEFileOption.Instructions1);
            instructionList.Add(wizardstate.FilingInfo.SelectedEFileOption.Instructions2);
            instructionList.Add(wizardstate.FilingInfo.SelectedEFileOption.Instructions3);
            instructionList.Add(wizardstate.FilingInfo.SelectedEFileOption.Instructions4);
            instructionList.Add(wizardstate.FilingInfo.SelectedEFileOption.Instructions5);

            EFPCreator efpCreator = new EFPCreator();
            // Whether this creator claims the filing decides between HTML rendering and plain-text
            // rendering.
            if (efpCreator.ClaimResponsibility(wizardstate.FilingInfo))
            {
                //Write the instructions as straight html
                this.wbHtmlInstructions.Navigate("about:blank");
                foreach (string s in instructionList)
                {
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        string formatted = s;
                        // A fragment that does not start with <HTML> after trimming is wrapped, so
                        // each written piece is its own HTML block.
                        if (!s.Trim().StartsWith("<HTML>"))
                        {
                            formatted = "<HTML>" + s + "</HTML>";
                        }
                        formatted = FormatMyInstructions(formatted);
                        // The @@ReportingDate marker is replaced by the reporting date in the
                        // current culture's short date format.
                        formatted = formatted.Replace("@@ReportingDate", wizardstate.FilingInfo.RepDate.ToShortDateString());

                        this.wbHtmlInstructions.Document.Write(formatted);
                    }
                }
                // When the document text begins with an empty <HTML></HTML> pair, the missing
                // instructions are reported through LogClientIssue with the jurisdiction and sub
                // type. A one-line fallback naming the jurisdiction is then written.
                if (this.wbHtmlInstructions.DocumentText.StartsWith("<HTML></HTML>"))
                {
                    string state = this.wizardstate.FilingInfo.JurisdictionAbbr;
                    string taxType = this.wizardstate.FilingInfo.SpecGroup.SubType;

                    GSSubmitterUtils.GSService.LogClientIssue("CLIENT_ISSUE_KEY_PLACEHOLDER", GSClientSecurityCommon.GSSecureService.IssueType.CustomIssue, 
                        state, taxType, String.Format("Need Submission Instructions for the following:\r\n{0} ({1})", state, taxType));

                    this.wbHtmlInstructions.Document.Write("<HTML><P>Submit this file to the " + wizardstate.FilingInfo.JurisdictionName + " website.</P></HTML>");
                }

                this.wbHtmlInstructions.Visible = true;
                this.wbHtmlInstructions.BringToFront();
                // Lets pending window messages run before the method returns.
                Application.DoEvents();
            }
            else
            {
                // Only non-blank entries are numbered, so blanks in the middle leave no gaps: if
                // only entries 1 and 3 have text, they show as 1) and 2).
                int count = 1;
                foreach (string s in instructionList)
                {
                    if (s == null || s.Trim() == string.Empty)
                    {
                        continue;
                    }
                    // Links are parsed from the trimmed text and the same trimmed text is written,
                    // so every token position searched for later exists in it.
                    List<DisplayLink> displayLinks = GetInstructionLinks(s.Trim());

                    this.WriteInstructionToScreen(count, s.Trim(), displayLinks);
                    count++;
                }
                this.rtbInstruction.Visible = true;
            }
        }

        /// <summary>
        /// Only the exact lowercase spellings &lt;br, &lt;img and &lt;/li are uppercased; other
        /// casings pass through unchanged. Every image then gets a line break before it and an
        /// inline style capping its width at 400 pixels, and a break that already preceded it is
        /// not doubled. Each closing list item also gets one break before it, so
        /// "&lt;br&gt;&lt;/li&gt;" becomes "&lt;BR&gt;&lt;/LI&gt;" with a single break, not two.
        /// </summary>
        private string FormatMyInstructions(string instructions)
        {
            instructions = instructions.Replace("<br>", "<BR>");
            instructions = instructions.Replace("<img", "<IMG");
            instructions = instructions.Replace("</li", "</LI");

            instructions = instructions.Replace("<IMG", "<BR><IMG style=\"max-width: 400px; height: auto; ");
            
            instructions = instructions.Replace("<BR><BR><IMG", "<BR><IMG");

            instructions = instructions.Replace("</LI>", "<BR></LI>");
            instructions = instructions.Replace("<BR><BR></LI>", "<BR></LI>");

            return instructions;
        }

        /// <summary>
        /// Appends one numbered instruction at the rich text box's insertion point by setting
        /// SelectedText, and replaces each {...} link token with a live link. The one character
        /// right after each token is dropped as a separator. For example, in "Open {url="u"} then
        /// upload" the 9-character token starts at 5. The output is "1) Open ", the link u, " ",
        /// and then the text from index 15, "then upload".
        /// </summary>
        private void WriteInstructionToScreen(int instructionCount, string instruction, List<DisplayLink> instructionLinks)
        {
            if (instructionLinks.Count == 0)
            {
                this.rtbInstruction.SelectedText = string.Format("{0}) {1}\r\n\r\n", instructionCount.ToString(), instruction);
                return;
            }

            // Each search starts where the previous token ended, so two identical tokens map to
            // two successive positions rather than both to the first.
            List<int> instructionLinkIndexStart = new List<int>();
            for (int i = 0; i < instructionLinks.Count; i++)
            {
                DisplayLink dl = instructionLinks[i];
                instructionLinkIndexStart.Add(instruction.IndexOf(dl.RawDisplayText, i == 0 ? 0 : instructionLinkIndexStart[i - 1] + instructionLinks[i - 1].RawDisplayText.Length));
            }

            this.rtbInstruction.SelectedText = string.Format("{0}) ", instructionCount.ToString());

            for (int i = 0; i < instructionLinkIndexStart.Count; i++)
            {
                int startIndx = instructionLinkIndexStart[i];
                DisplayLink dLink = instructionLinks[i];
                // A link at the very start is followed by a space only if more text follows the
                // token.
                if (startIndx == 0)
                {
                    //we start with a display link
                    this.rtbInstruction.InsertLink(dLink.DisplayText, dLink.URL);
                    if (instruction.Length > dLink.RawDisplayText.Length)
                    {
                        this.rtbInstruction.SelectedText = " ";
                    }
                }
                else
                {
                    if (i == 0)
                    {
                        //first display link
                        this.rtbInstruction.SelectedText = string.Format("{0}",instruction.Substring(0, startIndx));
                        this.rtbInstruction.InsertLink(dLink.DisplayText, dLink.URL);
                        this.rtbInstruction.SelectedText = " ";
                    }
                    else
                    {
                        DisplayLink prevDLink = instructionLinks[i - 1];
                        int indxStartPrevLink = instructionLinkIndexStart[i-1];
                        // Skips the one character after the previous token, but never past the
                        // next token's start, so adjacent tokens leave an empty gap.
                        int pos = Math.Min(indxStartPrevLink + prevDLink.RawDisplayText.Length + 1, startIndx);
                        this.rtbInstruction.SelectedText = instruction.Substring(pos, startIndx-pos);
                        this.rtbInstruction.InsertLink(dLink.DisplayText, dLink.URL);
                        this.rtbInstruction.SelectedText = " ";
                    }
                }
                // After the last link, everything past the token and its following character is
                // written; nothing is written if the token ends the text.
                if (i+1 == instructionLinkIndexStart.Count)
                {
                    //last display link
                    int laststart = startIndx + dLink.RawDisplayText.Length + 1;
                    if (instruction.Length > laststart)
                    {
                        this.rtbInstruction.SelectedText = instruction.Substring(laststart);
                    }
                }
            }
            // A blank line separates instructions, the same as in the no-link branch.
            this.rtbInstruction.SelectedText = "\r\n\r\n";
        }

        private List<DisplayLink> GetInstructionLinks( string instruction )
        {
            List<DisplayLink> links = new List<DisplayLink>();
            // The match is lazy, so each token runs from { to the first following } and braces
            // cannot nest. Tokens without url="..." are left in place as plain text.
            MatchCollection allLinks = Regex.Matches(instruction, @"(?<all>\{.*?\})");
            foreach (Match m in allLinks)
            {
                string display = null;
                // Both attribute searches ignore case and require double quotes, and display and
                // url may appear in either order.
                Match match = Regex.Match(m.Groups["all"].Value, @"display\s*?=\s*?""(?<display>.*?)""", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    display = match.Groups["display"].Value;
                }

                string url = null;
                match = Regex.Match(m.Groups["all"].Value, @"url\s*?=\s*?""(?<url>.*?)""", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    url = match.Groups["url"].Value;
                }

                if (url != null)
                {
                    // A missing or blank display text falls back to the trimmed URL; the URL
                    // itself is stored untrimmed.
                    display = (display == null || display.Trim() == string.Empty) ? url.Trim() : display.Trim();
                    links.Add(new DisplayLink { DisplayText = display, URL = url, RawDisplayText = m.Groups["all"].Value });
                }
            }
            return links;
        }

        /// <summary>
        /// Holds one parsed link: the text to show, its target, and the whole raw brace token used
        /// to find it in the instruction.
        /// </summary>
        public class DisplayLink
        {
            public string DisplayText;
            public string URL;
            public string RawDisplayText;
        }
        
        public override bool WizLeavingPage(Syvetix.WizardControl.NavigationDirection nd)
        {
            // Without a saved copy the user must confirm, and answering No keeps the wizard on
            // this page.
            if (!saved)
            {
                if (MessageBox.Show("Are you sure you wish to close the wizard without saving a copy of your electronic file?",
                    "Quit Without Saving?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return false;
                }
            }

            // Runs on every confirmed exit, Back included, since nd is not checked.
            wizardstate.OnSubmissionComplete(true);
            return true;
        }

        private void generic_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Null LinkData marks the constructor's save link; any other LinkData is treated as
            // something to launch.
            if (e.Link.LinkData == null)
            {
                sfd.FileName = Path.GetFileName(wizardstate.FilingInfo.OutputFileName);

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // The copy source is OutputFile, while the suggested name comes from
                        // OutputFileName.
                        string efileToSave = wizardstate.FilingInfo.OutputFile;

                        File.Copy(efileToSave, sfd.FileName, true);
                        // Set only after the copy succeeds, so a failed or cancelled save still
                        // triggers the leave prompt.
                        saved = true;
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteToLog(ex, "Error saving electronic file");
                        MessageBox.Show("Unable to save a copy of your electronic file due to the following error: " +
                            ex.Message, "Error Saving File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            else
            {
                try
                {
                    // Passes the link data to Process.Start; failures are logged and reported to
                    // the user with the link text.
                    Process.Start(e.Link.LinkData.ToString());
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex, "Error launching URL");
                    MessageBox.Show(String.Format("Unable to open the following link: {0}.", e.Link.LinkData.ToString()), "Error Opening Link",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        void wbHtmlInstructions_NewWindow(object sender, CancelEventArgs e)
        {
            sender.ToString();
        }

        void wbHtmlInstructions_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            sender.ToString();
        }

        void wbHtmlInstructions_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // The about:blank page has the path "blank". Any other navigation is cancelled and
            // opened by starting a separate browser process, so the control keeps showing the
            // written instructions.
            if (e.Url.AbsolutePath != "blank")
            {
                Process.Start("iexplore", e.Url.ToString());
                e.Cancel = true;
            }
        }

        void rtbInstruction_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // Only the part after the first '#' is launched. With one '#' that is the second
            // piece, and with more it is the whole remainder; link text with no '#' opens nothing.
            string[] urlParts = e.LinkText.Split(new Char[] { '#' });
            if (urlParts.Length == 2)
            {
                Process.Start("iexplore.exe", urlParts[1]);                
            }
            else if (urlParts.Length > 2)
            {
                Process.Start("iexplore.exe", e.LinkText.Substring(e.LinkText.IndexOf('#')+1));
            }
            
        }
    }
}
