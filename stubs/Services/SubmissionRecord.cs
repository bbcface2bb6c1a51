// Shared by the stand-ins for the remote filing services (secure service, 94x forms service, legacy
// service, agency upload clients): one stored submission, kept as record.xml in its folder under
// StandInFolder.Sub("FilingService")/Submissions.
using System;
using System.Xml;
using System.Xml.Linq;

namespace StandIn.Services
{
    /// <summary>
    /// What came with one upload and what happened to it since. Written and read as plain XML,
    /// one element per field.
    /// </summary>
    internal class SubmissionRecord
    {
        public string ID;
        /// <summary>Which stand-in took it: "SecureService", "Forms94x" or "InternetFiler:&lt;agency&gt;".</summary>
        public string Kind;
        public int CompanyID;
        public string CompanyName;
        public string TheirCompanyName;
        public string TaxType;
        public string SubType;
        public DateTime ReportingPeriod;
        public string ContactName;
        public string ContactEmail;
        public string ContactPhone;
        public int CRMContactID;
        public bool SendTest;
        public string BrandCompanyName;
        public string SupportName;
        public string OriginalSubmissionID;
        /// <summary>SHA-256 of the data password the client made for this upload; the password itself is not kept.</summary>
        public string DataPasswordHash;
        public int SnapshotID;
        /// <summary>Name of the stored file in the submission's folder.</summary>
        public string FileName;
        public long FileLength;
        /// <summary>Extra things that came with the upload, e.g. the names of a web site's inputs.</summary>
        public string Details;
        public DateTime UploadedTime;
        public int StatusQueries;
        public DateTime? SubmittedTime;
        public DateTime? CancelledTime;
        public string CancelReason;

        public XElement ToXml()
        {
            return new XElement("Submission",
                new XElement("ID", this.ID),
                new XElement("Kind", this.Kind),
                new XElement("CompanyID", this.CompanyID),
                new XElement("CompanyName", this.CompanyName),
                new XElement("TheirCompanyName", this.TheirCompanyName),
                new XElement("TaxType", this.TaxType),
                new XElement("SubType", this.SubType),
                new XElement("ReportingPeriod", this.ReportingPeriod),
                new XElement("ContactName", this.ContactName),
                new XElement("ContactEmail", this.ContactEmail),
                new XElement("ContactPhone", this.ContactPhone),
                new XElement("CRMContactID", this.CRMContactID),
                new XElement("SendTest", this.SendTest),
                new XElement("BrandCompanyName", this.BrandCompanyName),
                new XElement("SupportName", this.SupportName),
                new XElement("OriginalSubmissionID", this.OriginalSubmissionID),
                new XElement("DataPasswordHash", this.DataPasswordHash),
                new XElement("SnapshotID", this.SnapshotID),
                new XElement("FileName", this.FileName),
                new XElement("FileLength", this.FileLength),
                new XElement("Details", this.Details),
                new XElement("UploadedTime", this.UploadedTime),
                new XElement("StatusQueries", this.StatusQueries),
                new XElement("SubmittedTime", this.SubmittedTime),
                new XElement("CancelledTime", this.CancelledTime),
                new XElement("CancelReason", this.CancelReason));
        }

        public static SubmissionRecord FromXml(XElement e)
        {
            SubmissionRecord r = new SubmissionRecord();
            r.ID = Text(e, "ID");
            r.Kind = Text(e, "Kind");
            r.CompanyID = (int)e.Element("CompanyID");
            r.CompanyName = Text(e, "CompanyName");
            r.TheirCompanyName = Text(e, "TheirCompanyName");
            r.TaxType = Text(e, "TaxType");
            r.SubType = Text(e, "SubType");
            r.ReportingPeriod = (DateTime)e.Element("ReportingPeriod");
            r.ContactName = Text(e, "ContactName");
            r.ContactEmail = Text(e, "ContactEmail");
            r.ContactPhone = Text(e, "ContactPhone");
            r.CRMContactID = (int)e.Element("CRMContactID");
            r.SendTest = (bool)e.Element("SendTest");
            r.BrandCompanyName = Text(e, "BrandCompanyName");
            r.SupportName = Text(e, "SupportName");
            r.OriginalSubmissionID = Text(e, "OriginalSubmissionID");
            r.DataPasswordHash = Text(e, "DataPasswordHash");
            r.SnapshotID = (int)e.Element("SnapshotID");
            r.FileName = Text(e, "FileName");
            r.FileLength = (long)e.Element("FileLength");
            r.Details = Text(e, "Details");
            r.UploadedTime = (DateTime)e.Element("UploadedTime");
            r.StatusQueries = (int)e.Element("StatusQueries");
            r.SubmittedTime = Time(e, "SubmittedTime");
            r.CancelledTime = Time(e, "CancelledTime");
            r.CancelReason = Text(e, "CancelReason");
            return r;
        }

        /// <summary>
        /// The subtype without the "NEWAUTO" marker that the automatic submit pages add, so that
        /// "MISC NEWAUTO" and "MISC" name the same kind of return.
        /// </summary>
        public static string PlainSubType(string subType)
        {
            return (subType ?? "").Replace("NEWAUTO", "").Trim();
        }

        private static string Text(XElement e, string name)
        {
            XElement child = e.Element(name);
            return child == null || child.IsEmpty ? null : child.Value;
        }

        private static DateTime? Time(XElement e, string name)
        {
            string s = Text(e, name);
            return string.IsNullOrEmpty(s) ? (DateTime?)null : XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.RoundtripKind);
        }
    }
}
