using System;
using Syvetix.Submitter;

namespace Syvetix.Diskette
{
	/// <summary>
	/// The state of the diskette/CD submitter wizard: the medium chosen, its wording, and the
	/// transmittal form screen built for the filing.
	/// </summary>
	[Serializable]
	public class DisktetteSubmitterWizState : CommonSubmitterWizardState
	{
		/// <summary>
		/// "Diskette", "CD" or "Tape": the format of the selected e-file option.
		/// </summary>
		public string MediaType
		{
			get { return this.SelectedEFileOption == null ? null : this.SelectedEFileOption.Format; }
		}

		/// <summary>
		/// The wording of the medium shown to the user; SaveMedia sets it.
		/// </summary>
		public string MediaText { get; set; }

		[NonSerialized]
		private TransmittalScreen transmittalScreen;

		/// <summary>
		/// Built on first use from the transmittal form of the selected option's spec, merged
		/// with the e-file.
		/// </summary>
		public TransmittalScreen TransmittalScreen
		{
			get
			{
				if (transmittalScreen == null)
					transmittalScreen = new TransmittalScreen(this.SelectedEFileOption.SpecID, this.FilePath);
				return transmittalScreen;
			}
		}
	}
}
