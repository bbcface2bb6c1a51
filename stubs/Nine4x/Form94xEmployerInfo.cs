// Data class of the API messenger's DTO library (the 94x payload posted to the filing API), written from its one caller, Form94xAPISnapshotCreator.
using System;

namespace GSC.Messaging.Objects.Nine4x
{
    /// <summary>
    /// The employer of a 94x return: company, contact, third-party designee and paid preparer.
    /// </summary>
    public class Form94xEmployerInfo
    {
        public string BusinessNameControlCode { get; set; }

        public string CompanyAddress { get; set; }

        public string CompanyCity { get; set; }

        public string CompanyID { get; set; }

        public string CompanyName { get; set; }

        public string CompanyState { get; set; }

        public string CompanyZip { get; set; }

        public string ContactName { get; set; }

        public string ContactPhone { get; set; }

        public string ContactTitle { get; set; }

        public string CountryCode { get; set; }

        public string Ein { get; set; }

        public string ForeignPostal { get; set; }

        public string ForeignState { get; set; }

        public bool IsSubmitter { get; set; }

        public bool PaidPreparerIndicator { get; set; }

        public string PaidPreparerName { get; set; }

        public string PaidPreparerPhone { get; set; }

        public string PaidPreparerPTIN { get; set; }

        public DateTime ReportingDate { get; set; }

        public bool ThirdPartyDesigneeIndicator { get; set; }

        public string ThirdPartyDesigneeName { get; set; }

        public string ThirdPartyDesigneePhone { get; set; }

        public string ThirdPartyDesigneePin { get; set; }

        public string TradeName { get; set; }
    }
}
