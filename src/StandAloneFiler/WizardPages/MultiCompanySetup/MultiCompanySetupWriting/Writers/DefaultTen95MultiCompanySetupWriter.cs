/*
 * A 1095-C writer that injects each entered code using the standard routine. The base class
 * validates the codes and replaces each matched fragment.
 */
namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupWriting.Writers
{
    public class DefaultTen95MultiCompanySetupWriter : Ten95MultiCompanySetupWriter
    {
        protected override string InjectNewValueIntoTheOriginalMatchKey(string originalEFileStringMatch, string newBNCC)
        {
            return BNCCUtils.BNCCUtilities.InjectNewValueIntoTheOriginalMatchKey(originalEFileStringMatch, newBNCC);
        }
    }
}
