/*
 * Chooses the reader and writer kit for a filing from its Type and Jurisdiction. It falls back to
 * the old kit whenever no rule matches, including a null filing.
 */
using Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.Kits;
using System.Collections.Generic;

namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup
{
    public static class MultiCompanySetupKitFactory
    {
        /// <summary>
        /// Jurisdictions are compared exactly and case-sensitively, so "us-nj" falls back to the
        /// old kit.
        /// </summary>
        static readonly List<string> defaultTen95Types = new List<string>
        {
            "US", // Federal
            "US-NJ", // New Jersey state
            "US-RI", // Rhode Island state
        };
        public static IMultiCompanySetupKit GetMultiCompanySetupKit(AtlasEFiling eFiling)
        {
            IMultiCompanySetupKit rtn = new OldMultiCompanySetupKit();
            if (eFiling != null)
            {
                // A 1095-C filing in a jurisdiction not listed here also keeps the old kit.
                if (eFiling.Type == "1095-C")
                {

                    if (defaultTen95Types.Contains(eFiling.Jurisdiction))
                    {
                        rtn = new DefaultTen95MultiCompanySetupKit();
                    }
                    else if (eFiling.Jurisdiction == "US-DC")
                    {
                        rtn = new DCTen95MultiCompanySetupKit();
                    }
                }
            }
            return rtn;
        }
    }
}
