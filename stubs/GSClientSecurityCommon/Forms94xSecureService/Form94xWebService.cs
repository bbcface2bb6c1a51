// Stand-in for the 94x forms web service, which cannot be reached here: stores filing snapshots
// under StandInServiceFolder (FilingService/Snapshots) and submits them into the same store as the
// secure filing service's uploads.
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using System.Xml.Linq;
using StandIn.Services;

namespace GSClientSecurityCommon.Forms94xSecureService
{
    /// <summary>
    /// Snapshot upload, look-up, validation and submission. Any key is taken.
    /// </summary>
    public class Form94xWebService
    {
        /// <summary>
        /// Stores the snapshot with the company, EIN, Atlas e-filing ID, the 94x form that
        /// Forms94x.xml gives for that e-filing (0 when not listed) and the reporting date, and
        /// returns its ID.
        /// </summary>
        public int UploadFilingSnapshotData(string key, int companyID, string ein, int atlasEFilingID, DateTime reportingDate, byte[] data)
        {
            if (data == null || data.Length == 0)
                throw new FaultException("The filing snapshot is empty.");
            return FilingStore.AddSnapshot(companyID, ein, atlasEFilingID, ServiceData.FormIDOfAtlasEFiling(atlasEFilingID), reportingDate, "Form94xWebService", data);
        }

        /// <summary>
        /// The ID of the latest snapshot stored for the company, EIN, reporting date and form (a
        /// snapshot of unknown form counts for either); 0 when there is none.
        /// </summary>
        public int GetExistingFilingSnapshotID(string key, int companyID, string ein, int formID, DateTime reportingDate)
        {
            XElement found = FilingStore.AllSnapshots()
                .Where(s => Fits(s, companyID, ein, formID, reportingDate))
                .OrderByDescending(s => (int)s.Element("ID"))
                .FirstOrDefault();
            return found == null ? 0 : (int)found.Element("ID");
        }

        /// <summary>
        /// Throws when the snapshot is not stored, belongs to another company, EIN, form or
        /// reporting date, or is not well-formed XML.
        /// </summary>
        public void ValidateFilingSnapshot(string key, int existingFilingSnapshotID, int companyID, string ein, int crmContactID, int formID, DateTime reportingDate)
        {
            byte[] data;
            this.Load(existingFilingSnapshotID, companyID, ein, formID, reportingDate, out data);
            try
            {
                using (XmlReader reader = XmlReader.Create(new MemoryStream(data), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    while (reader.Read())
                    {
                    }
                }
            }
            catch (XmlException ex)
            {
                throw new FaultException("Filing snapshot " + existingFilingSnapshotID + " is not valid: " + ex.Message);
            }
        }

        /// <summary>
        /// Submits the stored snapshot: it is stored as a submission (94x, subtype 941 or 940)
        /// into the store of the secure service, whose status and cancel calls then apply, and its
        /// ID, such as "FGS0000812345", is returned.
        /// </summary>
        public string BuildAndSubmitFilingSnapshot3(string key, int existingFilingSnapshotID, int companyID, string ein, int crmContactID, int formID, DateTime reportingDate, bool sendTest)
        {
            byte[] data;
            this.Load(existingFilingSnapshotID, companyID, ein, formID, reportingDate, out data);

            SubmissionRecord r = new SubmissionRecord();
            r.ID = FilingStore.NewSubmissionID("FGS", data);
            r.Kind = "Forms94x";
            r.CompanyID = companyID;
            r.TaxType = "94x";
            r.SubType = formID == 5 ? "940" : "941";
            r.ReportingPeriod = reportingDate;
            r.CRMContactID = crmContactID;
            r.SendTest = sendTest;
            r.SnapshotID = existingFilingSnapshotID;
            r.Details = "EIN " + ein + ", form ID " + formID;
            r.FileName = "snapshot.xml";
            FilingStore.AddSubmission(r, data);
            return r.ID;
        }

        private static bool Fits(XElement snapshot, int companyID, string ein, int formID, DateTime reportingDate)
        {
            int storedForm = (int)snapshot.Element("FormID");
            string date = snapshot.Element("ReportingDate").Value;
            return (int)snapshot.Element("CompanyID") == companyID
                && FilingStore.PlainEin(snapshot.Element("Ein").Value) == FilingStore.PlainEin(ein)
                && (storedForm == formID || storedForm == 0)
                && date.Length > 0 && XmlConvert.ToDateTime(date, XmlDateTimeSerializationMode.RoundtripKind).Date == reportingDate.Date;
        }

        private void Load(int snapshotID, int companyID, string ein, int formID, DateTime reportingDate, out byte[] data)
        {
            XElement snapshot = FilingStore.FindSnapshot(snapshotID, out data);
            if (snapshot == null)
                throw new FaultException("No filing snapshot " + snapshotID + " is on file.");
            if (!Fits(snapshot, companyID, ein, formID, reportingDate))
                throw new FaultException("Filing snapshot " + snapshotID + " is not for this company, EIN, form and reporting date.");
        }
    }
}
