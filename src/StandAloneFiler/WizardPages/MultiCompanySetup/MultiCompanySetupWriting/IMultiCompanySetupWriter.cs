/*
 * Takes a WinForms panel and the current XML string and returns a writer result.
 */
using Syvetix.WizardControl;
using System.Windows.Forms;

namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupWriting
{
    public interface IMultiCompanySetupWriter
    {
        MultiCompanySetupWriterResult ProcessXML(Panel multiCompanyNCCPanel, string currentXML);
    }
}
