namespace Syvetix.WizardControl
{
    /// <summary>
    /// Button sets that a page assigns to its DisplayButtons.
    /// </summary>
    public static class WizardButtonSets
    {
        /// <summary>
        /// Back, Next, Finish and Help. Cancel is shown as the wizard's AllowQuit says.
        /// </summary>
        public static WizardButton[] StandardButtonsWithFinish
        {
            get
            {
                return new WizardButton[] { WizardButton.Previous, WizardButton.Next, WizardButton.Finish, WizardButton.Help };
            }
        }

        /// <summary>
        /// The buttons of a page that sets no DisplayButtons: Back, Next and Help.
        /// </summary>
        internal static WizardButton[] StandardButtons
        {
            get
            {
                return new WizardButton[] { WizardButton.Previous, WizardButton.Next, WizardButton.Help };
            }
        }
    }
}
