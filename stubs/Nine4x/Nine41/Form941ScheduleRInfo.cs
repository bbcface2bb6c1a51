// Data class of the API messenger's DTO library (the 94x payload posted to the filing API), written from its one caller, Form94xAPISnapshotCreator.
namespace GSC.Messaging.Objects.Nine4x.Nine41
{
    /// <summary>
    /// One client line of Schedule R (aggregate filers).
    /// </summary>
    public class Form941ScheduleRInfo
    {
        public string ClientCompanyID { get; set; }

        public string ClientEIN { get; set; }

        public decimal ClientTotalAEIPayments { get; set; }

        public int ClientTotalEmployees { get; set; }

        public decimal ClientTotalLiability { get; set; }

        public decimal ClientTotalPayments { get; set; }

        public decimal ClientTotalSSMCTaxes { get; set; }

        public decimal ClientTotalWages { get; set; }

        public decimal ClientTotalWithheld { get; set; }

        public decimal TotalDeferredEmployerShareSocialSecurityTax { get; set; }

        public decimal TotalForm5884CQuarterlyCredit { get; set; }

        public decimal TotalForm7200TotalQuarterlyAdvancesReceived { get; set; }

        public decimal TotalNonrefundableEmployeeRetentionCredit { get; set; }

        public decimal TotalNonrefundableSickAndFamilyLeaveCredit { get; set; }

        public decimal TotalPayrollTaxCreditAmount { get; set; }

        public decimal TotalQualifiedEmployeeRetentionCreditWages { get; set; }

        public decimal TotalQualifiedFamilyLeaveWages { get; set; }

        public decimal TotalQualifiedHealthPlanExpensesAndFamilyLeaveWages { get; set; }

        public decimal TotalQualifiedHealthPlanExpensesAndSickLeaveWages { get; set; }

        public decimal TotalQualifiedHealthPlanExpensesFromEmployeeRetentionCreditWages { get; set; }

        public decimal TotalQualifiedHealthPlanExpensesFromMarchEmployeeRetentionCreditWages { get; set; }

        public decimal TotalQualifiedMarchEmployeeRetentionCreditWages { get; set; }

        public decimal TotalQualifiedSickLeaveWages { get; set; }

        public decimal TotalRefundableEmployeeRetentionCredit { get; set; }

        public decimal TotalRefundableSickAndFamilyLeaveCredit { get; set; }

        public decimal TotalTaxOnUnreportedTips { get; set; }

        public decimal TotalTypeOfWagesTipsOther { get; set; }
    }
}
