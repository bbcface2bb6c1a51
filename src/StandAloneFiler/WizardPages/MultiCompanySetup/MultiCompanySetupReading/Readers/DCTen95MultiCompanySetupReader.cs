/*
 * Reads 1095-C business names from input XML using the DC section pattern. It adds one input
 * control per distinct name through the shared base helper.
 */
using Syvetix.StandAloneFiler.BNCCUtils;
using System.Text.RegularExpressions;

namespace Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupReading.Readers
{
    public class DCTen95MultiCompanySetupReader : Ten95MultiCompanyReader, IMultiCompanySetupReader
    {
        public MultiCompanySetupReaderResult ReadInputXML(string inputXML)
        {
            MatchCollection matchCollection = Regex.Matches(inputXML, BNCCUtilities.GetFullSectionRegexStringForDC(BNCCUtilities.FilingType.Ten95C));

            ReadBusinessNamesFromRegex(matchCollection);

            // The lists live on the instance, so a second call on the same reader adds to the
            // results of the first call.
            return new MultiCompanySetupReaderResult(controlsToAdd, foundBusinessNames.Count);
        }
    }
}
