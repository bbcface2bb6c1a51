// Data class of the API messenger's DTO library (the 94x payload posted to the filing API), written from its one caller, Form94xAPISnapshotCreator.
using System;

namespace GSC.Messaging.Objects.Nine4x.Nine41
{
    /// <summary>
    /// The lines of a Form 941 return for one quarter.
    /// </summary>
    public class Form941Info
    {
        public decimal AdditionalTaxableMedicareWagesTips { get; set; }

        public bool ApplyToNextIndicator { get; set; }

        public decimal CobraPayments { get; set; }

        public string DepositStateCode { get; set; }

        public int FilingQuarter { get; set; }

        public int FilingYear { get; set; }

        public bool Final941ReturnIndicator { get; set; }

        public DateTime? FinalWagesPaidDate { get; set; }

        public decimal FirstMonthLiability { get; set; }

        public decimal FractionOfCentsAdjustment { get; set; }

        public bool MinimusExceptionIndicator { get; set; }

        public bool MonthlyDepositorIndicator { get; set; }

        public bool NotSubjectToIndicator { get; set; }

        public decimal OtherAdjustment { get; set; }

        public bool RefundIndicator { get; set; }

        public decimal ResearchCredits { get; set; }

        public bool SeasonalEmployerIndicator { get; set; }

        public decimal SecondMonthLiability { get; set; }

        public bool SemiweeklyDepositorIndicator { get; set; }

        public decimal SickPayAdjustment { get; set; }

        public decimal TaxableMedicareWagesTips { get; set; }

        public decimal TaxableSocialSecurityTips { get; set; }

        public decimal TaxableSocialSecurityWages { get; set; }

        public decimal TaxDueOnUnreportedTips { get; set; }

        public decimal ThirdMonthLiability { get; set; }

        public decimal Total941Deposits { get; set; }

        public int Total941Employees { get; set; }

        public decimal Total941IncomeTaxWithheld { get; set; }

        public decimal Total941Wages { get; set; }

        public int TotalCobraRecipients { get; set; }
    }
}
