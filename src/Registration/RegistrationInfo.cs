using System;

namespace Syvetix.Registration
{
	/// <summary>
	/// The registration record of the user's company. It is read from registration.xml
	/// (XmlSerializer) and saved with each FilingInfo (BinaryFormatter).
	/// </summary>
	[Serializable]
	public class RegistrationInfo
	{
		public int ParentCompanyID { get; set; }
		public AccountingPackageInfo AccountingPackage { get; set; }
		public DateTime PurchaseDate { get; set; }
		public DateTime LastRenewalDate { get; set; }
		public string GSPackage { get; set; }
		public string CompanyName { get; set; }

		/// <summary>
		/// The company name used on filings instead of CompanyName when set.
		/// </summary>
		public string TheirCompanyName { get; set; }
		public string DealerName { get; set; }
		public DateTime serverdate { get; set; }
		public string RegistrationKey { get; set; }
		public string TheirID { get; set; }
		public bool AllowEPay { get; set; }
	}
}
