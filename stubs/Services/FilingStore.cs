// Shared by the stand-ins for the remote filing services, which cannot be reached here: the store
// they all keep under StandInFolder.Sub("FilingService") (uploads, 94x snapshots, CRM contacts,
// client issues, usage records, e-mailed EEO files).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace StandIn.Services
{
    /// <summary>
    /// Layout under the FilingService folder:
    /// sequence.txt (last number handed out), Submissions/&lt;ID&gt;/record.xml plus the stored
    /// file, Snapshots/&lt;ID&gt;/record.xml plus snapshot.xml, Contacts.xml (CRM contacts added
    /// by look-ups), ClientIssues.log, Usage.log, EEOMail/&lt;n&gt;/ (mail.txt plus the file) and
    /// Data/ (optional overrides of the shipped data files).
    /// </summary>
    internal static class FilingStore
    {
        private static readonly object locker = new object();

        public static string Folder
        {
            get { return StandInFolder.Sub("FilingService"); }
        }

        private static string Sub(string name)
        {
            string dir = Path.Combine(Folder, name);
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The next number of the store's one sequence, kept in sequence.txt.
        /// </summary>
        public static int NextNumber()
        {
            lock (locker)
            {
                string file = Path.Combine(Folder, "sequence.txt");
                int n = File.Exists(file) ? int.Parse(File.ReadAllText(file).Trim()) : 0;
                n++;
                File.WriteAllText(file, n.ToString());
                return n;
            }
        }

        /// <summary>
        /// Five digits from the SHA-1 of the content.
        /// </summary>
        public static int ContentDigits(byte[] content, int modulus)
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] h = sha.ComputeHash(content);
                return (int)(BitConverter.ToUInt32(h, 0) % (uint)modulus);
            }
        }

        /// <summary>
        /// An ID such as "EFP0000712345": the prefix, the sequence number (5 digits) and 5 digits
        /// of the content's hash. Only digits follow the prefix, so removing "EFP"/"FGS" leaves a
        /// number.
        /// </summary>
        public static string NewSubmissionID(string prefix, byte[] content)
        {
            return prefix + NextNumber().ToString("D5") + ContentDigits(content, 100000).ToString("D5");
        }

        public static string Sha256(string text)
        {
            if (text == null)
                return null;
            using (SHA256 sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }

        /// <summary>
        /// Null when the bytes are a non-empty GZip stream, otherwise the reason they are refused.
        /// </summary>
        public static string CheckCompressed(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return "The return file is empty.";
            try
            {
                using (GZipStream gz = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
                {
                    byte[] buffer = new byte[8192];
                    long total = 0;
                    int read;
                    while ((read = gz.Read(buffer, 0, buffer.Length)) > 0)
                        total += read;
                    if (total == 0)
                        return "The return file is empty.";
                }
            }
            catch (Exception ex)
            {
                return "The return file could not be decompressed: " + ex.Message;
            }
            return null;
        }

        // ---------------------------------------------------------------
        // submissions
        // ---------------------------------------------------------------

        private static string SubmissionFolder(string id)
        {
            return Path.Combine(Sub("Submissions"), id);
        }

        /// <summary>
        /// Stores the file under the record's ID (the record's ID, FileName and FileLength are
        /// set by the caller and here) and writes the record.
        /// </summary>
        public static void AddSubmission(SubmissionRecord record, byte[] content)
        {
            lock (locker)
            {
                string dir = SubmissionFolder(record.ID);
                Directory.CreateDirectory(dir);
                File.WriteAllBytes(Path.Combine(dir, record.FileName), content);
                record.FileLength = content.Length;
                record.UploadedTime = DateTime.Now;
                Save(record);
            }
        }

        /// <summary>
        /// Writes another file beside a stored submission.
        /// </summary>
        public static void AddFile(string id, string fileName, byte[] content)
        {
            File.WriteAllBytes(Path.Combine(SubmissionFolder(id), fileName), content);
        }

        public static void Save(SubmissionRecord record)
        {
            lock (locker)
            {
                record.ToXml().Save(Path.Combine(SubmissionFolder(record.ID), "record.xml"));
            }
        }

        /// <summary>
        /// The stored record, or null when there is none under that ID.
        /// </summary>
        public static SubmissionRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id) || id.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                return null;
            string file = Path.Combine(SubmissionFolder(id), "record.xml");
            lock (locker)
            {
                return File.Exists(file) ? SubmissionRecord.FromXml(XElement.Load(file)) : null;
            }
        }

        public static IEnumerable<SubmissionRecord> AllSubmissions()
        {
            List<SubmissionRecord> list = new List<SubmissionRecord>();
            lock (locker)
            {
                foreach (string dir in Directory.GetDirectories(Sub("Submissions")))
                {
                    string file = Path.Combine(dir, "record.xml");
                    if (File.Exists(file))
                        list.Add(SubmissionRecord.FromXml(XElement.Load(file)));
                }
            }
            return list;
        }

        /// <summary>
        /// "Aborted" once cancelled; otherwise the first query after the upload answers
        /// "Pending" and any later one "Submitted" (the time of that query is kept as the
        /// submitted time). An unknown ID is "Aborted" too, with the reason in the message.
        /// </summary>
        public static string Status(string id, out string message)
        {
            lock (locker)
            {
                message = null;
                SubmissionRecord r = Find(id);
                if (r == null)
                {
                    message = "No submission " + id + " is on file.";
                    return "Aborted";
                }
                if (r.CancelledTime != null)
                {
                    message = r.CancelReason;
                    return "Aborted";
                }
                if (r.SubmittedTime == null)
                {
                    r.StatusQueries++;
                    if (r.StatusQueries > 1)
                        r.SubmittedTime = DateTime.Now;
                    Save(r);
                }
                return r.SubmittedTime == null ? "Pending" : "Submitted";
            }
        }

        /// <summary>
        /// Cancels a submission that has not been submitted yet. False when it is unknown,
        /// already submitted or already cancelled.
        /// </summary>
        public static bool Cancel(string id)
        {
            lock (locker)
            {
                SubmissionRecord r = Find(id);
                if (r == null || r.SubmittedTime != null || r.CancelledTime != null)
                    return false;
                r.CancelledTime = DateTime.Now;
                r.CancelReason = "The submission was cancelled at the filer's request on " + r.CancelledTime.Value.ToString("MM/dd/yyyy HH:mm:ss") + ".";
                Save(r);
                return true;
            }
        }

        /// <summary>
        /// The upload time of the latest submission, not cancelled, for the same company, tax
        /// type, subtype (without "NEWAUTO") and reporting period; DateTime.MaxValue when there
        /// is none, which the callers read as "never submitted".
        /// </summary>
        public static DateTime LastSubmission(int companyID, string taxType, string subType, DateTime reportingPeriod)
        {
            DateTime last = DateTime.MaxValue;
            foreach (SubmissionRecord r in AllSubmissions())
            {
                if (r.CompanyID == companyID && r.CancelledTime == null
                    && string.Equals((r.TaxType ?? "").Trim(), (taxType ?? "").Trim(), StringComparison.OrdinalIgnoreCase)
                    && string.Equals(SubmissionRecord.PlainSubType(r.SubType), SubmissionRecord.PlainSubType(subType), StringComparison.OrdinalIgnoreCase)
                    && r.ReportingPeriod.Date == reportingPeriod.Date)
                {
                    if (last == DateTime.MaxValue || r.UploadedTime > last)
                        last = r.UploadedTime;
                }
            }
            return last;
        }

        // ---------------------------------------------------------------
        // 94x snapshots
        // ---------------------------------------------------------------

        /// <summary>
        /// Stores a 94x filing snapshot with the keys it is found by, and returns its ID: the
        /// sequence number times 10000 plus 4 digits of the content's hash.
        /// </summary>
        public static int AddSnapshot(int companyID, string ein, int atlasEFilingID, int formID, DateTime? reportingDate, string source, byte[] data)
        {
            lock (locker)
            {
                int id = NextNumber() * 10000 + ContentDigits(data, 10000);
                string dir = Path.Combine(Sub("Snapshots"), id.ToString());
                Directory.CreateDirectory(dir);
                File.WriteAllBytes(Path.Combine(dir, "snapshot.xml"), data);
                new XElement("Snapshot",
                    new XElement("ID", id),
                    new XElement("CompanyID", companyID),
                    new XElement("Ein", ein),
                    new XElement("AtlasEFilingID", atlasEFilingID),
                    new XElement("FormID", formID),
                    new XElement("ReportingDate", reportingDate),
                    new XElement("Source", source),
                    new XElement("UploadedTime", DateTime.Now)).Save(Path.Combine(dir, "record.xml"));
                return id;
            }
        }

        /// <summary>
        /// The record.xml of every stored snapshot.
        /// </summary>
        public static IEnumerable<XElement> AllSnapshots()
        {
            List<XElement> list = new List<XElement>();
            lock (locker)
            {
                foreach (string dir in Directory.GetDirectories(Sub("Snapshots")))
                {
                    string file = Path.Combine(dir, "record.xml");
                    if (File.Exists(file))
                        list.Add(XElement.Load(file));
                }
            }
            return list;
        }

        /// <summary>
        /// The stored snapshot's record and data, or null when there is none.
        /// </summary>
        public static XElement FindSnapshot(int id, out byte[] data)
        {
            data = null;
            string dir = Path.Combine(Sub("Snapshots"), id.ToString());
            if (!File.Exists(Path.Combine(dir, "record.xml")))
                return null;
            data = File.ReadAllBytes(Path.Combine(dir, "snapshot.xml"));
            return XElement.Load(Path.Combine(dir, "record.xml"));
        }

        /// <summary>
        /// An EIN with its dashes and spaces taken out, so "12-3456789" and "123456789" match.
        /// </summary>
        public static string PlainEin(string ein)
        {
            return (ein ?? "").Replace("-", "").Replace(" ", "").Trim();
        }

        // ---------------------------------------------------------------
        // records of what the telemetry and mail calls got
        // ---------------------------------------------------------------

        /// <summary>
        /// Appends a time-stamped entry to a log file of the store.
        /// </summary>
        public static void Append(string logName, string text)
        {
            lock (locker)
            {
                File.AppendAllText(Path.Combine(Folder, logName),
                    "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] " + text + Environment.NewLine + Environment.NewLine);
            }
        }

        /// <summary>
        /// A new numbered folder under the named sub-folder of the store.
        /// </summary>
        public static string NewFolder(string name)
        {
            string dir = Path.Combine(Sub(name), NextNumber().ToString("D5"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // ---------------------------------------------------------------
        // CRM contacts added by look-ups
        // ---------------------------------------------------------------

        /// <summary>
        /// Contacts.xml of the store (created empty when missing).
        /// </summary>
        public static XDocument LoadContacts()
        {
            string file = Path.Combine(Folder, "Contacts.xml");
            return File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("CrmContacts"));
        }

        public static void SaveContacts(XDocument contacts)
        {
            contacts.Save(Path.Combine(Folder, "Contacts.xml"));
        }
    }
}
