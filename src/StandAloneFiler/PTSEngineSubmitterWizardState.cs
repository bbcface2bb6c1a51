using System;
using Syvetix.Submitter;
using Syvetix.WizardControl;

namespace Syvetix.StandAloneFiler
{
	/// <summary>
	/// PTSEngineSubmitterWizardState is a container class for the PTS engine submitter wizard's shared data.
	/// </summary>
	public class PTSEngineSubmitterWizardState : CommonSubmitterWizardState
	{
		/// <summary>
		/// Set to true is this filing will be uploaded automatically.
		/// </summary>
		public bool PerformAutomaticUpload;
		/// <summary>
		/// Set to true if this filing will be sent as a test file
		/// </summary>
		public bool SendTest;
		public bool filingComplete = false;
		public bool clickedFinish = false;
		/// <summary>
		/// The PTSEngineSubmitter constructor sets these; Type and Jurisdiction on the base state
		/// carry the same values as type and jur.
		/// </summary>
		public string atlasEFileID, dataDir, type, jur;
		public DateTime repDate;
		public string submissiontype;
		public string agencyName, returnName;
	}
}
