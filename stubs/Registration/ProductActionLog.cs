// Data class of the registration service (one usage-log entry); the RegistrationServiceClient stand-in appends it to a file.
using System;

namespace Syvetix.Registration.ServiceModels.CloudModels.ProductRegistration
{
    /// <summary>
    /// One action of the product (e.g. the user's answer to the SSN question), with the company,
    /// the filing and the machine it happened on.
    /// </summary>
    public class ProductActionLog
    {
        public int AccountingPackageID { get; set; }

        public string Action { get; set; }

        public string ActualCompanyName { get; set; }

        public int AtlasEfilingID { get; set; }

        public int CompanyID { get; set; }

        public string CompanyName { get; set; }

        public int CPUMhz { get; set; }

        public string DotNetVersion { get; set; }

        public string EFilingType { get; set; }

        public int Emps { get; set; }

        public bool FromGSC { get; set; }

        public string Jurisdiction { get; set; }

        public bool LogUsageOnOverage { get; set; }

        public string OS { get; set; }

        public string ProductVersion { get; set; }

        public int RegEntityID { get; set; }

        public string RegProductID { get; set; }

        public int RegProductItemID { get; set; }

        public DateTime ReportingDate { get; set; }

        public DateTime ReportingPeriodBeginDate { get; set; }

        public bool Succeeded { get; set; }

        public string TheirCompanyID { get; set; }

        public int TotalRAM { get; set; }
    }
}
