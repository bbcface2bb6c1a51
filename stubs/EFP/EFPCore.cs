// Stand-in for the EFP engine (the maker's engine that turns payroll XML into an agency's file format
// cannot be had here): looks filings up in EFPData.xml, checks the required values of the payroll input
// XML and builds a plain e-file (one record per employee), a detail table and the wage totals.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Syvetix.EFP.EFPCommon;

namespace Syvetix.EFP
{
    /// <summary>
    /// The EFP engine: Atlas IDs, validation and build of a filing; submission and its status.
    /// </summary>
    public static partial class EFPCore
    {
        /// <summary>
        /// The Atlas ID of a filing (jurisdiction and type as in EFPData.xml), or -1 when it is unknown.
        /// </summary>
        public static int GetAtlasID(SubmissionType submissionType, string atlasJurisdiction, string atlasType, string subTypeSpecifier)
        {
            EFPData.Filing filing = EFPData.Load().Find(atlasJurisdiction, atlasType, subTypeSpecifier);
            return filing == null ? -1 : filing.AtlasID;
        }

        /// <summary>
        /// Checks the data of a filing. Catch: the filing is unknown or the input has no company. Error: a
        /// company without name or EIN (9 digits), an employee without SSN (9 digits), first or last name, or
        /// with wages that are not a number. Warning: a company without employees, an employee without wages.
        /// </summary>
        public static ValidationResult ValidateForSelfSubmit(IDataProvider data, SubmissionType submissionType, int atlasID, DateTime today, DateTime reportingDate, SourceWorkspaceType source, int workspaceID)
        {
            ValidationResult result = new ValidationResult();
            result.Errors.AddRange(Check((XmlDataProvider)data, atlasID));
            return result;
        }

        /// <summary>
        /// Builds the filing: the validation's messages; unless one is of Catch severity, the e-file (one
        /// record per company and employee, with control totals), the detail table (tab-separated, one row
        /// per employee), the totals of employees, wages and tax withheld per company ("[Name] Total Wages")
        /// and overall ("Total Wages", OverallWages), and the submission parameters CompanyName, EIN,
        /// TaxYear, PeriodBegin, PeriodEnd, RecordCount, AtlasID and FileName. The period ends on the
        /// reporting date and begins on the first day of its quarter (a Quarterly filing) or year.
        /// An IRS FIRE information return (US 1099, 1098, 1042-S, 8027) starts with the transmitter's
        /// T record: tax year, TIN, the TCC (characters 16-20, left blank) and name.
        /// </summary>
        public static BuildResult BuildForSelfSubmit(IDataProvider data, SubmissionType submissionType, int atlasID, DateTime today, DateTime reportingDate, SourceWorkspaceType source)
        {
            XmlDataProvider xml = (XmlDataProvider)data;
            BuildResult result = new BuildResult();
            result.Errors.AddRange(Check(xml, atlasID));
            if (result.Errors.Any(e => e.Severity == EFPErrorSeverity.Catch))
                return result;

            EFPData.Filing filing = EFPData.Load().Find(atlasID);
            DateTime periodStart = filing.SubTypeSpecifier == "Quarterly" ? new DateTime(reportingDate.Year, (reportingDate.Month - 1) / 3 * 3 + 1, 1) : new DateTime(reportingDate.Year, 1, 1);
            List<XElement> companies = xml.Companies.ToList();
            XElement firstCompany = companies.FirstOrDefault();
            StringBuilder efile = new StringBuilder();
            StringBuilder detail = new StringBuilder();
            if (filing.Jurisdiction == "US" && Regex.IsMatch(filing.Type, "^(1099|1098|1042|8027)"))
                efile.AppendLine("T" + reportingDate.Year + " " + Digits(XmlDataProvider.Field(firstCompany, "EIN")).PadRight(9) + new string(' ', 14) + XmlDataProvider.Field(firstCompany, "Name"));
            else
                efile.AppendLine(string.Join("|", "HDR", atlasID, filing.Jurisdiction, filing.Type, periodStart.ToString("yyyyMMdd"), reportingDate.ToString("yyyyMMdd"), submissionType));
            detail.AppendLine("CompanyID\tCompanyName\tEIN\tEmployeeID\tSSN\tLastName\tFirstName\tWages\tTaxWithheld");

            int employees = 0;
            decimal wages = 0, withheld = 0;
            foreach (XElement company in companies)
            {
                string id = XmlDataProvider.Field(company, "ID") ?? string.Empty;
                string name = XmlDataProvider.Field(company, "Name") ?? id;
                string ein = XmlDataProvider.Field(company, "EIN");
                efile.AppendLine(string.Join("|", "CMP", id, Digits(ein), name, XmlDataProvider.Field(company, "Address1"),
                    XmlDataProvider.Field(company, "City"), XmlDataProvider.Field(company, "State"), XmlDataProvider.Field(company, "Zip")));

                int count = 0;
                decimal companyWages = 0, companyWithheld = 0;
                foreach (XElement employee in company.Elements("Employee"))
                {
                    string ssn = XmlDataProvider.Field(employee, "SSN");
                    string last = XmlDataProvider.Field(employee, "LastName");
                    string first = XmlDataProvider.Field(employee, "FirstName");
                    decimal w = Amount(XmlDataProvider.Field(employee, "Wages"));
                    decimal t = Amount(XmlDataProvider.Field(employee, "TaxWithheld"));
                    efile.AppendLine(string.Join("|", "EMP", Digits(ssn), last, first, Money(w), Money(t)));
                    detail.AppendLine(string.Join("\t", id, name, ein, XmlDataProvider.Field(employee, "ID") ?? ssn, ssn, last, first, Money(w), Money(t)));
                    count++;
                    companyWages += w;
                    companyWithheld += t;
                }
                efile.AppendLine(string.Join("|", "CTL", count, Money(companyWages), Money(companyWithheld)));

                string prefix = string.Format("[{0}] ", name);
                result.Totals.Add(CountTotal(prefix + "Total Employees", id, count));
                result.Totals.Add(MoneyTotal(prefix + "Total Wages", id, companyWages, TotalType.None));
                result.Totals.Add(MoneyTotal(prefix + "Total Tax Withheld", id, companyWithheld, TotalType.None));
                employees += count;
                wages += companyWages;
                withheld += companyWithheld;
            }
            efile.AppendLine(string.Join("|", "END", companies.Count, employees, Money(wages), Money(withheld)));

            result.Totals.Add(CountTotal("Total Employees", string.Empty, employees));
            result.Totals.Add(MoneyTotal("Total Wages", string.Empty, wages, TotalType.OverallWages));
            result.Totals.Add(MoneyTotal("Total Tax Withheld", string.Empty, withheld, TotalType.None));

            string fileName = Regex.Replace(string.Format("{0}_{1}_{2}.txt", filing.Type, filing.Jurisdiction, reportingDate.Year), @"[^\w.-]", "_");
            result.Files.Add(new EFile() { FileName = fileName, FileType = "EFile", SubType = filing.Type, SpecID = atlasID, IsPrimary = true, FileBytes = Encoding.ASCII.GetBytes(efile.ToString()) });
            result.Files.Add(new EFile() { FileName = "Detail.xls", FileType = "DetailFile", SubType = filing.Type, SpecID = atlasID, IsPrimary = false, FileBytes = Encoding.ASCII.GetBytes(detail.ToString()) });

            result.SubmissionParameters.Add(new SubmissionParameter("CompanyName", firstCompany == null ? null : XmlDataProvider.Field(firstCompany, "Name")));
            result.SubmissionParameters.Add(new SubmissionParameter("EIN", firstCompany == null ? null : XmlDataProvider.Field(firstCompany, "EIN")));
            result.SubmissionParameters.Add(new SubmissionParameter("TaxYear", reportingDate.Year.ToString(CultureInfo.InvariantCulture)));
            result.SubmissionParameters.Add(new SubmissionParameter("PeriodBegin", periodStart.ToString("yyyy-MM-dd")));
            result.SubmissionParameters.Add(new SubmissionParameter("PeriodEnd", reportingDate.ToString("yyyy-MM-dd")));
            result.SubmissionParameters.Add(new SubmissionParameter("RecordCount", employees.ToString(CultureInfo.InvariantCulture)));
            result.SubmissionParameters.Add(new SubmissionParameter("AtlasID", atlasID.ToString(CultureInfo.InvariantCulture)));
            result.SubmissionParameters.Add(new SubmissionParameter("FileName", fileName));
            return result;
        }

        private static List<EFPError> Check(XmlDataProvider data, int atlasID)
        {
            List<EFPError> errors = new List<EFPError>();
            if (EFPData.Load().Find(atlasID) == null)
            {
                errors.Add(new EFPError() { Severity = EFPErrorSeverity.Catch, ErrorType = "Specification", ErrorID = "Specification.Unknown",
                    Message = string.Format("There is no e-file specification for this filing (Atlas ID {0}).", atlasID) });
            }
            if (!data.Companies.Any())
            {
                errors.Add(new EFPError() { Severity = EFPErrorSeverity.Catch, ErrorType = "NoData", ErrorID = "NoData.Company",
                    Message = "The input data holds no company." });
            }

            foreach (XElement company in data.Companies)
            {
                string id = XmlDataProvider.Field(company, "ID") ?? string.Empty;
                string who = XmlDataProvider.Field(company, "Name") ?? id;
                string ein = XmlDataProvider.Field(company, "EIN");
                if (string.IsNullOrWhiteSpace(XmlDataProvider.Field(company, "Name")))
                    errors.Add(CompanyError(EFPErrorSeverity.Error, "MissingValue", "Name", "The company has no name.", id, who));
                if (string.IsNullOrWhiteSpace(ein))
                    errors.Add(CompanyError(EFPErrorSeverity.Error, "MissingValue", "EIN", "The company has no EIN.", id, who));
                else if (Digits(ein).Length != 9)
                    errors.Add(CompanyError(EFPErrorSeverity.Error, "InvalidValue", "EIN", string.Format("The EIN '{0}' does not have 9 digits.", ein), id, who));
                if (!company.Elements("Employee").Any())
                    errors.Add(CompanyError(EFPErrorSeverity.Warning, "NoData", "Employee", "The company has no employees.", id, who));

                foreach (XElement employee in company.Elements("Employee"))
                {
                    string ssn = XmlDataProvider.Field(employee, "SSN");
                    string employeeID = XmlDataProvider.Field(employee, "ID") ?? ssn;
                    string name = string.Format("{0} {1}", XmlDataProvider.Field(employee, "FirstName"), XmlDataProvider.Field(employee, "LastName")).Trim();
                    if (name.Length == 0)
                        name = employeeID;
                    string wages = XmlDataProvider.Field(employee, "Wages");
                    decimal ignored;
                    if (string.IsNullOrWhiteSpace(ssn))
                        errors.Add(EmployeeError(EFPErrorSeverity.Error, "MissingValue", "SSN", "The employee has no SSN.", employeeID, name));
                    else if (Digits(ssn).Length != 9)
                        errors.Add(EmployeeError(EFPErrorSeverity.Error, "InvalidValue", "SSN", "The SSN does not have 9 digits.", employeeID, name));
                    if (string.IsNullOrWhiteSpace(XmlDataProvider.Field(employee, "LastName")))
                        errors.Add(EmployeeError(EFPErrorSeverity.Error, "MissingValue", "LastName", "The employee has no last name.", employeeID, name));
                    if (string.IsNullOrWhiteSpace(XmlDataProvider.Field(employee, "FirstName")))
                        errors.Add(EmployeeError(EFPErrorSeverity.Error, "MissingValue", "FirstName", "The employee has no first name.", employeeID, name));
                    if (string.IsNullOrWhiteSpace(wages))
                        errors.Add(EmployeeError(EFPErrorSeverity.Warning, "MissingValue", "Wages", "The employee has no wages.", employeeID, name));
                    else if (!decimal.TryParse(wages, NumberStyles.Number, CultureInfo.InvariantCulture, out ignored))
                        errors.Add(EmployeeError(EFPErrorSeverity.Error, "InvalidValue", "Wages", string.Format("The wages '{0}' are not a number.", wages), employeeID, name));
                }
            }
            return errors;
        }

        private static EFPError CompanyError(EFPErrorSeverity severity, string errorType, string column, string message, string companyID, string who)
        {
            return new EFPError() { Severity = severity, ErrorType = errorType, ErrorID = errorType + ".Company." + column, Message = message,
                CompanyID = companyID, DataColumn = column, FriendlyWho = who };
        }

        private static EFPError EmployeeError(EFPErrorSeverity severity, string errorType, string column, string message, string employeeID, string who)
        {
            return new EFPError() { Severity = severity, ErrorType = errorType, ErrorID = errorType + ".Employee." + column, Message = message,
                EmployeeID = employeeID ?? string.Empty, DataColumn = column, FriendlyWho = who };
        }

        private static EFPTotal CountTotal(string name, string companyID, int count)
        {
            string s = count.ToString(CultureInfo.InvariantCulture);
            return new EFPTotal() { TotalName = name, CompanyID = companyID, TypeOfTotal = TotalType.None, FormattedString = s, UnformattedString = s, NumericValue = count, Value = count };
        }

        private static EFPTotal MoneyTotal(string name, string companyID, decimal amount, TotalType type)
        {
            return new EFPTotal() { TotalName = name, CompanyID = companyID, TypeOfTotal = type, FormattedString = amount.ToString("N2", CultureInfo.InvariantCulture),
                UnformattedString = Money(amount), NumericValue = amount, Value = amount };
        }

        private static decimal Amount(string value)
        {
            decimal d;
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? d : 0m;
        }

        private static string Money(decimal amount)
        {
            return amount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static string Digits(string value)
        {
            return value == null ? string.Empty : Regex.Replace(value, @"\D", "");
        }
    }
}
