// Stand-in for the secure filing web service's client, which cannot be reached here: stores uploads
// under StandInServiceFolder (FilingService/Submissions), reports their status from what was stored
// and answers look-ups from the data files in stubs/Services/Data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using StandIn.Services;

namespace GSClientSecurityCommon.GSSecureService
{
    /// <summary>
    /// The operations of the secure filing service. Any service key is taken.
    /// </summary>
    public class GSSecureServiceSoapClient
    {
        /// <summary>
        /// The data password this client was made with (see GSService); only a hash of it is
        /// stored with an upload.
        /// </summary>
        protected string dataPassword;

        /// <summary>
        /// Refuses an empty file or one that does not decompress (null, with the reason in
        /// message); otherwise stores it with what came with it and returns its ID, such as
        /// "EFP0000712345".
        /// </summary>
        public string UploadSubmission(string serviceKey, bool sendTest, int companyID, string companyName, DateTime reportingPeriod,
            string taxType, string subType, string contactName, string contactEmail, string contactPhone, byte[] returnFile,
            string brandCompanyName, string supportName, out string message)
        {
            return this.UploadSubmissionWithOrigSubID(serviceKey, sendTest, companyID, companyName, reportingPeriod, taxType, subType,
                contactName, contactEmail, contactPhone, returnFile, brandCompanyName, supportName, null, out message);
        }

        /// <summary>
        /// UploadSubmission for a return that corrects an earlier one; the original submission ID
        /// is stored with it.
        /// </summary>
        public string UploadSubmissionWithOrigSubID(string serviceKey, bool sendTest, int companyID, string companyName, DateTime reportingPeriod,
            string taxType, string subType, string contactName, string contactEmail, string contactPhone, byte[] returnFile,
            string brandCompanyName, string supportName, string originalSubmissionID, out string message)
        {
            message = FilingStore.CheckCompressed(returnFile);
            if (message != null)
                return null;

            SubmissionRecord r = new SubmissionRecord();
            r.ID = FilingStore.NewSubmissionID("EFP", returnFile);
            r.Kind = "SecureService";
            r.SendTest = sendTest;
            r.CompanyID = companyID;
            r.CompanyName = companyName;
            r.ReportingPeriod = reportingPeriod;
            r.TaxType = taxType;
            r.SubType = subType;
            r.ContactName = contactName;
            r.ContactEmail = contactEmail;
            r.ContactPhone = contactPhone;
            r.BrandCompanyName = brandCompanyName;
            r.SupportName = supportName;
            r.OriginalSubmissionID = originalSubmissionID;
            r.DataPasswordHash = FilingStore.Sha256(this.dataPassword);
            r.FileName = "return.gz";
            FilingStore.AddSubmission(r, returnFile);
            message = "";
            return r.ID;
        }

        /// <summary>
        /// "Pending" at the first query after the upload, "Submitted" after; "Aborted" once
        /// cancelled (or for an unknown ID), with the reason in message.
        /// </summary>
        public string GetSubStatus(out string message, string serviceKey, string eFileID)
        {
            return FilingStore.Status(eFileID, out message);
        }

        /// <summary>
        /// Cancels a submission that is not submitted yet; false otherwise.
        /// </summary>
        public bool CancelSubsmission(string serviceKey, string eFileID)
        {
            return FilingStore.Cancel(eFileID);
        }

        /// <summary>
        /// The stored facts of a submission as parallel key and value arrays (CompanyName,
        /// TransmittedTime, Status, EFileID, AcknowledgedTime, GTXKey, ErrorString, TaxType,
        /// SubType, ReportingPeriod, SendTest); false when there is no such submission.
        /// </summary>
        public bool GetGenericEFileStatus(out string[] keys, out string[] values, string eFileID)
        {
            keys = null;
            values = null;
            if (FilingStore.Find(eFileID) == null)
                return false;

            string message;
            string status = FilingStore.Status(eFileID, out message);
            SubmissionRecord r = FilingStore.Find(eFileID);
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            pairs.Add(new KeyValuePair<string, string>("CompanyName", r.CompanyName ?? ""));
            pairs.Add(new KeyValuePair<string, string>("TransmittedTime", r.UploadedTime.ToString("MM/dd/yyyy hh:mm tt")));
            pairs.Add(new KeyValuePair<string, string>("Status", status));
            pairs.Add(new KeyValuePair<string, string>("EFileID", r.ID));
            // No agency acknowledges anything here, so there is no acknowledged time or key.
            pairs.Add(new KeyValuePair<string, string>("AcknowledgedTime", ""));
            pairs.Add(new KeyValuePair<string, string>("GTXKey", ""));
            pairs.Add(new KeyValuePair<string, string>("ErrorString", status == "Aborted" ? message ?? "" : ""));
            pairs.Add(new KeyValuePair<string, string>("TaxType", r.TaxType ?? ""));
            pairs.Add(new KeyValuePair<string, string>("SubType", r.SubType ?? ""));
            pairs.Add(new KeyValuePair<string, string>("ReportingPeriod", r.ReportingPeriod.ToString("MM/dd/yyyy")));
            pairs.Add(new KeyValuePair<string, string>("SendTest", r.SendTest.ToString()));

            keys = pairs.ConvertAll(p => p.Key).ToArray();
            values = pairs.ConvertAll(p => p.Value).ToArray();
            return true;
        }

        /// <summary>
        /// The filing deadline by the rules of Deadlines.xml; throws when no rule fits.
        /// </summary>
        public DateTime GetEfileDeadline(string serviceKey, DateTime reportingDate, string jurisdictionAbbr, string taxType, string subType)
        {
            return ServiceData.Deadline(reportingDate, jurisdictionAbbr, taxType, subType);
        }

        /// <summary>
        /// Whether InHouse.xml lists the company as an in-house (test) company.
        /// </summary>
        public bool IsInHouse(string webKey, int parentCompanyID)
        {
            return ServiceData.IsInHouse(parentCompanyID);
        }

        /// <summary>
        /// The transmittal forms of TransForms.xml for the spec (none when it has none).
        /// </summary>
        public TransFormInfo[] GetTransForms(int specID)
        {
            List<TransFormInfo> list = new List<TransFormInfo>();
            foreach (KeyValuePair<string, byte[]> form in ServiceData.TransForms(specID))
            {
                list.Add(new TransFormInfo { transname = form.Key, specbytes = form.Value });
            }
            return list.ToArray();
        }

        /// <summary>
        /// The web-automation script of SutaScripts.xml for the spec, or null.
        /// </summary>
        public byte[] GetSutaAutoSpec(string servicePassword, int specID)
        {
            return ServiceData.SutaScript(specID);
        }

        /// <summary>
        /// The contact's CRM ID (CrmContacts.xml, then the store's Contacts.xml, where a new
        /// contact is added); a FaultException when the e-mail's domain is refused.
        /// </summary>
        public int GetCRMContactID(string serviceKey, string name, string email, string phone, int parentCompanyID)
        {
            return ServiceData.CrmContactID(parentCompanyID, name, email, phone);
        }

        /// <summary>
        /// The instructions of Instructions.xml for the Atlas e-file ID and submission type, or
        /// "" when there are none.
        /// </summary>
        public string GetAtlasFilingOrPaymentInstructions(string authKey, string atlasEFileID, string submissionType)
        {
            return ServiceData.Instructions(atlasEFileID, submissionType);
        }

        /// <summary>
        /// The value of HashValues.xml under that name, or null.
        /// </summary>
        public string GetGsServiceHashValue(string serviceKey, string name)
        {
            return ServiceData.HashValue(name);
        }

        /// <summary>
        /// The provider's TCC of FireTCC.xml for the tax type, or null.
        /// </summary>
        public string GetFireTCC(string serviceKey, string taxType)
        {
            return ServiceData.FireTcc(taxType);
        }

        /// <summary>
        /// Appends the issue to ClientIssues.log of the store.
        /// </summary>
        public void LogClientIssue(string key, IssueType issueType, string type, string jurisdiction, string message)
        {
            FilingStore.Append("ClientIssues.log", string.Format("{0} type=({1}) jurisdiction=({2}){3}{4}",
                issueType, type, jurisdiction, Environment.NewLine, message));
        }

        /// <summary>
        /// Appends the usage record and the .NET versions to Usage.log of the store.
        /// </summary>
        public void FederalConfiguration3(string serviceKey, VoyeurInformation info, string[] dotNetVersions)
        {
            StringWriter xml = new StringWriter();
            new XmlSerializer(typeof(VoyeurInformation)).Serialize(xml, info);
            FilingStore.Append("Usage.log", "versions=(" + string.Join(", ", dotNetVersions ?? new string[0]) + ")" + Environment.NewLine + xml);
        }

        /// <summary>
        /// Keeps the EEO file with who sent it in a new folder under EEOMail of the store, as the
        /// mail the service would send.
        /// </summary>
        public void EmailEEOFile(string serviceKey, int parentCompanyID, string companyName, string contactName, string contactEmail, byte[] content)
        {
            string dir = FilingStore.NewFolder("EEOMail");
            File.WriteAllBytes(Path.Combine(dir, "EEOFile.dat"), content ?? new byte[0]);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            sb.AppendLine("ParentCompanyID: " + parentCompanyID);
            sb.AppendLine("CompanyName: " + companyName);
            sb.AppendLine("ContactName: " + contactName);
            sb.AppendLine("ContactEmail: " + contactEmail);
            sb.AppendLine("Attachment: EEOFile.dat (" + (content == null ? 0 : content.Length) + " bytes)");
            File.WriteAllText(Path.Combine(dir, "mail.txt"), sb.ToString());
        }
    }
}
