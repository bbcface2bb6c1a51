// Stand-in for the secure filing web service's session-keyed client, which cannot be reached here:
// the operations are those of GSSecureServiceSoapClient (uploads stored under StandInServiceFolder).
namespace GSClientSecurityCommon.GSSecureService
{
    /// <summary>
    /// A client made with the data password of one submission ("" when there is none).
    /// </summary>
    public class GSService : GSSecureServiceSoapClient
    {
        public GSService(string dataPassword)
        {
            this.dataPassword = dataPassword;
        }
    }
}
