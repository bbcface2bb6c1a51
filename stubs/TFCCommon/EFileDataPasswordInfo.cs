// Data class of the local data-password key store (stand-in in TFCDataPasswordSecretKeyStore.cs): one submission's data password.
using System.Runtime.Serialization;

namespace TFCCommon
{
    /// <summary>
    /// The data password that a submission was uploaded with, under the ID the service gave it.
    /// </summary>
    [DataContract(Namespace = "")]
    public class EFileDataPasswordInfo
    {
        public EFileDataPasswordInfo()
        {
        }

        public EFileDataPasswordInfo(string submissionID, string dataPassword)
        {
            this.SubmissionID = submissionID;
            this.DataPassword = dataPassword;
        }

        [DataMember]
        public string SubmissionID { get; set; }

        [DataMember]
        public string DataPassword { get; set; }
    }
}
