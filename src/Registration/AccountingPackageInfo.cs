using System;

namespace Syvetix.Registration
{
	/// <summary>
	/// The accounting package a registration was made for.
	/// </summary>
	[Serializable]
	public class AccountingPackageInfo
	{
		public int ID { get; set; }
	}
}
