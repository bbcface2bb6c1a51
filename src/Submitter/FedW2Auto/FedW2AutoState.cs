/*
 * Wizard state for the W2 flow, adding whether automatic submission was chosen, which defaults to
 * true.
 */
using System.Windows.Forms;
using Syvetix.WizardControl;

namespace Syvetix.Submitter.FedW2Auto
{
	public class FedW2AutoState : CommonSubmitterWizardState
	{
		public FedW2AutoState()
		{
		}
        public bool AutoSubmission = true;
	}
}
