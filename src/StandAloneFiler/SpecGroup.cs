using System;
using GSClientSecurityCommon.GSSecureService;

namespace Syvetix.StandAloneFiler
{
    /// <summary>
    /// SpecGroups represent a grouping of EFileOptions.  They will be the basis for
    /// filing.  
    /// </summary>
    [Serializable]
    public class SpecGroup
    {
        /// <summary>The tax type of this spec group.  (e.g. 940, 941, W-2, etc)</summary>
        public string TaxType;

        /// <summary>The subtype for this spec group.  Can be null or an empty string when not used.</summary>
        public string SubType;

        /// <summary>The jurisdiction abbreviation for this spec group.  (e.g. AL, GA, FL, etc)</summary>
        public string JurisdictionAbbr;

        /// <summary>The full jurisdiction name for this spec group.  (e.g. APP - AL, DORS - GA, FDOR - FL)</summary>
        public string JurisdictionName;

        /// <summary>Holds internet submission options.</summary>
        public EFileOption[] InternetOptions;

        /// <summary>Holds media submission options.</summary>
        public EFileOption[] MediaOptions;

        /// <summary>The name property is just an abbreviation of ABBR - TYPE(Subtype).</summary>
        public string Name
        {
            // Example: "GA", "W-2", "Local" gives "GA - W-2 (Local)"; a blank subtype is omitted.
            // Never null or empty, so FullTaxType always uses it when SpecGroup exists.
            get { return string.Format("{0} - {1}{2}", this.JurisdictionAbbr, this.TaxType, this.SubType != null && this.SubType.Trim().Length != 0 ? " (" + this.SubType + ")" : null); }
        }

        public SpecGroup() { }
        public SpecGroup(SpecGroupWS group)
        {
            // A null source leaves every field null, so the OlderFilingInfo pass-through
            // properties return null.
            if (group == null) return;
            this.TaxType = group.TaxType;
            this.SubType = group.SubType;
            this.JurisdictionAbbr = group.JurisdictionAbbr;
            this.JurisdictionName = group.JurisdictionName;
            // Each option array stays null when its source is null, so callers must check both
            // arrays before use.
            if (group.InternetOptions != null)
            {
                this.InternetOptions = new EFileOption[group.InternetOptions.Length];
                for (int i = 0; i < this.InternetOptions.Length; i++)
                    this.InternetOptions[i] = new EFileOption(group.InternetOptions[i]);
            }
            if (group.MediaOptions != null)
            {
                this.MediaOptions = new EFileOption[group.MediaOptions.Length];
                for (int i = 0; i < this.MediaOptions.Length; i++)
                    this.MediaOptions[i] = new EFileOption(group.MediaOptions[i]);
            }
        }

        public SpecGroup(string taxtype, string subtype, string jurAbbr)
        {
            this.TaxType = taxtype;
            this.SubType = subtype;
            this.JurisdictionAbbr = jurAbbr;
            // JurisdictionName is set to "" so OutputDirectory builds a path without it.
            this.JurisdictionName = "";
            this.InternetOptions = null;
            this.MediaOptions = null;
        }
    }
}
