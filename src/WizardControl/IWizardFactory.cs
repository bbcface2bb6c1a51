namespace Syvetix.WizardControl
{
    /// <summary>
    /// Gives the wizard its pages and the state they share.
    /// </summary>
    public interface IWizardFactory
    {
        /// <summary>
        /// The page the wizard starts on.
        /// </summary>
        WizardPage GetFirst();

        /// <summary>
        /// The page that follows the page named id (its Name), or null when the wizard ends there.
        /// </summary>
        WizardPage GetNext(string id);

        /// <summary>
        /// The state the pages share.
        /// </summary>
        WizardState GetState();

        /// <summary>
        /// Replaces the state the pages share.
        /// </summary>
        void SetState(WizardState state);
    }
}
