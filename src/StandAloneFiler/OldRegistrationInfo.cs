/*
 * A plain serializable record of registration details, including dates, package, names, key and
 * the EPay flag. It has no constructor or logic, so every field starts at its default.
 */
using System;
using Syvetix.Registration;

namespace Syvetix.StandAloneFiler
{
    [Serializable]
    public class OldRegistrationInfo
    {
        public int ParentCompanyID;
        public AccountingPackageInfo AccountingPackage;
        public DateTime PurchaseDate;
        public DateTime LastRenewalDate;
        public string GSPackage;
        public string CompanyName;
        public string DealerName;
        public DateTime serverdate;
        public string RegistrationKey;
        public string TheirID;
        public bool AllowEPay;
    }
}
