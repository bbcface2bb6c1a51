/*
 * Shows one company's name with an editable box for its name control code, filled from a regex
 * match made with a BNCCUtilities pattern, either a pipe-delimited DC record or an XML section.
 * Callers read back BNCC and OriginalPassedInMatchString to pass to the matching Inject method.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Syvetix.StandAloneFiler.BNCCUtils
{
    public partial class BNCInputControl : UserControl
    {
        private Match originalMatch;

        public BNCInputControl()
            : base()
        {
            InitializeComponent();
        }

        public BNCInputControl(Match regexMatch)
            : base()
        {
            InitializeComponent();

            this.originalMatch = regexMatch;
            // A US-DC pipe match ("|NAME|CODE|BUS|") holds the name, then the code or, before one is written, the name.
            if (this.originalMatch.ToString().EndsWith("|BUS|"))
            {
                string[] fields = this.originalMatch.ToString().Split('|');
                this.lblCompanyName.Text = fields[1];
                // Leaves the box empty while the code field still holds the name, and turns &amp;
                // back into & to undo the escaping the Inject methods add.
                this.txtBNC.Text = fields[2] == fields[1] ? "" : fields[2].Replace("&amp;", "&");
                // Returning here skips the XML lookups below, which would find nothing in a pipe
                // record.
                return;
            }
            // Populate out the data.
            this.lblCompanyName.Text = BNCCUtilities.GetInnerTextFromOriginalFullRegexMatch(BNCCUtilities.FilingType.Ten95C, BNCCUtilities.TagName.CompanyName, this.originalMatch.ToString());
            // With no BNCC element in the match, the lookup returns an empty string, so the box
            // starts blank.
            this.txtBNC.Text = BNCCUtilities.GetInnerTextFromOriginalFullRegexMatch(BNCCUtilities.FilingType.Ten95C, BNCCUtilities.TagName.BNCC, this.originalMatch.ToString()).Replace("&amp;", "&");
        }

        public string BNCCompanyName
        {
            get
            {
                return this.lblCompanyName.Text;
            }
        }

        public string BNCC
        {
            get
            {
                return this.txtBNC.Text;
            }
            set
            {
                this.txtBNC.Text = value;
            }
        }

        /// <summary>
        /// Works only on instances built with the Match constructor, since the parameterless one
        /// leaves originalMatch unset.
        /// </summary>
        public string OriginalPassedInMatchString
        {
            get
            {
                return this.originalMatch.ToString();
            }
        }
    }
}
