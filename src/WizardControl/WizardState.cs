using System;

namespace Syvetix.WizardControl
{
    /// <summary>
    /// Base of the state that a wizard carries from page to page. The factory holds it, and
    /// each page gets it in its State. Subclasses are serialized with the filing, so it is
    /// serializable.
    /// </summary>
    [Serializable]
    public class WizardState
    {
        /// <summary>
        /// Names the state by its class, e.g. "PTSEngineSubmitterWizardState". Pages read it to
        /// tell which kind of state they were given.
        /// </summary>
        public string FileName
        {
            get
            {
                return this.GetType().Name;
            }
        }
    }
}
