// Stand-in for the EFP engine's submission service, which cannot be reached here: stores each submission
// (its build and arguments) under StandInFolder.Sub("EFP")/Submissions/<ID>, and contacts in
// StandInFolder.Sub("EFP")/Contacts.xml. The ID is computed from the submission; the status comes from
// what was stored and from the polls and cancels since.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Syvetix.EFP
{
    public static partial class EFPCore
    {
        private const string SubmissionFileName = "Submission.xml";
        private const string BuildResultFileName = "BuildResult.xml";

        private static string SubmissionsFolder
        {
            get { return Path.Combine(StandIn.StandInFolder.Sub("EFP"), "Submissions"); }
        }

        /// <summary>
        /// Stores the build and the arguments as a new submission and returns its ID: the first 16 hex
        /// digits of the SHA-1 of both, with "-2", "-3"... when the same submission was stored before.
        /// </summary>
        public static string SubmitForEFP(BuildResult build, SubmissionType submissionType, int atlasID, DateTime periodStart, DateTime periodEnd,
            DateTime reportingDate, DateTime dueDate, int parentCompanyID, string theirCompanyID, string theirCompanyName, int contactID,
            SourceWorkspaceType source, int companyID2, int companyID3, bool flag, object extra = null)
        {
            byte[] buildBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                new XmlSerializer(typeof(BuildResult)).Serialize(ms, build);
                buildBytes = ms.ToArray();
            }

            XElement submission = new XElement("Submission",
                new XAttribute("SubmissionType", submissionType),
                new XAttribute("AtlasID", atlasID),
                new XAttribute("PeriodStart", periodStart),
                new XAttribute("PeriodEnd", periodEnd),
                new XAttribute("ReportingDate", reportingDate),
                new XAttribute("DueDate", dueDate),
                new XAttribute("ParentCompanyID", parentCompanyID),
                new XAttribute("TheirCompanyID", theirCompanyID ?? string.Empty),
                new XAttribute("TheirCompanyName", theirCompanyName ?? string.Empty),
                new XAttribute("ContactID", contactID),
                new XAttribute("Source", source),
                new XAttribute("CompanyID2", companyID2),
                new XAttribute("CompanyID3", companyID3),
                new XAttribute("Flag", flag),
                new XAttribute("Extra", extra == null ? string.Empty : Convert.ToString(extra, CultureInfo.InvariantCulture)),
                new XAttribute("HasErrors", build.Errors.Any(e => e.Severity != EFPErrorSeverity.Warning)));

            string id;
            using (SHA1 sha = SHA1.Create())
            {
                byte[] args = Encoding.UTF8.GetBytes(submission.ToString());
                byte[] hash = sha.ComputeHash(buildBytes.Concat(args).ToArray());
                id = BitConverter.ToString(hash, 0, 8).Replace("-", "");
            }
            string baseID = id;
            for (int n = 2; Directory.Exists(Path.Combine(SubmissionsFolder, id)); n++)
            {
                id = baseID + "-" + n;
            }

            string folder = Path.Combine(SubmissionsFolder, id);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, BuildResultFileName), buildBytes);
            submission.Add(new XAttribute("ID", id), new XAttribute("Submitted", DateTime.Now), new XAttribute("Polls", 0), new XAttribute("Cancelled", false));
            submission.Save(Path.Combine(folder, SubmissionFileName));
            return id;
        }

        /// <summary>
        /// The status of a stored submission. Each call is a poll: the first gives Pending, the second Done
        /// (or Rejected when the build had errors), later ones Successful (or Failed). A cancelled submission
        /// is Cancelled. An unknown ID throws.
        /// </summary>
        public static SubmissionStatus GetSubmissionStatus(string submissionID)
        {
            string path = SubmissionFile(submissionID);
            if (!File.Exists(path))
                throw new ArgumentException(string.Format("There is no submission with the ID '{0}'.", submissionID));

            XElement submission = XElement.Load(path);
            if ((bool)submission.Attribute("Cancelled"))
                return SubmissionStatus.Cancelled;

            int polls = (int)submission.Attribute("Polls") + 1;
            submission.SetAttributeValue("Polls", polls);
            submission.Save(path);

            bool hasErrors = (bool)submission.Attribute("HasErrors");
            if (polls == 1)
                return SubmissionStatus.Pending;
            if (polls == 2)
                return hasErrors ? SubmissionStatus.Rejected : SubmissionStatus.Done;
            return hasErrors ? SubmissionStatus.Failed : SubmissionStatus.Successful;
        }

        /// <summary>
        /// Cancels a submission that is still pending (polled at most once) and records the reason. Returns
        /// false for an unknown, already cancelled or processed submission.
        /// </summary>
        public static bool CancelSubmission(string submissionID, string reason)
        {
            string path = SubmissionFile(submissionID);
            if (!File.Exists(path))
                return false;

            XElement submission = XElement.Load(path);
            if ((bool)submission.Attribute("Cancelled") || (int)submission.Attribute("Polls") >= 2)
                return false;

            submission.SetAttributeValue("Cancelled", true);
            submission.SetAttributeValue("CancelReason", reason ?? string.Empty);
            submission.SetAttributeValue("CancelledAt", DateTime.Now);
            submission.Save(path);
            return true;
        }

        /// <summary>
        /// The ID of a contact of a parent company: the stored one with the same name, email, phone and
        /// extension, else a new one (one more than the highest stored).
        /// </summary>
        public static int GetContactID(string name, string email, string phone, string phoneExt, int parentCompanyID)
        {
            string path = Path.Combine(StandIn.StandInFolder.Sub("EFP"), "Contacts.xml");
            XElement contacts = File.Exists(path) ? XElement.Load(path) : new XElement("Contacts");
            XElement contact = new XElement("Contact",
                new XAttribute("ParentCompanyID", parentCompanyID),
                new XAttribute("Name", name ?? string.Empty),
                new XAttribute("Email", email ?? string.Empty),
                new XAttribute("Phone", phone ?? string.Empty),
                new XAttribute("PhoneExt", phoneExt ?? string.Empty));

            XElement stored = contacts.Elements("Contact").FirstOrDefault(c =>
                c.Attributes().Where(a => a.Name != "ID").Select(a => a.ToString()).SequenceEqual(contact.Attributes().Select(a => a.ToString())));
            if (stored != null)
                return (int)stored.Attribute("ID");

            int id = contacts.Elements("Contact").Select(c => (int)c.Attribute("ID")).DefaultIfEmpty(0).Max() + 1;
            contact.Add(new XAttribute("ID", id));
            contacts.Add(contact);
            contacts.Save(path);
            return id;
        }

        private static string SubmissionFile(string submissionID)
        {
            return Path.Combine(SubmissionsFolder, submissionID ?? string.Empty, SubmissionFileName);
        }
    }
}
