/*
 * Pairs the reader and writer that the factory picks for 1095-C filings in US-DC. The reader
 * matches sections with the DC pattern, and the writer injects codes with the DC routine. Each
 * call returns a new instance.
 */
using Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupReading;
using Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupReading.Readers;
using Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupWriting;
using Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupWriting.Writers;

namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.Kits
{
    public class DCTen95MultiCompanySetupKit : IMultiCompanySetupKit
    {
        public IMultiCompanySetupReader MakeReader()
        {
            return new DCTen95MultiCompanySetupReader();
        }

        public IMultiCompanySetupWriter MakeWriter()
        {
            return new DCTen95MultiCompanySetupWriter();
        }
    }
}
