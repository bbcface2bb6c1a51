/*
 * Builds a radio-button choice of submission methods at run time from the filing's e-file options,
 * with one button and one description label per distinct format. Each button's Tag holds its
 * option object. WizSetupPage checks the button matching the saved selection, and WizLeavingPage
 * writes the checked button's option back to the filing info. The two methods therefore share the
 * selection through the wizard state.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.GSUtils;
using Syvetix.StandAloneFiler;
using Syvetix.WizardControl;

namespace Syvetix.WizardPages
{
    public class FilingOption : Syvetix.WizardControl.WizardPage
    {
        /// <summary>
        /// Set from the wizard state on each setup and read again by WizLeavingPage.
        /// </summary>
        private Syvetix.StandAloneFiler.InternetSubmitterWizardState ws;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FilingOption()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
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

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "FilingOption";
            this.Size = new System.Drawing.Size(500, 375);
            this.WizDescription = "Please select a submission method below.";
            this.WizTitle = "Submission Methods";
        }
        #endregion

        public override string WizGetHelp()
        {
            return "ManAuto";
        }

        public override void WizSetupPage(Syvetix.WizardControl.NavigationDirection nd)
        {
            ws = (Syvetix.StandAloneFiler.InternetSubmitterWizardState) this.State;
            // The page is shown again after Back: its choices are built afresh.
            this.Controls.Clear();
            // In this layout each option takes a 24-pixel button row, a 40-pixel label and a
            // 10-pixel gap, 74 pixels in all.
            int offset = 10;
            int posY = 10;

            int currentY = posY;
            // Used as a set of formats already seen; the values are always null.
            Hashtable htOpts = new Hashtable();
            foreach (EFileOption opt in ws.FilingInfo.EFileOptions)
            {
                string format = opt.Format;
                string desc = opt.Description;
                // Blank or duplicate formats are skipped, so the first option with a given format
                // is the one shown. For example, two options with format "Manual" give one button,
                // tagged with the first of them.
                if (format != null && format.Trim().Length > 0 && !htOpts.Contains(format))
                {
                    htOpts.Add(format, null);
                    // An option whose format contains "AUTO" in any case is relabelled as a status
                    // check when the filing came from history and already has an e-file ID; the
                    // Tag still holds the original option.
                    if (opt != null && opt.Format.ToUpper().IndexOf("AUTO") != -1 &&
                        ws.FilingInfo.FromHistory && ws.FilingInfo.EFileID != null && ws.FilingInfo.EFileID.Trim().Length > 0)
                    {
                        format = "Check E-File Status";
                        desc = "Choose this option if you previously selected Automatic "
                            + "Internet Submission to have Syvetix E-File your data and you wich to check the "
                            + "status of that submission.";
                    }

                    RadioButton radioBtn = new RadioButton();
                    radioBtn.Location = new System.Drawing.Point(offset, currentY);
                    // The width leaves a 10-pixel margin on both sides; the label below is
                    // indented to 30 pixels and is 40 pixels narrower than the page.
                    radioBtn.Size = new System.Drawing.Size(this.Width - (2 * offset), 24);
                    currentY += radioBtn.Size.Height;
                    radioBtn.Text = format;
                    radioBtn.Tag = opt;
                    radioBtn.FlatStyle = FlatStyle.System;
                    this.Controls.Add(radioBtn);

                    Label lblDesc = new Label();
                    lblDesc.Location = new System.Drawing.Point(3 * offset, currentY);
                    lblDesc.Size = new System.Drawing.Size(this.Width - (4 * offset), 40);
                    lblDesc.Text = desc;
                    this.Controls.Add(lblDesc);
                    currentY += lblDesc.Size.Height;

                    currentY += offset;
                    // The page grows to fit. With two options, currentY ends at 10 + 74 + 74 =
                    // 158, so the height becomes 168.
                    this.Size = new Size(this.Size.Width, currentY + offset);
                }
            }

            // Controls are iterated in the order they were added, so with no saved selection the
            // first button is checked.
            foreach (Control c in this.Controls)
            {
                if (c is RadioButton)
                {
                    RadioButton rb = c as RadioButton;
                    // Tag is typed object, so == compares references and only the same option
                    // instance matches. If nothing matches, no button is checked.
                    if (ws.FilingInfo.SelectedEFileOption == null ||
                        ws.FilingInfo.SelectedEFileOption == rb.Tag)
                    {
                        rb.Checked = true;
                        break;
                    }
                }
            }
        }

        public override bool WizLeavingPage(Syvetix.WizardControl.NavigationDirection nd)
        {
            // All the buttons share one container, so at most one is checked. If none is, the
            // saved selection is left unchanged.
            foreach (Control c in this.Controls)
            {
                if (c is RadioButton)
                {
                    RadioButton rb = c as RadioButton;
                    if (rb.Checked)
                    {
                        ws.FilingInfo.SelectedEFileOption = (EFileOption)rb.Tag;
                        break;
                    }
                }
            }
            // Leaving never blocks, whichever the direction.
            return true;
        }
    }
}
