using System.Windows.Forms;

namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupWriting.Writers
{
    /// <summary>
    /// A class that takes the BNC entered for each requested business name
    /// and writes it back into the xml so the user can re-submit it to the server.
    /// </summary>
    public abstract class Ten95MultiCompanySetupWriter : IMultiCompanySetupWriter
    {
        /// <summary>
        /// Subclasses supply only how a BNCC is written into one original match string.
        /// </summary>
        protected abstract string InjectNewValueIntoTheOriginalMatchKey(string originalEFileStringMatch, string newBNCC);
        /// <summary>
        /// Goes through the controls in the multiCompanyNCCPanel and writes the 
        /// BNCC into the document
        /// </summary>
        /// <param name="multiCompanyNCCPanel">the panel holding the BNC input controls</param>
        /// <param name="currentXML">the xml to manipulate</param>
        /// <returns>A wrapping object that contains the number of errors, the error messages and the manipulated xml</returns>
        public MultiCompanySetupWriterResult ProcessXML(Panel multiCompanyNCCPanel, string currentXML)
        {
            int errorCount = 0;
            string errorText = null;
            string newXML = currentXML;

            // Navigate through the BNC input controls on the multiCompanyNCCPanel 
            // that display the Business Name along with the NCC.
            foreach (BNCCUtils.BNCInputControl bnc in multiCompanyNCCPanel.Controls)
            {
                // Empty or spaced codes are counted and skipped, and the rest are still written.
                // OutputXML can be partly updated when ErrorCount is nonzero.
                if (bnc.BNCC == null || bnc.BNCC.Length == 0)
                {
                    errorText = "Please enter your Name Control Code " + (bnc.BNCCompanyName != null ? " for " + bnc.BNCCompanyName.ToString() : "") + " before continuing.";
                    errorCount++;
                }
                else if (bnc.BNCC.IndexOf(" ") != -1)
                {
                    errorText = "Your Name Control Code " + (bnc.BNCCompanyName != null ? " for " + bnc.BNCCompanyName.ToString() : "") + " must not contain any spaces.";
                    errorCount++;
                }
                else
                {
                    string originalMatch = bnc.OriginalPassedInMatchString;
                    string replacementStr = InjectNewValueIntoTheOriginalMatchKey(originalMatch, bnc.BNCC);

                    // Replace changes every exact copy of the match text. A later section for the
                    // same name with different text keeps its old value, because the reader kept
                    // only the first match.
                    newXML = newXML.Replace(originalMatch, replacementStr);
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
