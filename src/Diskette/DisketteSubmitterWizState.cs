using System;
using Syvetix.Submitter;

namespace Syvetix.Diskette
{
	/// <summary>
	/// The state of the diskette/CD submitter wizard: the medium chosen, its wording, and the
	/// transmittal form screen built for the filing.
	/// </summary>
	[Serializable]
	public class DisketteSubmitterWizState : CommonSubmitterWizardState
	{
		[NonSerialized]
		private TransmittalScreen transmittalScreen;

		/// <summary>
		/// "Diskette", "CD" or "Tape", spelled as SaveMedia compares them, from the format of the
		/// selected e-file option; null for any other format.
		/// </summary>
		public string MediaType
		{
			get
			{
				if (this.SelectedEFileOption == null || this.SelectedEFileOption.Format == null)
					return null;
				switch (this.SelectedEFileOption.Format.Trim().ToUpper())
				{
					case "DISKETTE":
						return "Diskette";
					case "CD":
						return "CD";
					case "TAPE":
						return "Tape";
				}
				return null;
			}
		}

		/// <summary>
		/// The wording of the medium shown to the user; SaveMedia sets it.
		/// </summary>
		public string MediaText { get; set; }

		/// <summary>
		/// Built on first use: the first transmittal form of the selected option's spec, merged
		/// with the filing's input XML. Show it only when its HaveForm is true.
		/// </summary>
		public TransmittalScreen TransmittalScreen
		{
			get
			{
				if (this.transmittalScreen == null)
				{
					string inputXml = this.AtlasEFiling != null ? this.AtlasEFiling.InputXml : this.FilingInfo.InputXML;
					this.transmittalScreen = new TransmittalScreen(this.SelectedEFileOption.SpecID, inputXml);
				}
				return this.transmittalScreen;
			}
		}
	}
}
