/*
 * Shows the manual filing page: a link to save a copy of the electronic file, followed by up to
 * five numbered instruction lines from the selected e-file option, each of which may contain
 * clickable URL tokens. The constructor sets up the save link, WizSetupPage builds the instruction
 * controls, and a single click handler serves every link. That handler copies the file when the
 * link has no data and opens the URL otherwise. Leaving the page warns when no copy was saved,
 * then reports completion through either the internet submitter state or FilingInfo.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;

using Syvetix.StandAloneFiler;
using Syvetix.WizardControl;
using Syvetix.GSUtils;

namespace Syvetix.Submitter.CommonPages 
{
    public class Instructions : WizardPage
    {
        private System.Windows.Forms.LinkLabel lkDesc;
        private System.Windows.Forms.SaveFileDialog sfd;
        private System.ComponentModel.IContainer components;
		
        /// <summary>
        /// Set only after a successful copy; WizLeavingPage prompts the user while it is still
        /// false.
        /// </summary>
        private bool saved = false;
        private FilingInfo FilingInfo;
        /// <summary>
        /// Set only when the wizard state is an InternetSubmitterWizardState; otherwise it stays
        /// null, and WizLeavingPage completes through FilingInfo instead.
        /// </summary>
        private InternetSubmitterWizardState internetSubmitterWizardState;
        private EFileOption selectedEFileOption;

		public Instructions(EFileOption selectedEfileOption, FilingInfo fi)
        {
            FilingInfo = fi;

			InitializeComponent();

            this.lkDesc.Links.Clear();
            string linkText = "Save a Copy";
            this.lkDesc.Text = String.Format("Before submitting your return manually via the Internet, you must {0} of your electronic file.  After you've saved a copy of your file, please follow the instructions below.  Once finished, click Finish to exit the wizard.", linkText);
            // The link covers only the "Save a Copy" words that IndexOf finds and carries no
            // LinkData, which generic_LinkClicked treats as the save action.
            lkDesc.Links.Add(lkDesc.Text.IndexOf(linkText), linkText.Length);

            DisplayButtons = WizardButtonSets.StandardButtonsWithFinish;

            selectedEFileOption = selectedEfileOption;
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lkDesc = new System.Windows.Forms.LinkLabel();
            this.sfd = new System.Windows.Forms.SaveFileDialog();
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
            // Instructions
            // 
            this.Controls.Add(this.lkDesc);
            this.Name = "Instructions";
            this.Size = new System.Drawing.Size(500, 375);
            this.WizDescription = "Please follow the directions below to submit your electronic file.";
            this.WizTitle = "Manual Filing Instructions";
            this.ResumeLayout(false);

        }
        #endregion

        // ---------------------------------
        // Required WizControl
        // ---------------------------------

        public override string WizGetHelp()
        {
            return "ManualInternet";
        }


        public override void WizSetupPage(NavigationDirection nd)
        {
            if ( base.State is InternetSubmitterWizardState )
            {
                internetSubmitterWizardState = (InternetSubmitterWizardState)base.State;
            }

            // -------------------
            // create instructions
            // -------------------

            ArrayList al = new ArrayList();
            // Five fixed instruction slots. Null or blank slots are skipped and the numbering
            // counts only the lines shown, so filled slots 1, 3 and 4 become items 1), 2) and 3).
            al.Add(selectedEFileOption.Instructions1);
            al.Add(selectedEFileOption.Instructions2);
            al.Add(selectedEFileOption.Instructions3);
            al.Add(selectedEFileOption.Instructions4);
            al.Add(selectedEFileOption.Instructions5);

            int i = 1;

            // Items stack below the description, starting 8 pixels under it.
            int nextTop = lkDesc.Location.Y + lkDesc.Height + 8;

            System.Drawing.Size s;

            foreach ( string inst in al ) 
            {
                if ( inst != null && inst.Trim() != String.Empty )
                {
                    Label l = new Label();
                    l.Size = new Size(16, 16);
                    l.Text = String.Format("{0})", i.ToString());
                    l.Location = new Point(8, nextTop);
                    base.Controls.Add(l);

                    LinkLabel k = new LinkLabel();
                    k.LinkClicked += new LinkLabelLinkClickedEventHandler(this.generic_LinkClicked);
                    k.Links.Clear();
                    k.Text = inst.Trim();

                    int shift = 0;
                    // The lazy match takes each {...} token separately, so "{a} and {b}" gives two
                    // tokens and not one that spans both.
                    foreach ( Match m in Regex.Matches(k.Text, @"(?<all>\{.*?\})") )
                    {
                        string display = null;
                        // The display="..." and url="..." values inside a token are read without
                        // regard to case; a token without a url stays in the text unchanged.
                        Match m2 = Regex.Match(m.Groups["all"].Value, "display\\s*?=\\s*?\"(?<display>.*?)\"", RegexOptions.IgnoreCase);
                        if ( m2.Success ) 
                        {
                            display = m2.Groups["display"].Value;
                        }

                        string url = null;
                        m2 = Regex.Match(m.Groups["all"].Value, "url\\s*?=\\s*?\"(?<url>.*?)\"", RegexOptions.IgnoreCase);

                        if ( m2.Success ) 
                        {
                            url = m2.Groups["url"].Value;
                        }

                        if ( url != null ) 
                        {
                            // A missing or blank display value falls back to the trimmed URL.
                            display = (display == null || display.Trim() == String.Empty ? url.Trim() : display.Trim());

                            // This token alone is replaced by the display text, and its link is
                            // attached where it stood; shift moves the later tokens' places by what
                            // the replacements before them added or took away.
                            int startIndex = m.Index + shift;
                            k.Text = k.Text.Remove(startIndex, m.Length).Insert(startIndex, display);
                            k.Links.Add(startIndex, display.Length, url.Trim());
                            // For example, a 30-character token replaced by "here" adds -26 to
                            // shift, so a later token found at index 50 in the original text is
                            // edited at index 24.
                            shift += display.Length - m.Length;
                        }
                    }

                    // Sets the page font to 8-point regular for each shown item; the measurement
                    // below uses this font.
                    this.Font = new Font(this.Font.FontFamily, 8, FontStyle.Regular);

                    // The text is measured with word wrapping at the link's width and unlimited
                    // height, so the height covers as many wrapped lines as the text needs.
                    s = new Size(this.Width - l.Width - 48, int.MaxValue);
                    s = TextRenderer.MeasureText(k.Text, base.Font, s, TextFormatFlags.WordBreak);
                    // Measured heights of 13, 26 and 65 are adjusted by +3, +2 and -1 pixels;
                    // every other height is used as measured.
                    if ( s.Height == 13 )
                    {
                        s.Height = s.Height + 3;
                    }
                    else if ( s.Height == 26 )
                    {
                        s.Height = s.Height + 2;
                    }
                    else if ( s.Height == 65 )
                    {
                        s.Height = s.Height - 1;
                    }


                    k.Size = new Size(this.Width - l.Width - 48, s.Height);
                    // The link sits to the right of its number label, one pixel lower, and the
                    // next item starts at this link's bottom edge.
                    k.Location = new Point(16 + l.Width, nextTop + 1);
                    base.Controls.Add(k);

                    i += 1;
                    nextTop = nextTop + k.Height;
                }
            }
        }

        // ---------------------------------
        // Required WizControl
        // ---------------------------------

        public override bool WizLeavingPage(NavigationDirection nd)
        {
            // Answering No keeps the user on the page; an earlier save, or Yes, lets the exit go
            // ahead.
            if ( saved == false && MessageBox.Show("Are you sure you wish to close the wizard without saving a copy of your electronic file?", "Quit Without Saving?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No )
            {
                return false;
            }
            if (base.State is InternetSubmitterWizardState ) 
            {
                internetSubmitterWizardState.OnSubmissionComplete(true);
            } 
            else 
            {
                // A W2 manual submission is stored here in Manual mode with an empty ID before
                // completion; a failure is logged and does not stop the exit.
                if ( FilingInfo.TaxType == "W2" )
                {
                    // For some reason it isn't stroring W-2s through this means
                    // fix it for now.
                    try
                    {
                        SubmitterUtils.StoreEFileSubmissionCollection(FilingInfo.OutputDirectory, Syvetix.StandAloneFiler.HistoryClasses.HistoryUtils.SubmissionMode.Manual, "");
                    }
                    catch ( Exception ex ) 
                    {
                        Logger.WriteToLog("Error saving W2 Manual submission in StoreEFileSubmissionCollection ", ex);
                    }
                }

                FilingInfo.OnSubmissionComplete(true);
            }

            return true;
        }


        // ------------------------
        // Link Methods
        // ------------------------

        private void generic_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Only the description's Save a Copy link has no data, because every instruction link
            // carries its URL.
            if ( e.Link.LinkData == null )
            {
                // Suggests the file's own name; the copy overwrites an existing target, and saved
                // becomes true only when the copy succeeds.
                sfd.FileName = Path.GetFileName(FilingInfo.OutputFileName);
                if ( sfd.ShowDialog() == DialogResult.OK )
                {
                    try
                    {
                        File.Copy(FilingInfo.OutputFileName, sfd.FileName, true);
                        saved = true;
                    }
                    catch ( Exception ex )
                    {
                        Logger.WriteToLog(ex, "Error saving electronic file");
                        MessageBox.Show("Unable to save a copy of your electronic file due to the following error: " + ex.Message, "Error Saving File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            else 
            {
                try 
                {
                    // The URL text goes to Process.Start; a failure is logged and shown to the
                    // user together with the link text.
                    Process.Start(e.Link.LinkData.ToString());
                }
                catch ( Exception ex )
                {
                    Logger.WriteToLog(ex, "Error launching URL");
                    MessageBox.Show(String.Format("Unable to open the following link: {0}.", e.Link.LinkData.ToString()), "Error Opening Link", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
