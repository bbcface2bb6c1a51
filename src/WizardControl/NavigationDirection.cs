namespace Syvetix.WizardControl
{
    /// <summary>
    /// The way the wizard is moving when a page is shown or left.
    /// </summary>
    public enum NavigationDirection
    {
        /// <summary>
        /// Forward: the Next or Finish button, or leaving the wizard through a page's own Cancel.
        /// </summary>
        Next,

        /// <summary>
        /// Back to the page shown before.
        /// </summary>
        Previous
    }
}
