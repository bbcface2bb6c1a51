namespace Syvetix.WizardControl.WizardFactories
{
    /// <summary>
    /// A factory that keeps the wizard's state. Subclasses give the pages.
    /// </summary>
    public class DefaultWizardFactory : IWizardFactory
    {
        private WizardState state;

        /// <summary>
        /// Constructor. state is the state the wizard starts with.
        /// </summary>
        public DefaultWizardFactory(WizardState state)
        {
            this.state = state;
        }

        /// <summary>
        /// The first page; none here.
        /// </summary>
        public virtual WizardPage GetFirst()
        {
            return null;
        }

        /// <summary>
        /// The page after the page named id; none here, so the wizard ends.
        /// </summary>
        public virtual WizardPage GetNext(string id)
        {
            return null;
        }

        /// <summary>
        /// The state the pages share.
        /// </summary>
        public WizardState GetState()
        {
            return this.state;
        }

        /// <summary>
        /// Replaces the state the pages share. A page shown from now on that has no state of its own gets the new one.
        /// </summary>
        public void SetState(WizardState state)
        {
            this.state = state;
        }
    }
}
