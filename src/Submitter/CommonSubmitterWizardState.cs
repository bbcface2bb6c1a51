
/*
 * Subclasses SubmitterWizardState with only an empty constructor, adding no state or behavior.
 */
namespace Syvetix.Submitter
{
    public class CommonSubmitterWizardState : Syvetix.StandAloneFiler.SubmitterWizardState
    {
        #region Constructors

        public CommonSubmitterWizardState()
        {
        }
        #endregion
    }
}
