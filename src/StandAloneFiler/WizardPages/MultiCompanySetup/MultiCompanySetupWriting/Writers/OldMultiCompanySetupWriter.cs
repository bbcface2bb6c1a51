using System.Windows.Forms;

namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupWriting.Writers
{
    /// <summary>
    /// A class that is a wrapping object that houses the calculations from the old way of handling
    /// Multi Company NCC codes through the UI.
    /// </summary>
    public class OldMultiCompanySetupWriter :  IMultiCompanySetupWriter
    {
        /// <summary>
        /// The original method that used the basic label/textbox multCompanyNCCPanel for processing
        /// the multi company NCC codes.
        /// </summary>
        /// <param name="multiCompanyNCCPanel">the standard label/textbox combo</param>
        /// <param name="currentXML">the xml to manipulate</param>
        /// <returns>A wrapping object that contains the number of errors, the error messages and the manipulated xml</returns>
        public MultiCompanySetupWriterResult ProcessXML(Panel multiCompanyNCCPanel, string currentXML)
        {
            int errorCount = 0;
            string errorText = null;
            string newXML = currentXML;

            //  Remove any existing BusinessNameControlTxt elements that may exist in our
            // previously generated xml document to avoid duplicates

            string tag = "<irs:BusinessNameControlTxt";
            string endtag = "/irs:BusinessNameControlTxt>";

            // Each pass removes the span from the first opening tag to the first closing tag. Old
            // codes are gone before new ones go in, so rerunning adds no duplicates.
            while (newXML.IndexOf(tag) != -1)
            {
                int start = newXML.IndexOf(tag);
                int end = newXML.IndexOf(endtag) + endtag.Length;

                newXML = newXML.Remove(start, end - start);
            }

            // Navigate through our controls on the multiCompanyNCCPanel 
            // The panels have a layout of label/textbox that
            // display the Business Name along with the NCC.
            foreach (Panel pnl in multiCompanyNCCPanel.Controls)
            {
                foreach (Control c in pnl.Controls)
                {
                    TextBox tb = c as TextBox;
                    if (tb != null)
                    {
                        // A bad entry is counted and skipped while valid ones are still written.
                        // The XML can come back partly updated alongside errors.
                        if (tb.Text == null || tb.Text.Length == 0)
                        {
                            errorText = "Please enter your Name Control Code " + (tb.Tag != null ? " for " + tb.Tag.ToString() : "") + " before continuing.";
                            errorCount++;
                        }
                        else if (tb.Text.IndexOf(" ") != -1)
                        {
                            errorText = "Your Name Control Code " + (tb.Tag != null ? " for " + tb.Tag.ToString() : "") + " must not contain any spaces.";
                            errorCount++;
                        }
                        else
                        {
                            // If we have valid code insert it into our document.
                            string compareStr = "</irs:BusinessName>";
                            // For a code of ABCD, the closing BusinessName tag is followed by
                            // <irs:BusinessNameControlTxt>ABCD</irs:BusinessNameControlTxt>.
                            string replacementStr = "</irs:BusinessName> \r\n <irs:BusinessNameControlTxt>" + tb.Text + "</irs:BusinessNameControlTxt>";

                            // Only after this company's own name: the first closing tag that follows its name line.
                            int at = newXML.IndexOf(compareStr, newXML.IndexOf("<irs:BusinessNameLine1>" + tb.Tag + "</irs:BusinessNameLine1>"));
                            // A missing name line or closing tag makes IndexOf or Remove throw
                            // ArgumentOutOfRangeException. Two rows with the same name both land
                            // after the first occurrence of that name.
                            newXML = newXML.Remove(at, compareStr.Length).Insert(at, replacementStr);
                        }
                    }
                }
            }

            // Now return the manipulated doc.
            return new MultiCompanySetupWriterResult
            {
                ErrorCount = errorCount,
                ErrorText = errorText,
                OutputXML = newXML
            };
        }
    }
}
