/*
 * Wizard state for 94x submissions, adding one field, BNC, to the common state.
 */
using Syvetix.WizardControl;
using Syvetix.StandAloneFiler;
using Syvetix.Submitter.CommonPages;

namespace Syvetix.Submitter.S94x
{
    public class Submitter94xWizardState : CommonSubmitterWizardState
    {
        public string BNC;
    }
}
