/*
 * Turns the Form 941 tables of a MagDataSet into one Form941CollectionTwenty20Q234 per company and
 * posts them through GSAPIMessenger to create a snapshot, returning the ID the service sends back.
 * CreateSnapshot calls Gather941s, which walks the company table. For each company that has a
 * Company941 row, it builds employer info, the main 941 info, optional extra info, Schedule B
 * liabilities and Schedule R client entries through the Get helpers. Each helper copies named
 * DataRow columns into message properties using the row extension getters. Schedule B is regrouped
 * by month and day and set onto day-numbered properties by reflection.
 */
using GSC.Messaging.Objects.Nine4x;
using GSC.Messaging.Objects.Nine4x.Nine41;
using GSC.Messaging.Objects.Nine4x.Nine41.Twenty20;
using GSC.Messenger.Manager;
using Syvetix.StandAloneFiler.ICreators.EFP94xSnapshotCreators;
using IIntegration.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Syvetix.StandAloneFiler.ICreators.EFP94xSnapshotCreators
{
    public class Form94xAPISnapshotCreator : IEFP94xSnapshotCreator
    {
        /// <summary>
        /// Source tables for every CreateSnapshot call made on this instance.
        /// </summary>
        private readonly MagDataSet mds;

        /// <summary>
        /// Columns of the 941 row that GetExtra941Info copies; Gather941s only builds the extra
        /// block when HasDataInField reports data for this list, so a new extra column belongs both
        /// here and in GetExtra941Info.
        /// </summary>
        private readonly List<string> extra941Fields = new List<string> {
            "QualifiedSickLeaveWages",
            "QualifiedFamilyLeaveWages",
            "NonrefundableSickAndFamilyLeaveCredit",
            "NonrefundableEmployeeRetentionCredit",
            "DeferredEmployerShareSocialSecurityTax",
            "RefundableSickAndFamilyLeaveCredit",
            "RefundableEmployeeRetentionCredit",
            "Form7200TotalQuarterlyAdvancesReceived",
            "QualifiedHealthPlanExpensesAndSickLeaveWages",
            "QualifiedHealthPlanExpensesAndFamilyLeaveWages",
            "QualifiedEmployeeRetentionCreditWages",
            "QualifiedHealthPlanExpensesFromEmployeeRetentionCreditWages",
            "Form5884CQuarterlyCredit",
            "QualifiedMarchEmployeeRetentionCreditWages",
            "QualifiedHealthPlanExpensesFromMarchEmployeeRetentionCreditWages"
        };

        public Form94xAPISnapshotCreator(MagDataSet mds)
        {
            this.mds = mds;
        }

        /// <summary>
        /// The posted body is the list from Gather941s; if no company has a 941 row, that list is
        /// empty and is still posted.
        /// </summary>
        public int CreateSnapshot(int parentCompanyID, string theirCompanyID)
        {
            var formAndSubscriberList = Gather941s(this.mds);

            // Fixed value sent as workspaceID in the query string on every call.
            int workspaceID = 2000298;

            string queryString = $"workspaceID={workspaceID}" +
                $"&parentCompanyID={parentCompanyID}" +
                $"&theirCompanyID={theirCompanyID}";
            // Query values go into the URL exactly as given; the messenger receives this relative
            // endpoint together with the parent company ID.
            string endpointURL = $"efp/forms94x/twenty20/form941?{queryString}";

            // The response body must parse as an integer; any other text falls through to the
            // exception below, which carries no detail from the response.
            if (Int32.TryParse(GSAPIMessenger.Post(parentCompanyID, endpointURL, formAndSubscriberList), out int submissionID))
            {
                return submissionID;
            }

            throw new Exception("Error creating 941 snapshot via GSAPI");
        }

        private IEnumerable<Form941CollectionTwenty20Q234> Gather941s(MagDataSet mds)
        {
            var forms = new List<Form941CollectionTwenty20Q234>();

            // Rows are visited in table order, so the posted list follows the order of
            // CompanyInfoTable.
            foreach (DataRow companyRow in mds.CompanyInfoTable.Rows)
            {
                // CompanyID may be null, which is why the escape below uses the ?. operator.
                string companyID = companyRow.GetString("CompanyID");
                DateTime reportingDate = companyRow.GetDateTime("ReportingDate");
                // DataTable.Select filters quote strings with single quotes, so an embedded quote
                // is doubled: an ID of O'Neil becomes O''Neil. The same escaped value is reused
                // for all three table filters.
                string escapedCompanyID = companyID?.Replace("'", "''");

                // SingleOrDefault throws if two 941 rows share the company ID; when there is no
                // row, the company is skipped and adds nothing to the upload.
                DataRow nine41Row = mds.Company941.Select($"CompanyID = '{escapedCompanyID}'").SingleOrDefault();

                if (nine41Row != null)
                {
                    // get info classes
                    Form94xEmployerInfo employerInfo = GetEmployerInfo(companyID, companyRow, nine41Row, reportingDate);
                    Form941Info form941Info = Get941Info(nine41Row, reportingDate);

                    Form941InfoTwenty20Q234 extra941Info = null;
                    // For companies without data in the extra fields, Extra941Data is left null in
                    // the collection sent.
                    if (nine41Row.HasDataInField(this.extra941Fields))
                    {
                        extra941Info = GetExtra941Info(nine41Row);
                    }

                    // An empty result is still passed on; GetScheduleBInfo then returns three
                    // months with no day amounts set.
                    var scheduleBrows = mds.Company941ScheduleB.Select($"CompanyID = '{escapedCompanyID}'");
                    Form941ScheduleBInfo form941ScheduleBInfo = GetScheduleBInfo(scheduleBrows);

                    var scheduleRInfos = new List<Form941ScheduleRInfo>();
                    // Only the company's own ScheduleR rows, by CompanyID, go into its collection.
                    foreach (DataRow ScheduleRrow in mds.Company941ScheduleR.Select($"CompanyID = '{escapedCompanyID}'"))
                    {
                        scheduleRInfos.Add(Get941ScheduleRInfo(ScheduleRrow));
                    }

                    var form941Collection = new Form941CollectionTwenty20Q234
                    {
                        CompanyInfo = employerInfo,
                        Data941 = form941Info,
                        Extra941Data = extra941Info,
                        DataScheduleB = form941ScheduleBInfo,
                        DataScheduleR = scheduleRInfos
                    };

                    // Only companies that passed the 941 check get here, so the list can be
                    // shorter than the company table.
                    forms.Add(form941Collection);
                }
            }

            return forms;
        }

        /// <summary>
        /// Most fields come from the company row, but the third-party designee fields come from the
        /// 941 row. TradeName is read from the CompanyName2 column.
        /// </summary>
        private Form94xEmployerInfo GetEmployerInfo(string companyID, DataRow companyRow, DataRow nine41Row, DateTime reportingDate)
        {
            var employerInfo = new Form94xEmployerInfo
            {
                CompanyID = companyID,
                IsSubmitter = companyRow.GetBool("IsSubmitter"),
                BusinessNameControlCode = companyRow.GetString("BusinessNameControlCode"),
                ReportingDate = reportingDate,
                Ein = companyRow.GetString("EIN"),
                CompanyName = companyRow.GetString("CompanyName"),
                TradeName = companyRow.GetString("CompanyName2"),
                CompanyAddress = companyRow.GetString("cAddress1"),
                CompanyCity = companyRow.GetString("cCity"),
                CompanyState = companyRow.GetString("cState"),
                CompanyZip = companyRow.GetString("cZip"),
                ForeignState = companyRow.GetString("cForeignState"),
                ForeignPostal = companyRow.GetString("cForeignPostal"),
                CountryCode = companyRow.GetString("cCountryCode"),
                ContactName = companyRow.GetString("ContactName"),
                ContactTitle = companyRow.GetString("ContactTitle"),
                ContactPhone = companyRow.GetString("ContactPhone"),
                ThirdPartyDesigneeIndicator = nine41Row.GetBool("ThirdPartyDesigneeIndicator"),
                ThirdPartyDesigneeName = nine41Row.GetString("ThirdPartyDesigneeName"),
                ThirdPartyDesigneePin = nine41Row.GetString("ThirdPartyDesigneePin"),
                ThirdPartyDesigneePhone = nine41Row.GetString("ThirdPartyDesigneePhone"),
                PaidPreparerIndicator = companyRow.GetBool("PaidPreparerIndicator"),
                PaidPreparerName = companyRow.GetString("PaidPreparerName"),
                PaidPreparerPTIN = companyRow.GetString("PaidPreparerPTIN"),
                PaidPreparerPhone = companyRow.GetString("PaidPreparerPhone")
            };

            return employerInfo;
        }

        private Form941Info Get941Info(DataRow nine41Row, DateTime reportingDate)
        {
            // A value equal to DateTime.MinValue is treated as no date and sent as null below.
            DateTime? finalWagesPaidDate = nine41Row.GetDateTime("FinalWagesPaidDate");
            // FilingQuarter and FilingYear come from the company's reporting date, not from the
            // 941 row. ResearchCredits is filled from the PayrollTaxCreditAmount column.
            var nine41Info = new Form941Info
            {
                FilingQuarter = GetQuarter(reportingDate.Month),
                FilingYear = reportingDate.Year,
                Total941Employees = nine41Row.GetInt("Total941Employees"),
                Total941Wages = nine41Row.GetDecimal("Total941Wages"),
                Total941IncomeTaxWithheld = nine41Row.GetDecimal("Total941IncomeTaxWithheld"),
                NotSubjectToIndicator = nine41Row.GetBool("NotSubjectToIndicator"),
                TaxableSocialSecurityWages = nine41Row.GetDecimal("TaxableSocialSecurityWages"),
                TaxableSocialSecurityTips = nine41Row.GetDecimal("TaxableSocialSecurityTips"),
                TaxableMedicareWagesTips = nine41Row.GetDecimal("TaxableMedicareWagesTips"),
                AdditionalTaxableMedicareWagesTips = nine41Row.GetDecimal("AdditionalTaxableMedicareWagesTips"),
                TaxDueOnUnreportedTips = nine41Row.GetDecimal("TaxDueOnUnreportedTips"),
                FractionOfCentsAdjustment = nine41Row.GetDecimal("FractionOfCentsAdjustment"),
                SickPayAdjustment = nine41Row.GetDecimal("SickPayAdjustment"),
                OtherAdjustment = nine41Row.GetDecimal("OtherAdjustment"),
                ResearchCredits = nine41Row.GetDecimal("PayrollTaxCreditAmount"),
                Total941Deposits = nine41Row.GetDecimal("Total941Deposits"),
                CobraPayments = nine41Row.GetDecimal("CobraPayments"),
                TotalCobraRecipients = nine41Row.GetInt("TotalCobraRecipients"),
                ApplyToNextIndicator = nine41Row.GetBool("ApplyToNextIndicator"),
                RefundIndicator = nine41Row.GetBool("RefundIndicator"),
                DepositStateCode = nine41Row.GetString("DepositStateCode"),
                MinimusExceptionIndicator = nine41Row.GetBool("MinimusExceptionIndicator"),
                MonthlyDepositorIndicator = nine41Row.GetBool("MonthlyDepositorIndicator"),
                FirstMonthLiability = nine41Row.GetDecimal("FirstMonthLiability"),
                SecondMonthLiability = nine41Row.GetDecimal("SecondMonthLiability"),
                ThirdMonthLiability = nine41Row.GetDecimal("ThirdMonthLiability"),
                SemiweeklyDepositorIndicator = nine41Row.GetBool("SemiweeklyDepositorIndicator"),
                FinalWagesPaidDate = finalWagesPaidDate == DateTime.MinValue ? null : finalWagesPaidDate,
                Final941ReturnIndicator = nine41Row.GetBool("Final941ReturnIndicator"),
                SeasonalEmployerIndicator = nine41Row.GetBool("SeasonalEmployerIndicator")

            };

            return nine41Info;
        }

        /// <summary>
        /// Copies the fifteen columns listed in extra941Fields onto the properties of the same
        /// names; it is only called when Gather941s found data in them.
        /// </summary>
        private Form941InfoTwenty20Q234 GetExtra941Info(DataRow nine41Row)
        {
            var extra941Info = new Form941InfoTwenty20Q234()
            {
                QualifiedSickLeaveWages = nine41Row.GetDecimal("QualifiedSickLeaveWages"),
                QualifiedFamilyLeaveWages = nine41Row.GetDecimal("QualifiedFamilyLeaveWages"),
                NonrefundableSickAndFamilyLeaveCredit = nine41Row.GetDecimal("NonrefundableSickAndFamilyLeaveCredit"),
                NonrefundableEmployeeRetentionCredit = nine41Row.GetDecimal("NonrefundableEmployeeRetentionCredit"),
                DeferredEmployerShareSocialSecurityTax = nine41Row.GetDecimal("DeferredEmployerShareSocialSecurityTax"),
                RefundableSickAndFamilyLeaveCredit = nine41Row.GetDecimal("RefundableSickAndFamilyLeaveCredit"),
                RefundableEmployeeRetentionCredit = nine41Row.GetDecimal("RefundableEmployeeRetentionCredit"),
                Form7200TotalQuarterlyAdvancesReceived = nine41Row.GetDecimal("Form7200TotalQuarterlyAdvancesReceived"),
                QualifiedHealthPlanExpensesAndSickLeaveWages = nine41Row.GetDecimal("QualifiedHealthPlanExpensesAndSickLeaveWages"),
                QualifiedHealthPlanExpensesAndFamilyLeaveWages = nine41Row.GetDecimal("QualifiedHealthPlanExpensesAndFamilyLeaveWages"),
                QualifiedEmployeeRetentionCreditWages = nine41Row.GetDecimal("QualifiedEmployeeRetentionCreditWages"),
                QualifiedHealthPlanExpensesFromEmployeeRetentionCreditWages = nine41Row.GetDecimal("QualifiedHealthPlanExpensesFromEmployeeRetentionCreditWages"),
                Form5884CQuarterlyCredit = nine41Row.GetDecimal("Form5884CQuarterlyCredit"),
                QualifiedMarchEmployeeRetentionCreditWages = nine41Row.GetDecimal("QualifiedMarchEmployeeRetentionCreditWages"),
                QualifiedHealthPlanExpensesFromMarchEmployeeRetentionCreditWages = nine41Row.GetDecimal("QualifiedHealthPlanExpensesFromMarchEmployeeRetentionCreditWages"),
            };

            return extra941Info;
        }

        /// <summary>
        /// Groups rows into three month buckets keyed by the row's Month value, then by Day. Month
        /// must be 1, 2 or 3, or the lookup throws KeyNotFoundException; a repeated month and day
        /// pair makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private Form941ScheduleBInfo GetScheduleBInfo(DataRow[] scheduleBRows)
        {
            var months = new Dictionary<int, Dictionary<int, decimal>>
            {
                { 1, new Dictionary<int, decimal>() },
                { 2, new Dictionary<int, decimal>() },
                { 3, new Dictionary<int, decimal>() }
            };

            foreach (var scheduleBRow in scheduleBRows)
            {
                int month = scheduleBRow.GetInt("Month"),
                    day = scheduleBRow.GetInt("Day");

                decimal amount = scheduleBRow.GetDecimal("DailyTaxLiability");

                // The Day value is kept as stored; it later becomes part of a property name, so it
                // must match one of the DayNAmount properties.
                months[month].Add(day, amount);
            }

            // All three months are filled even when there are no rows, so Month1 to Month3 are
            // never null in the result.
            Form941ScheduleBInfo scheduleBInfo = new Form941ScheduleBInfo
            {
                Month1 = GetMonthlyAmounts(months[1]),
                Month2 = GetMonthlyAmounts(months[2]),
                Month3 = GetMonthlyAmounts(months[3])
            };

            return scheduleBInfo;
        }

        /// <summary>
        /// Maps a calendar month to its quarter by integer division: month 8 gives (7 / 3) + 1 = 3,
        /// month 12 gives (11 / 3) + 1 = 4, and month 1 gives 1.
        /// </summary>
        private int GetQuarter(int month)
        {
            return ((month - 1) / 3) + 1;
        }

        /// <summary>
        /// Sets each day's amount on the property named Day{n}Amount by reflection, so day 15
        /// writes Day15Amount. A day with no matching property makes GetProperty return null and
        /// SetValue throw. Days without rows are left as the new object sets them.
        /// </summary>
        private ScheduleBMonthlyAmounts GetMonthlyAmounts(Dictionary<int, decimal> month)
        {
            ScheduleBMonthlyAmounts monthlyTaxAmounts = new ScheduleBMonthlyAmounts();

            foreach (var day in month)
            {
                string propName = $"Day{day.Key}Amount";
                monthlyTaxAmounts.GetType().GetProperty(propName).SetValue(monthlyTaxAmounts, day.Value);
            }

            return monthlyTaxAmounts;
        }

        /// <summary>
        /// Builds one entry per Schedule R row of the company. Column names mostly lack the Client
        /// prefix of the properties: for example, CompID feeds ClientCompanyID and TotalWages feeds
        /// ClientTotalWages.
        /// </summary>
        private Form941ScheduleRInfo Get941ScheduleRInfo(DataRow scheduleRRow)
        {
            var scheduleRInfo = new Form941ScheduleRInfo
            {
                ClientCompanyID = scheduleRRow.GetString("CompID"),
                ClientEIN = scheduleRRow.GetString("EIN"),
                ClientTotalEmployees = scheduleRRow.GetInt("ClientTotalEmployees"),
                ClientTotalWages = scheduleRRow.GetDecimal("TotalWages"),
                ClientTotalWithheld = scheduleRRow.GetDecimal("TotalWithheld"),
                ClientTotalSSMCTaxes = scheduleRRow.GetDecimal("TotalSSMCTaxes"),
                ClientTotalAEIPayments = scheduleRRow.GetDecimal("TotalAEIPayments"),
                ClientTotalPayments = scheduleRRow.GetDecimal("TotalPayments"),
                ClientTotalLiability = scheduleRRow.GetDecimal("TotalLiability"),
                TotalTaxOnUnreportedTips = scheduleRRow.GetDecimal("TaxOnUnreportedTips"),
                TotalTypeOfWagesTipsOther = scheduleRRow.GetDecimal("TypeOfWagesTipsOther"),
                TotalPayrollTaxCreditAmount = scheduleRRow.GetDecimal("TotalPayrollTaxCreditAmount"),
                TotalQualifiedSickLeaveWages = scheduleRRow.GetDecimal("TotalQualifiedSickLeaveWages"),
                TotalQualifiedFamilyLeaveWages = scheduleRRow.GetDecimal("TotalQualifiedFamilyLeaveWages"),
                TotalNonrefundableSickAndFamilyLeaveCredit = scheduleRRow.GetDecimal("TotalNonrefundableSickAndFamilyLeaveCredit"),
                TotalNonrefundableEmployeeRetentionCredit = scheduleRRow.GetDecimal("TotalNonrefundableEmployeeRetentionCredit"),
                TotalDeferredEmployerShareSocialSecurityTax = scheduleRRow.GetDecimal("TotalDeferredEmployerShareSocialSecurityTax"),
                TotalRefundableSickAndFamilyLeaveCredit = scheduleRRow.GetDecimal("TotalRefundableSickAndFamilyLeaveCredit"),
                TotalRefundableEmployeeRetentionCredit = scheduleRRow.GetDecimal("TotalRefundableEmployeeRetentionCredit"),
                TotalForm7200TotalQuarterlyAdvancesReceived = scheduleRRow.GetDecimal("TotalForm7200TotalQuarterlyAdvancesReceived"),
                TotalQualifiedHealthPlanExpensesAndSickLeaveWages = scheduleRRow.GetDecimal("TotalQualifiedHealthPlanExpensesAndSickLeaveWages"),
                TotalQualifiedHealthPlanExpensesAndFamilyLeaveWages = scheduleRRow.GetDecimal("TotalQualifiedHealthPlanExpensesAndFamilyLeaveWages"),
                TotalQualifiedEmployeeRetentionCreditWages = scheduleRRow.GetDecimal("TotalQualifiedEmployeeRetentionCreditWages"),
                TotalQualifiedHealthPlanExpensesFromEmployeeRetentionCreditWages = scheduleRRow.GetDecimal("TotalQualifiedHealthPlanExpensesFromEmployeeRetentionCreditWages"),
                TotalForm5884CQuarterlyCredit = scheduleRRow.GetDecimal("TotalForm5884CQuarterlyCredit"),
                TotalQualifiedMarchEmployeeRetentionCreditWages = scheduleRRow.GetDecimal("TotalQualifiedMarchEmployeeRetentionCreditWages"),
                TotalQualifiedHealthPlanExpensesFromMarchEmployeeRetentionCreditWages = scheduleRRow.GetDecimal("TotalQualifiedHealthPlanExpensesFromMarchEmployeeRetentionCreditWages")
            };

            return scheduleRInfo;
        }
    }
}
