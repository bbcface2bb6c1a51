/*
 * Factory that pairs the DefaultTen95 multi-company setup reader with its matching writer, so code
 * using an IMultiCompanySetupKit reads and writes the same setup format.
 */
using Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupReading.Readers;
using Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupWriting.Writers;

namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.Kits
{
    public class DefaultTen95MultiCompanySetupKit : IMultiCompanySetupKit
    {
        #region IMultiCompanySetupKit Members

        /// <summary>
        /// Each call returns a new reader instance, and MakeWriter likewise returns a new writer.
        /// </summary>
        public WizardPages.MultiCompanySetup.MultiCompanySetupReading.IMultiCompanySetupReader MakeReader()
        {
            return new DefaultTen95MultiCompanySetupReader();
        }

        public WizardPages.MultiCompanySetup.MultiCompanySetupWriting.IMultiCompanySetupWriter MakeWriter()
        {
            return new DefaultTen95MultiCompanySetupWriter();
        }

        #endregion
    }

}
