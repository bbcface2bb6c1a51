// The EFP library's data types (the maker's e-file engine cannot be had here): the parts of a build result,
// its enums and the search parameter. They are XML-serializable, as BuildResult.xml holds them.
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Syvetix.EFP
{
    /// <summary>
    /// How a filing reaches its agency. Filing, Payment and FilingAndPayment are also read back as strings
    /// (a name containing "Filing" is a filing, any other a payment).
    /// </summary>
    public enum SubmissionType
    {
        Filing,
        Payment,
        FilingAndPayment,
        Wireless,
        SelfSubmit,
        ProductionSubmission
    }

    /// <summary>
    /// The state of a submission. A submission is Pending until processed, then Done (transmitted) and
    /// Successful (accepted), or Rejected and Failed; Cancelled when cancelled while pending.
    /// </summary>
    public enum SubmissionStatus
    {
        Pending,
        Done,
        Successful,
        Rejected,
        Failed,
        Cancelled
    }

    /// <summary>
    /// Where the data of a build or submission came from.
    /// </summary>
    public enum SourceWorkspaceType
    {
        StandAloneAny,
        ImportFileWorkspace,
        Internet
    }

    /// <summary>
    /// Warning: informational, the file is accepted. Error: the agency would reject the file. Catch: the
    /// build cannot be made at all.
    /// </summary>
    public enum EFPErrorSeverity
    {
        Warning,
        Error,
        Catch
    }

    /// <summary>
    /// What a total counts. The wage totals are added together as the file's wage count; None is any other
    /// total (counts, withholding, per-company totals).
    /// </summary>
    public enum TotalType
    {
        None,
        OverallWages,
        TotalOfAllQrtrWagesPaid,
        RI_TotalOfAllQrtrWagesPaid,
        MA_TotalOfAllUCWages,
        MI_TotalOfAllQrtrWagesPaid,
        MS_TotalofAllPayRecordWages,
        MN_TotalOfAllQrtrWagesPaid,
        KS_TotalOfAllGrossWagesPaid,
        IL_GrandTotalOfUnemployment_Plus_Medicare_Plus_IL_Tax,
        HI_TotalUI_And_TDI_WagesPaid,
        VA_TotalOfAllQuartersWages
    }

    /// <summary>
    /// One file of a build: the e-file itself (FileType "EFile", IsPrimary) or the detail table
    /// (FileType "DetailFile"). FileName is relative to the output folder.
    /// </summary>
    public class EFile
    {
        public EFile()
        {
        }

        public string FileName { get; set; }

        public string FileType { get; set; }

        public string SubType { get; set; }

        public int SpecID { get; set; }

        public bool IsPrimary { get; set; }

        public byte[] FileBytes { get; set; }
    }

    /// <summary>
    /// One total of a build. A per-company total is named "[Company Name] Label"; an overall total has no
    /// leading bracket. Value is the total as a number (int for counts, decimal for amounts).
    /// </summary>
    public class EFPTotal
    {
        public EFPTotal()
        {
        }

        public string TotalName { get; set; }

        /// <summary>The company's ID for a per-company total, an empty string for an overall one.</summary>
        public string CompanyID { get; set; }

        public TotalType TypeOfTotal { get; set; }

        public string FormattedString { get; set; }

        public string UnformattedString { get; set; }

        public decimal NumericValue { get; set; }

        [XmlIgnore]
        public object Value { get; set; }

        /// <summary>
        /// Value in the XML, as invariant text; read back as an int, a decimal or else the text.
        /// </summary>
        [XmlElement("Value")]
        public string ValueText
        {
            get { return this.Value == null ? null : Convert.ToString(this.Value, CultureInfo.InvariantCulture); }
            set
            {
                int i;
                decimal d;
                if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                    this.Value = i;
                else if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                    this.Value = d;
                else
                    this.Value = value;
            }
        }
    }

    /// <summary>
    /// One message of a validation or build: what is wrong, where (company, employee, data column) and
    /// how badly.
    /// </summary>
    public class EFPError
    {
        public EFPError()
        {
        }

        public EFPErrorSeverity Severity { get; set; }

        public string ErrorType { get; set; }

        public string ErrorID { get; set; }

        public string Message { get; set; }

        /// <summary>Set for a company's message; null for an employee's.</summary>
        public string CompanyID { get; set; }

        /// <summary>Set for an employee's message; null for a company's.</summary>
        public string EmployeeID { get; set; }

        public string DataColumn { get; set; }

        public string AgencyErrorID { get; set; }

        /// <summary>The company's or employee's name, as a person reads it.</summary>
        public string FriendlyWho { get; set; }

        /// <summary>
        /// "Severity ErrorID: Message (FriendlyWho)".
        /// </summary>
        public override string ToString()
        {
            string s = string.Format("{0} {1}: {2}", this.Severity, this.ErrorID, this.Message);
            if (!string.IsNullOrEmpty(this.FriendlyWho))
                s += string.Format(" ({0})", this.FriendlyWho);
            return s;
        }
    }

    /// <summary>
    /// A named value that goes with a submission (company name, EIN, credentials...). Media labels refer to
    /// them as @@Name.
    /// </summary>
    public class SubmissionParameter
    {
        public SubmissionParameter()
        {
        }

        public SubmissionParameter(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; set; }

        [XmlIgnore]
        public object Value { get; set; }

        /// <summary>Value in the XML, as invariant text.</summary>
        [XmlElement("Value")]
        public string ValueText
        {
            get { return this.Value == null ? null : Convert.ToString(this.Value, CultureInfo.InvariantCulture); }
            set { this.Value = value; }
        }

        /// <summary>The kind of key the value is encrypted with; null for a plain value.</summary>
        public string EncryptionKeyType { get; set; }
    }

    /// <summary>
    /// A field name and the value a data row must have in it.
    /// </summary>
    public class SearchParameter
    {
        public SearchParameter()
        {
        }

        public SearchParameter(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
