/*
 * Reads a multi-company setup XML string and returns a reader result.
 */
using Syvetix.WizardControl;
using System.Windows.Forms;

namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupReading
{
    public interface IMultiCompanySetupReader
    {
        MultiCompanySetupReaderResult ReadInputXML(string inputXML);
    }
}
