namespace Syvetix.WizardControl
{
    /// <summary>
    /// The buttons of the wizard's button row.
    /// </summary>
    public enum WizardButton
    {
        Previous,
        Next,
        Finish,
        Cancel,
        Help
    }

    /// <summary>
    /// Handles the end of the wizard. lastButton is Finish or Cancel, the button that ended it.
    /// </summary>
    public delegate void WizardQuitEventHandler(object sender, WizardButton lastButton);
}
