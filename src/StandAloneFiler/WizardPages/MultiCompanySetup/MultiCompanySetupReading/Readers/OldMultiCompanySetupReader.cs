using System.Windows.Forms;

namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupReading.Readers
{
    /// <summary>
    /// A class that is a wrapping object that houses the calculations from the old way of handling
    /// Multi Company NCC codes through the UI.
    /// </summary>
    public class OldMultiCompanySetupReader :  IMultiCompanySetupReader
    {
        /// <summary>
        /// The original method that used the basic label/textbox multCompanyNCCPanel for processing
        /// the multi company NCC codes.
        /// </summary>
        /// <param name="inputXML">the xml to analyze</param>
        /// <returns>A wrapping object that contains the controls and the number of unique business names</returns>
        public MultiCompanySetupReaderResult ReadInputXML(string inputXML)
        {
            // The lazy match stops at the first closing tag. Every match becomes a row, so a
            // repeated name gives repeated rows and is counted twice.
            string regex = @"<irs:BusinessNameLine1>(?<Name>.*?)</irs:BusinessNameLine1>";
            System.Text.RegularExpressions.MatchCollection m = System.Text.RegularExpressions.Regex.Matches(inputXML, regex);

            System.Collections.Generic.List<Control> controlsToAdd = new System.Collections.Generic.List<Control>();

            foreach (System.Text.RegularExpressions.Match match in m)
            {
                Panel pnl = new Panel();
                pnl.Dock = DockStyle.Top;
                pnl.Height = 30;

                const int LABEL_WIDTH = 220;

                Label lbl = new Label();
                lbl.Width = LABEL_WIDTH;
                lbl.Text = match.Groups["Name"].Value;
                lbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                lbl.Dock = DockStyle.Left;

                const int TEXT_WIDTH = 80;

                TextBox txt = new TextBox();
                // Tag holds the business name. The old writer uses it to find this company's name
                // line in the XML.
                txt.Tag = lbl.Text;
                txt.Width = TEXT_WIDTH;
                txt.CharacterCasing = CharacterCasing.Upper;
                // At most four characters, upper-cased as they are typed.
                txt.MaxLength = 4;
                txt.Dock = DockStyle.Left;

                // Both controls dock Left, and the one added later is placed further left, so
                // adding the textbox first puts the label before it.
                pnl.Controls.Add(txt);
                pnl.Controls.Add(lbl);

                controlsToAdd.Add(pnl);
            }

            var businessNameCount = m.Count;

            return new MultiCompanySetupReaderResult(controlsToAdd, businessNameCount);
        }
    }
}
