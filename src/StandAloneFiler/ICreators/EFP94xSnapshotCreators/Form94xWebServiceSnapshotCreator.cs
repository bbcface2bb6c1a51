/*
 * Uploads a prepared XML file as filing snapshot data through the Form94xWebService proxy,
 * retrying on timeouts. The file is read into memory when the object is built. CreateSnapshot
 * sends it with the key, filing ID and reporting date given to the constructor and returns the
 * service's integer result.
 */
using GSClientSecurityCommon.Forms94xSecureService;
using Syvetix.StandAloneFiler.ICreators.EFP94xSnapshotCreators;
using Syvetix.GSUtils;
using System;
using System.IO;

namespace Syvetix.StandAloneFiler.ICreators.EFP94xSnapshotCreators
{
    public class Form94xWebServiceSnapshotCreator : IEFP94xSnapshotCreator
    {
        private Form94xWebService webService;
        private readonly string webServiceKey;
        private readonly int atlasEFilingID;
        private readonly DateTime reportingDate;
        private readonly byte[] xmlFile;

        public Form94xWebServiceSnapshotCreator(Form94xWebService webService, string webServiceKey, int atlasEFilingID, DateTime reportingDate, string xmlFile)
        {
            this.webService = webService;
            this.webServiceKey = webServiceKey;
            this.atlasEFilingID = atlasEFilingID;
            this.reportingDate = reportingDate;
            // A missing or unreadable file throws here, at construction, not at upload time.
            this.xmlFile = File.ReadAllBytes(xmlFile);
        }

        public int CreateSnapshot(int parentCompanyID, string theirCompanyID)
        {
            int result = 0;

            bool success = false;
            int attempts = 3;
            // Each timeout retries with a freshly constructed default proxy, and attempts counts
            // down 3, 2, 1, so a third timeout ends the loop. Any other exception ends it at once.
            // In both cases the error is logged and result is returned still 0 instead of
            // throwing.
            while (!success)
            {
                try
                {
                    result = webService.UploadFilingSnapshotData(webServiceKey, parentCompanyID, theirCompanyID, atlasEFilingID, reportingDate, xmlFile);
                    success = true;
                }
                catch (TimeoutException ex)
                {
                    Logger.WriteToLog("Timeout on web service, trying again (" + attempts.ToString() + ").", ex);
                    if (--attempts > 0)
                    {
                        webService = new Form94xWebService();
                    }
                    else
                    {
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog("Web call failed. Forcing overwrite.", ex);
                    success = true;
                }
            }

            return result;
        }
    }
}
