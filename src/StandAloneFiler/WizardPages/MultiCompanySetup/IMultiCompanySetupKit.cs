/*
 * Factory that hands out one multi-company setup reader and one writer, so callers get both from
 * one kit.
 */
using Syvetix.WizardControl;
using System.Windows.Forms;

namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup
{
    public interface IMultiCompanySetupKit
    {
        MultiCompanySetupReading.IMultiCompanySetupReader MakeReader();
        MultiCompanySetupWriting.IMultiCompanySetupWriter MakeWriter();
    }
}
