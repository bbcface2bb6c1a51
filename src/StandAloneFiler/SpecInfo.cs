/*
 * Serializable record describing one filing specification: jurisdiction, tax type and subtype,
 * output file name, and record layout (line length and whether CR/LF is omitted). The second
 * constructor copies each field from the web-service SpecInfoWS.
 */
using System;

namespace Syvetix.StandAloneFiler
{
	[Serializable()]
	public class SpecInfo
	{
		public int SpecID;
		public string JurisdictionName;
		public string JurisdictionAbbr;
		public int JurisdictionID;
		public string TaxType;
		public string SubType;
		public string FileName;
		public int LineLength;
		public bool NoCRLF;

		public SpecInfo()
		{
		}
		
		public SpecInfo(GSClientSecurityCommon.GSSecureService.SpecInfoWS specInfo)
		{
			// A null source leaves every field at its default.
			if (specInfo == null)
				return;

			FileName = specInfo.FileName;
			JurisdictionAbbr = specInfo.JurisdictionAbbr;
			JurisdictionID = specInfo.JurisdictionID;
			JurisdictionName = specInfo.JurisdictionName;
			LineLength = specInfo.LineLength;
			NoCRLF = specInfo.NoCRLF;
			SpecID = specInfo.SpecID;
			SubType = specInfo.SubType;
			TaxType = specInfo.TaxType;
		}
	}
}
