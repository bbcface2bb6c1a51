using System.Windows.Forms;

namespace Syvetix.WizardControl
{
    /// <summary>
    /// Base of every wizard page. The WizardControl shows one page at a time and calls its
    /// Wiz... methods as the user moves through the wizard; the page's Name is its id for the
    /// factory's GetNext.
    /// </summary>
    public class WizardPage : UserControl
    {
        private string wizTitle = string.Empty;
        private string wizDescription = string.Empty;
        private WizardButton[] displayButtons;
        internal bool NextEnabled = true;
        internal bool PrevEnabled = true;
        internal bool FinishEnabled = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        public WizardPage()
        {
        }

        /// <summary>
        /// The wizard's state, set by WizLoadState before the page is set up.
        /// </summary>
        public WizardState State { get; internal set; }

        /// <summary>
        /// The name of the kind of state the page works with.
        /// </summary>
        public string StateName { get; set; }

        /// <summary>
        /// The wizard that shows this page; null until the page is first shown.
        /// </summary>
        public WizardControl WizardControl { get; internal set; }

        /// <summary>
        /// Shown as the title in the wizard's header.
        /// </summary>
        public string WizTitle
        {
            get
            {
                return this.wizTitle;
            }
            set
            {
                this.wizTitle = value;
                this.RefreshWizard();
            }
        }

        /// <summary>
        /// Shown under the title in the wizard's header.
        /// </summary>
        public string WizDescription
        {
            get
            {
                return this.wizDescription;
            }
            set
            {
                this.wizDescription = value;
                this.RefreshWizard();
            }
        }

        /// <summary>
        /// The buttons shown with this page. Null shows Back, Next and Help. Cancel is shown
        /// when the wizard's AllowQuit is true or when this list has it.
        /// </summary>
        public WizardButton[] DisplayButtons
        {
            get
            {
                return this.displayButtons;
            }
            set
            {
                this.displayButtons = value;
                this.RefreshWizard();
            }
        }

        /// <summary>
        /// When true, the page is asked WizLeavingPage(Previous) before Back leaves it, and may
        /// refuse. Otherwise Back leaves it without asking.
        /// </summary>
        public bool NotifyOnBackwards { get; set; }

        /// <summary>
        /// The help topic of this page, looked up in the wizard's HelpPath. Empty: no help.
        /// </summary>
        public virtual string WizGetHelp()
        {
            return string.Empty;
        }

        /// <summary>
        /// Takes the wizard's state. Called each time the page is shown, before WizSetupPage.
        /// </summary>
        public virtual void WizLoadState(WizardState state)
        {
            this.State = state;
        }

        /// <summary>
        /// Sets the page up to be shown; nd is the way the wizard came to it.
        /// </summary>
        public virtual void WizSetupPage(NavigationDirection nd)
        {
        }

        /// <summary>
        /// Asked before the wizard leaves the page; false keeps the wizard on it.
        /// </summary>
        public virtual bool WizLeavingPage(NavigationDirection nd)
        {
            return true;
        }

        /// <summary>
        /// The page's work, run right after the page is shown.
        /// </summary>
        public virtual void WizPerformPageAction(NavigationDirection nd)
        {
        }

        /// <summary>
        /// Work run once the page is on screen, after the events waiting then are handled.
        /// </summary>
        public virtual void WizPerformDelayedAction()
        {
        }

        /// <summary>Enables the Next button.</summary>
        protected void WizButtonsEnableNext()
        {
            this.NextEnabled = true;
            this.RefreshWizard();
        }

        /// <summary>Disables the Next button.</summary>
        protected void WizButtonsDisableNext()
        {
            this.NextEnabled = false;
            this.RefreshWizard();
        }

        /// <summary>Enables the Back button (it stays disabled on the first page).</summary>
        protected void WizButtonsEnablePrev()
        {
            this.PrevEnabled = true;
            this.RefreshWizard();
        }

        /// <summary>Disables the Back button.</summary>
        protected void WizButtonsDisablePrev()
        {
            this.PrevEnabled = false;
            this.RefreshWizard();
        }

        /// <summary>Enables the Finish button.</summary>
        protected void WizButtonsEnableFinish()
        {
            this.FinishEnabled = true;
            this.RefreshWizard();
        }

        /// <summary>Disables the Finish button.</summary>
        protected void WizButtonsDisableFinish()
        {
            this.FinishEnabled = false;
            this.RefreshWizard();
        }

        /// <summary>
        /// Shows the page's header and buttons again if the wizard is showing this page.
        /// </summary>
        private void RefreshWizard()
        {
            if (this.WizardControl != null)
            {
                this.WizardControl.RefreshPage(this);
            }
        }
    }
}
