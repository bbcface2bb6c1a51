using Syvetix.StandAloneFiler.BNCCUtils;
using System.Text.RegularExpressions;

namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupReading.Readers
{
    /// <summary>
    /// A class that reads the business names from the inputXML and creates an input control
    /// for each unique one so the user can enter its BNC.
    /// </summary>
    public class DefaultTen95MultiCompanySetupReader : Ten95MultiCompanyReader, IMultiCompanySetupReader
    {
        public MultiCompanySetupReaderResult ReadInputXML(string inputXML)
        {
            MatchCollection matchCollection = Regex.Matches(inputXML, BNCCUtilities.GetFullSectionRegexString(BNCCUtilities.FilingType.Ten95C));

            ReadBusinessNamesFromRegex(matchCollection);

            // This second pass finds names outside a full section. Names already found in the
            // first pass are skipped, so the first pass's control is kept.
            matchCollection = Regex.Matches(inputXML, BNCCUtilities.GetJustBusinessNameRegexString(BNCCUtilities.FilingType.Ten95C));

            ReadBusinessNamesFromRegex(matchCollection);

            return new MultiCompanySetupReaderResult(controlsToAdd, foundBusinessNames.Count);
        }
    }
}
