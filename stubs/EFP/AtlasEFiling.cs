// The EFP library's data types (the maker's e-file engine cannot be had here): AtlasEFiling is the filing
// descriptor that the EFP builder writes to AtlasEFiling.xml and the SubmitterWizard reads back.
using System;

namespace Syvetix
{
    /// <summary>
    /// One Atlas e-filing: the form, jurisdiction and period it files, how it is submitted, and the contact
    /// and submission ID recorded for it. XML-serialized as AtlasEFiling.xml, one element per property.
    /// </summary>
    public class AtlasEFiling
    {
        public AtlasEFiling()
        {
        }

        /// <summary>The filing's Atlas ID, as EFPCore.GetAtlasID gives it.</summary>
        public int AtlasID { get; set; }

        /// <summary>The Atlas type of the filing, e.g. "1099-MISC", "1095-C" or "Annual Withholding".</summary>
        public string Type { get; set; }

        /// <summary>The Atlas jurisdiction, e.g. "US", "US-NJ", "US-PA-880000", "CA" or "CA-QC".</summary>
        public string Jurisdiction { get; set; }

        public EFP.SubmissionType SubmissionType { get; set; }

        public DateTime ReportingPeriodBeginDate { get; set; }

        public DateTime ReportingPeriodEndDate { get; set; }

        public string ReturnName { get; set; }

        public string AgencyName { get; set; }

        public string FriendlyDisplayName { get; set; }

        /// <summary>"SNAILMAIL" for a filing mailed on media; any other value for an electronic one.</summary>
        public string DefaultSubmissionMethod { get; set; }

        /// <summary>The jurisdiction abbreviation, tax type and sub type of the filing in the filer's own terms.</summary>
        public string CrmJurisdiction { get; set; }

        public string CrmMagMediaType { get; set; }

        public string CrmSubType { get; set; }

        public bool HasSpec { get; set; }

        /// <summary>Path of the payroll input XML the filing was built from.</summary>
        public string InputXml { get; set; }

        public string ContactName { get; set; }

        public string ContactPhone { get; set; }

        public string ContactPhoneExt { get; set; }

        public string ContactEmail { get; set; }

        /// <summary>The ID the submission got; null until the filing is submitted.</summary>
        public string SubmissionID { get; set; }
    }
}
