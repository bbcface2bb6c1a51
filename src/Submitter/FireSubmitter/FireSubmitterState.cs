using Syvetix.WizardControl;

namespace Syvetix.Submitter.FireSubmitter
{
	/// <summary>
	/// Summary description for FireSubmitterState.
	/// </summary>
	class FireSubmitterState : CommonSubmitterWizardState
	{
		/// <summary>
		/// Adds nothing to the common state. FilingOption casts its state to this type to read
		/// FilingInfo.
		/// </summary>
		public FireSubmitterState()
		{
		}
	}
}
