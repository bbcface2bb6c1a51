using System.Collections.Generic;
using System.Windows.Forms;

namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupReading
{
    /// <summary>
    /// A wrapping class that houses a collection of found controls and the number of unique business names
    /// found in the xml
    /// </summary>
    public class MultiCompanySetupReaderResult
    {
        /// <summary>
        /// The count is passed separately from the controls. Controls is held as given, so a reader
        /// that reuses its list shares it.
        /// </summary>
        public MultiCompanySetupReaderResult(IEnumerable<Control> controls, int numberOfBusinessNames)
        {
            this.Controls = controls;
            this.NumberOfBusinessNames = numberOfBusinessNames;
        }

        public IEnumerable<Control> Controls { get; }
        public int NumberOfBusinessNames { get; }
    }
}
