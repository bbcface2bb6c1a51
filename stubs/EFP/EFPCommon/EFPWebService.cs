// Stand-in for the EFP web service, which cannot be reached here: its client answers from the EFP
// stand-in's data file (EFPData.xml in StandInFolder.Sub("EFP")).
using System.Configuration;
using Syvetix.EFP.EFPCommon.EFPWebServiceSpace;

namespace Syvetix.EFP.EFPCommon
{
    /// <summary>
    /// Holder of the EFP web service client.
    /// </summary>
    public static class EFPWebService
    {
        private static EFPWebServiceClient client;

        public static EFPWebServiceClient Client
        {
            get
            {
                if (client == null)
                    client = new EFPWebServiceClient();
                return client;
            }
        }

        /// <summary>
        /// Whether the Canada automatic submitter may be offered. When null (the default), the appSettings
        /// key "CanadaAutoSubmitter" decides ("true" turns it on). Tests set it directly.
        /// </summary>
        public static bool? CanadaAutoSubmitter { get; set; }

        internal static bool UseCanadaAutoSubmitter
        {
            get
            {
                if (CanadaAutoSubmitter.HasValue)
                    return CanadaAutoSubmitter.Value;
                return string.Equals(ConfigurationManager.AppSettings["CanadaAutoSubmitter"], "true", System.StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
