// Part of the EFP library (the maker's e-file engine cannot be had here): maps the filer's jurisdiction,
// tax type and sub type to the Atlas jurisdiction and type, the same way EFPCreator does.
using System;

namespace Syvetix.EFP
{
    /// <summary>
    /// The Atlas jurisdiction and type of a filing given in the filer's terms.
    /// Jurisdiction: "US" stays, "CAN" becomes "CA", a province ("QC") becomes "CA-QC", any other two
    /// letters ("OH") become "US-OH", longer values pass through.
    /// Type: "1099" with sub type "MISC" becomes "1099-MISC", "RL1" becomes "RL-1", "W2" becomes
    /// "Annual Withholding", "Suta" "Unemployment", "NewHire" "New Hire"; other types pass through.
    /// </summary>
    public class JurType
    {
        public JurType(string jurisdictionAbbr, string taxType, string subType)
        {
            this.AtlasJurisdiction = GetAtlasJurisdiction(jurisdictionAbbr);
            this.AtlasType = GetAtlasType(taxType, subType);
        }

        public string AtlasJurisdiction { get; private set; }

        public string AtlasType { get; private set; }

        private static string GetAtlasJurisdiction(string abbr)
        {
            if (abbr == null || abbr == "US")
                return abbr;
            if (abbr == "CAN")
                return "CA";
            if (Jurisdictions.Provinces.ContainsKey(abbr))
                return "CA-" + abbr;
            if (abbr.Length == 2)
                return "US-" + abbr;
            return abbr;
        }

        private static string GetAtlasType(string taxType, string subType)
        {
            if (taxType == null)
                return null;
            if (taxType == "1099" && !string.IsNullOrEmpty(subType))
                return "1099-" + subType;
            if (string.Equals(taxType.Replace("-", "").Replace(" ", ""), "RL1", StringComparison.OrdinalIgnoreCase))
                return "RL-1";
            if (taxType == "W2")
                return "Annual Withholding";
            if (taxType == "Suta")
                return "Unemployment";
            if (taxType == "NewHire")
                return "New Hire";
            return taxType;
        }
    }
}
