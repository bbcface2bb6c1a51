/*
 * A 1095-C writer that injects each entered code using the DC routine. The base class validates
 * the codes and replaces each matched fragment.
 */
namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupWriting.Writers
{
    public class DCTen95MultiCompanySetupWriter : Ten95MultiCompanySetupWriter
    {
        protected override string InjectNewValueIntoTheOriginalMatchKey(string originalEFileStringMatch, string newBNCC)
        {
            return BNCCUtils.BNCCUtilities.InjectNewValueIntoTheOriginalMatchKeyForDC(originalEFileStringMatch, newBNCC);
        }
    }
}
