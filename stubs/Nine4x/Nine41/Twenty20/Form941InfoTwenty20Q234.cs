// Data class of the API messenger's DTO library (the 94x payload posted to the filing API), written from its one caller, Form94xAPISnapshotCreator.
namespace GSC.Messaging.Objects.Nine4x.Nine41.Twenty20
{
    /// <summary>
    /// The 941 lines added for quarters 2 to 4 of 2020 (sick and family leave, employee retention, deferral).
    /// </summary>
    public class Form941InfoTwenty20Q234
    {
        public decimal DeferredEmployerShareSocialSecurityTax { get; set; }

        public decimal Form5884CQuarterlyCredit { get; set; }

        public decimal Form7200TotalQuarterlyAdvancesReceived { get; set; }

        public decimal NonrefundableEmployeeRetentionCredit { get; set; }

        public decimal NonrefundableSickAndFamilyLeaveCredit { get; set; }

        public decimal QualifiedEmployeeRetentionCreditWages { get; set; }

        public decimal QualifiedFamilyLeaveWages { get; set; }

        public decimal QualifiedHealthPlanExpensesAndFamilyLeaveWages { get; set; }

        public decimal QualifiedHealthPlanExpensesAndSickLeaveWages { get; set; }

        public decimal QualifiedHealthPlanExpensesFromEmployeeRetentionCreditWages { get; set; }

        public decimal QualifiedHealthPlanExpensesFromMarchEmployeeRetentionCreditWages { get; set; }

        public decimal QualifiedMarchEmployeeRetentionCreditWages { get; set; }

        public decimal QualifiedSickLeaveWages { get; set; }

        public decimal RefundableEmployeeRetentionCredit { get; set; }

        public decimal RefundableSickAndFamilyLeaveCredit { get; set; }
    }
}
