// Stand-in for the data types of the secure filing web service, which cannot be reached here:
// plain classes with the members the program reads and writes.
using System;

namespace GSClientSecurityCommon.GSSecureService
{
    /// <summary>
    /// A group of specs for one jurisdiction, tax type and subtype, with its internet and media
    /// e-file options.
    /// </summary>
    [Serializable]
    public class SpecGroupWS
    {
        public string TaxType { get; set; }
        public string SubType { get; set; }
        public string JurisdictionAbbr { get; set; }
        public string JurisdictionName { get; set; }
        public EFileOptionWS[] InternetOptions { get; set; }
        public EFileOptionWS[] MediaOptions { get; set; }
    }

    /// <summary>
    /// One way of filing a spec, with its instructions and agency.
    /// </summary>
    [Serializable]
    public class EFileOptionWS
    {
        public string JurisdictionAbbr { get; set; }
        public string TaxType { get; set; }
        public string SubType { get; set; }
        public int SpecID { get; set; }
        public string Format { get; set; }
        public string Description { get; set; }
        public string Instructions1 { get; set; }
        public string Instructions2 { get; set; }
        public string Instructions3 { get; set; }
        public string Instructions4 { get; set; }
        public string Instructions5 { get; set; }
        public AgencyInfoWS AgencyInfo { get; set; }
    }

    /// <summary>
    /// An agency's address and contact.
    /// </summary>
    [Serializable]
    public class AgencyInfoWS
    {
        public string AgencyName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public string ContactName { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhone { get; set; }
        public string ContactPhoneExt { get; set; }
        public string ContactFax { get; set; }
    }

    /// <summary>
    /// The layout facts of one spec.
    /// </summary>
    [Serializable]
    public class SpecInfoWS
    {
        public int SpecID { get; set; }
        public string JurisdictionName { get; set; }
        public string JurisdictionAbbr { get; set; }
        public int JurisdictionID { get; set; }
        public string TaxType { get; set; }
        public string SubType { get; set; }
        public string FileName { get; set; }
        public int LineLength { get; set; }
        public bool NoCRLF { get; set; }
    }

    /// <summary>
    /// A transmittal form of a spec: its name and its form definition (XML bytes).
    /// </summary>
    [Serializable]
    public class TransFormInfo
    {
        public string transname { get; set; }
        public byte[] specbytes { get; set; }
    }

    /// <summary>
    /// The registration block of a .gsf file.
    /// </summary>
    [Serializable]
    public class ServiceFormRegistrationInfo
    {
        public int parentcompid { get; set; }
        public int formregistrationid { get; set; }
        public int maxemps { get; set; }
    }

    /// <summary>
    /// The kinds of issue a client reports with LogClientIssue.
    /// </summary>
    public enum IssueType
    {
        CustomIssue,
        MissingSubmissionInstructions
    }

    /// <summary>
    /// The filing a page is showing instructions for.
    /// </summary>
    [Serializable]
    public class TrackerCollection
    {
        public string FilingType { get; set; }
        public string FilingJurisdiction { get; set; }
    }

    /// <summary>
    /// The usage record the file builder sends with FederalConfiguration3.
    /// </summary>
    [Serializable]
    public class VoyeurInformation
    {
        public string RegistrationKey { get; set; }
        public string CompanyName { get; set; }
        public string ActualCompanyName { get; set; }
        public string TheirID { get; set; }
        public int AccountingPackageID { get; set; }
        public int SpecID { get; set; }
        public DateTime ReportingDate { get; set; }
        public int TotalEmployees { get; set; }
        public bool Succeeded { get; set; }
        public bool Is94x { get; set; }
        public bool FromGSC { get; set; }
        public bool FromAdvancedMode { get; set; }
        public bool FromMerged { get; set; }
        public bool Online { get; set; }
        public string OperatingSystem { get; set; }
        public int TotalRAM { get; set; }
    }
}
