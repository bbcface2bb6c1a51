// Data class of the API messenger's DTO library: the typed DataSet of mag-media data that the 94x snapshot is read from,
// with exactly the tables and columns that its one caller, Form94xAPISnapshotCreator, reads.
using System;
using System.Data;

namespace GSC.Messaging.Objects.Nine4x
{
    /// <summary>
    /// Company rows, their 941 rows, Schedule B daily liabilities and Schedule R client lines.
    /// Each company's rows are joined by CompanyID.
    /// </summary>
    public class MagDataSet : DataSet
    {
        public MagDataSet()
        {
            this.DataSetName = "MagDataSet";

            AddTable("CompanyInfoTable",
                typeof(string), "CompanyID", "BusinessNameControlCode", "EIN", "CompanyName", "CompanyName2",
                "cAddress1", "cCity", "cState", "cZip", "cForeignState", "cForeignPostal", "cCountryCode",
                "ContactName", "ContactTitle", "ContactPhone", "PaidPreparerName", "PaidPreparerPTIN", "PaidPreparerPhone");
            AddColumns("CompanyInfoTable", typeof(DateTime), "ReportingDate");
            AddColumns("CompanyInfoTable", typeof(bool), "IsSubmitter", "PaidPreparerIndicator");

            AddTable("Company941",
                typeof(string), "CompanyID", "ThirdPartyDesigneeName", "ThirdPartyDesigneePin", "ThirdPartyDesigneePhone", "DepositStateCode");
            AddColumns("Company941", typeof(bool),
                "ThirdPartyDesigneeIndicator", "NotSubjectToIndicator", "ApplyToNextIndicator", "RefundIndicator",
                "MinimusExceptionIndicator", "MonthlyDepositorIndicator", "SemiweeklyDepositorIndicator",
                "Final941ReturnIndicator", "SeasonalEmployerIndicator");
            AddColumns("Company941", typeof(DateTime), "FinalWagesPaidDate");
            AddColumns("Company941", typeof(int), "Total941Employees", "TotalCobraRecipients");
            AddColumns("Company941", typeof(decimal),
                "Total941Wages", "Total941IncomeTaxWithheld", "TaxableSocialSecurityWages", "TaxableSocialSecurityTips",
                "TaxableMedicareWagesTips", "AdditionalTaxableMedicareWagesTips", "TaxDueOnUnreportedTips",
                "FractionOfCentsAdjustment", "SickPayAdjustment", "OtherAdjustment", "PayrollTaxCreditAmount",
                "Total941Deposits", "CobraPayments", "FirstMonthLiability", "SecondMonthLiability", "ThirdMonthLiability",
                "QualifiedSickLeaveWages", "QualifiedFamilyLeaveWages", "NonrefundableSickAndFamilyLeaveCredit",
                "NonrefundableEmployeeRetentionCredit", "DeferredEmployerShareSocialSecurityTax",
                "RefundableSickAndFamilyLeaveCredit", "RefundableEmployeeRetentionCredit",
                "Form7200TotalQuarterlyAdvancesReceived", "QualifiedHealthPlanExpensesAndSickLeaveWages",
                "QualifiedHealthPlanExpensesAndFamilyLeaveWages", "QualifiedEmployeeRetentionCreditWages",
                "QualifiedHealthPlanExpensesFromEmployeeRetentionCreditWages", "Form5884CQuarterlyCredit",
                "QualifiedMarchEmployeeRetentionCreditWages", "QualifiedHealthPlanExpensesFromMarchEmployeeRetentionCreditWages");

            AddTable("Company941ScheduleB", typeof(string), "CompanyID");
            AddColumns("Company941ScheduleB", typeof(int), "Month", "Day");
            AddColumns("Company941ScheduleB", typeof(decimal), "DailyTaxLiability");

            AddTable("Company941ScheduleR", typeof(string), "CompanyID", "CompID", "EIN");
            AddColumns("Company941ScheduleR", typeof(int), "ClientTotalEmployees");
            AddColumns("Company941ScheduleR", typeof(decimal),
                "TotalWages", "TotalWithheld", "TotalSSMCTaxes", "TotalAEIPayments", "TotalPayments", "TotalLiability",
                "TaxOnUnreportedTips", "TypeOfWagesTipsOther", "TotalPayrollTaxCreditAmount",
                "TotalQualifiedSickLeaveWages", "TotalQualifiedFamilyLeaveWages",
                "TotalNonrefundableSickAndFamilyLeaveCredit", "TotalNonrefundableEmployeeRetentionCredit",
                "TotalDeferredEmployerShareSocialSecurityTax", "TotalRefundableSickAndFamilyLeaveCredit",
                "TotalRefundableEmployeeRetentionCredit", "TotalForm7200TotalQuarterlyAdvancesReceived",
                "TotalQualifiedHealthPlanExpensesAndSickLeaveWages", "TotalQualifiedHealthPlanExpensesAndFamilyLeaveWages",
                "TotalQualifiedEmployeeRetentionCreditWages", "TotalQualifiedHealthPlanExpensesFromEmployeeRetentionCreditWages",
                "TotalForm5884CQuarterlyCredit", "TotalQualifiedMarchEmployeeRetentionCreditWages",
                "TotalQualifiedHealthPlanExpensesFromMarchEmployeeRetentionCreditWages");
        }

        public DataTable CompanyInfoTable
        {
            get { return this.Tables["CompanyInfoTable"]; }
        }

        public DataTable Company941
        {
            get { return this.Tables["Company941"]; }
        }

        public DataTable Company941ScheduleB
        {
            get { return this.Tables["Company941ScheduleB"]; }
        }

        public DataTable Company941ScheduleR
        {
            get { return this.Tables["Company941ScheduleR"]; }
        }

        private void AddTable(string name, Type type, params string[] columns)
        {
            this.Tables.Add(name);
            AddColumns(name, type, columns);
        }

        private void AddColumns(string table, Type type, params string[] columns)
        {
            foreach (string column in columns)
            {
                this.Tables[table].Columns.Add(column, type);
            }
        }
    }
}
