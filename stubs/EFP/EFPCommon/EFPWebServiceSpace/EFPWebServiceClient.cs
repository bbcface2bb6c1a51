// Stand-in for the EFP web service client, which cannot reach its service here: answers from the EFP
// stand-in's data file (EFPData.xml in StandInFolder.Sub("EFP")) and the CanadaAutoSubmitter setting.
using System.Linq;

namespace Syvetix.EFP.EFPCommon.EFPWebServiceSpace
{
    /// <summary>
    /// The EFP web service's operations that the filer calls.
    /// </summary>
    public class EFPWebServiceClient
    {
        /// <summary>
        /// The mailing and label data of every filing that is mailed on media.
        /// </summary>
        public MediaFilingSubmissionInfo[] GetMediaFilingSubmissionInfo()
        {
            return EFPData.Load().MediaFilings.ToArray();
        }

        /// <summary>
        /// The agency and name of a filing. An unknown Atlas ID gives a FilingInfo with no agency and name.
        /// </summary>
        public FilingInfo GetFilingInfo(int atlasID)
        {
            EFPData.Filing filing = EFPData.Load().Find(atlasID);
            if (filing == null)
                return new FilingInfo();
            return new FilingInfo() { Agency = filing.Agency, FriendlyName = filing.FriendlyName };
        }

        /// <summary>
        /// Whether the Canada automatic submitter may be used (EFPWebService.CanadaAutoSubmitter, else the
        /// appSettings key "CanadaAutoSubmitter").
        /// </summary>
        public bool ShouldUseCanadaAutoSubmitterForGSC()
        {
            return EFPWebService.UseCanadaAutoSubmitter;
        }
    }
}
