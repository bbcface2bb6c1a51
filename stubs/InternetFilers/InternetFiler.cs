// Stand-in for the agency upload clients (IRS FIRE, SSA BSO, 94x, new hire and SUTA sites), which
// cannot be reached here: an upload is stored under StandInServiceFolder (FilingService/Submissions)
// in the same store as the secure filing service's, and status comes from that store.
using System;
using System.IO;
using System.Windows.Forms;
using StandIn.Services;
using Syvetix.InternetFilers.com.syvetix.www;

namespace Syvetix.InternetFilers
{
    /// <summary>
    /// What the agency upload clients share: the upload, its ID and status, the last earlier
    /// submission and the filing deadline.
    /// </summary>
    public abstract class InternetFiler
    {
        protected readonly DateTime reportingDate;
        private readonly Label lbCurrent;
        private readonly ProgressBar pbCurrent;
        private readonly ProgressBar pbTotal;
        private string eFileID;

        protected InternetFiler(DateTime reportingDate, Label lbCurrent, ProgressBar pbCurrent, ProgressBar pbTotal)
        {
            this.reportingDate = reportingDate;
            this.lbCurrent = lbCurrent;
            this.pbCurrent = pbCurrent;
            this.pbTotal = pbTotal;
        }

        /// <summary>The agency system the client uploads to, e.g. "FIRE".</summary>
        protected abstract string Agency { get; }

        /// <summary>The tax type the filing deadline is looked up for.</summary>
        protected abstract string TaxType { get; }

        /// <summary>The jurisdiction the filing deadline is looked up for ("US" unless a state's).</summary>
        protected virtual string Jurisdiction
        {
            get { return "US"; }
        }

        /// <summary>What else came with the upload, kept in the record's Details.</summary>
        protected virtual string Details
        {
            get { return null; }
        }

        /// <summary>
        /// The ID of the last upload, set by UploadFile.
        /// </summary>
        public string EFileID
        {
            get { return this.eFileID; }
        }

        /// <summary>
        /// The deadline for the reporting date by the rules of Deadlines.xml.
        /// </summary>
        public DateTime FilingDeadline
        {
            get { return ServiceData.Deadline(this.reportingDate, this.Jurisdiction, this.TaxType, ""); }
        }

        /// <summary>
        /// Whole days past the filing deadline (0 or less when not late).
        /// </summary>
        public int DaysLate()
        {
            return DateTime.Now.Subtract(this.FilingDeadline).Days;
        }

        /// <summary>
        /// When the same company last submitted the same return; DateTime.MaxValue when never.
        /// </summary>
        public DateTime LastSubmitted(EFileInfo info)
        {
            return FilingStore.LastSubmission(info.CompanyID, info.TaxType, info.SubType, info.ReportingPeriod);
        }

        /// <summary>
        /// Stores the file as the agency's upload and keeps its ID in EFileID; throws when the
        /// file is empty. The label and progress bars follow the steps.
        /// </summary>
        public void UploadFile(string fileName, bool sendTest)
        {
            this.Progress("Reading " + Path.GetFileName(fileName), 0, 1);
            byte[] content = File.ReadAllBytes(fileName);
            if (content.Length == 0)
                throw new Exception("The file " + fileName + " is empty.");

            this.Progress("Uploading to " + this.Agency, 50, 2);
            SubmissionRecord r = new SubmissionRecord();
            r.ID = FilingStore.NewSubmissionID("EFP", content);
            r.Kind = "InternetFiler:" + this.Agency;
            r.TaxType = this.TaxType;
            r.ReportingPeriod = this.reportingDate;
            r.SendTest = sendTest;
            r.Details = this.Details;
            r.FileName = Path.GetFileName(fileName);
            FilingStore.AddSubmission(r, content);
            this.eFileID = r.ID;

            this.Progress("Uploaded to " + this.Agency, 100, 3);
        }

        /// <summary>
        /// The stored submission's status ("Pending", then "Submitted"; "Aborted" once cancelled
        /// or when unknown), with the reason in errors.
        /// </summary>
        public string GetStatus(string eFileID, DateTime reportingDate, out string errors)
        {
            string status = FilingStore.Status(eFileID, out errors);
            if (status != "Aborted")
                errors = null;
            return status;
        }

        /// <summary>
        /// Adds the company, contact, return and input file to the stored upload of info.EFileID.
        /// </summary>
        public void LogSubmission(EFileInfo info, string theirCompanyName)
        {
            SubmissionRecord r = FilingStore.Find(info.EFileID);
            if (r == null)
                throw new Exception("No submission " + info.EFileID + " is on file.");
            r.CompanyID = info.CompanyID;
            r.CompanyName = info.CompanyName;
            r.TheirCompanyName = theirCompanyName;
            r.ContactName = info.ContactName;
            r.ContactEmail = info.ContactEmail;
            r.ContactPhone = info.ContactPhone;
            r.ReportingPeriod = info.ReportingPeriod;
            r.TaxType = info.TaxType;
            r.SubType = info.SubType;
            r.SendTest = info.SendTest;
            FilingStore.Save(r);
            if (info.ReturnFile != null)
                FilingStore.AddFile(r.ID, "return-as-built", info.ReturnFile);
            if (info.GSFFile != null)
                FilingStore.AddFile(r.ID, "input.xml", info.GSFFile);
        }

        private void Progress(string text, int current, int step)
        {
            if (this.lbCurrent != null)
            {
                this.lbCurrent.Text = text;
                this.lbCurrent.Refresh();
            }
            if (this.pbCurrent != null)
                this.pbCurrent.Value = Math.Min(Math.Max(current, this.pbCurrent.Minimum), this.pbCurrent.Maximum);
            if (this.pbTotal != null)
                this.pbTotal.Value = Math.Min(Math.Max(step, this.pbTotal.Minimum), this.pbTotal.Maximum);
        }
    }
}
