using Syvetix.StandAloneFiler;

namespace Syvetix.Submitter.CaSutaAuto
{
	/// <summary>
	/// Summary description for AutoSubState.
	/// </summary>
	public class CASUTAAutoState:CommonSubmitterWizardState
	{
		/// <summary>
		/// Defaults to automatic, matching the radio button that is checked on first show.
		/// </summary>
		public bool AutoSubmission = true;
		public CASUTAAutoState() {}
	}
}
