/*
 * Serializable record for one transmittal form entry, filled by FillTransmittalInfos, which joins
 * several links and link names with "~".
 */
using System;

namespace Syvetix.StandAloneFiler
{
	[Serializable()]
	public class TransmittalFormInfo
	{
		public TransmittalFormInfo()
		{
		}

		public TransmittalFormInfo(string name, string description, string link)
		{
			this.Name=name;
			this.Description=description;
			this.Link=link;
		}
		public string Name;
		public string Description;
		public string Link;
		public string LinkName;
	}
}
