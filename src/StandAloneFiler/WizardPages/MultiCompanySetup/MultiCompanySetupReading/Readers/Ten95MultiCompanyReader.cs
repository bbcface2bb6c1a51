/*
 * Base for the 1095-C readers. It turns each regex match into a BNCInputControl and keeps only the
 * first control for each company name.
 */
using Syvetix.StandAloneFiler.BNCCUtils;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupReading.Readers
{
    public class Ten95MultiCompanyReader
    {
        protected void ReadBusinessNamesFromRegex(MatchCollection matchCollection)
        {
            foreach (Match match in matchCollection)
            {
                var bncWithBusinessName = new BNCInputControl(match) { Dock = DockStyle.Top };
                // The comparison is exact and case-sensitive, so "ABC Co" and "abc co" each get a
                // control.
                if (!foundBusinessNames.Contains(bncWithBusinessName.BNCCompanyName))
                {
                    controlsToAdd.Add(bncWithBusinessName);
                    foundBusinessNames.Add(bncWithBusinessName.BNCCompanyName);
                }
            }
        }

        /// <summary>
        /// These lists are never cleared, so results build up across calls on one instance;
        /// subclasses return them directly.
        /// </summary>
        protected List<Control> controlsToAdd = new List<Control>();
        protected List<string> foundBusinessNames = new List<string>();
    }
}
