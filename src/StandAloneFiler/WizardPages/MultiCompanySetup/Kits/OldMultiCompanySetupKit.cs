/*
 * Factory that pairs OldMultiCompanySetupReader with OldMultiCompanySetupWriter, so one kit reads
 * and writes the same older setup format through IMultiCompanySetupKit.
 */
using Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupReading.Readers;
using Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupWriting.Writers;

namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.Kits
{
    public class OldMultiCompanySetupKit : IMultiCompanySetupKit
    {
        #region IMultiCompanySetupKit Members

        /// <summary>
        /// Each call returns a new reader instance, and MakeWriter likewise returns a new writer.
        /// </summary>
        public WizardPages.MultiCompanySetup.MultiCompanySetupReading.IMultiCompanySetupReader MakeReader()
        {
            return new OldMultiCompanySetupReader();
        }

        public WizardPages.MultiCompanySetup.MultiCompanySetupWriting.IMultiCompanySetupWriter MakeWriter()
        {
            return new OldMultiCompanySetupWriter();
        }

        #endregion
    }

}
