/*
 * Describes one recorded submission (its date, ID, mode and user) and is serialized inside
 * EFPSubmissionCollection by DataContractSerializer.
 */
using System;
using System.Runtime.Serialization;

namespace Syvetix.StandAloneFiler.HistoryClasses
{
    [DataContract]
    public class SubmissionInfo
    {
        [DataMember]
        public DateTime SubmissionDate { get; set; }

        [DataMember]
        public string SubmissionID { get; set; }

        [DataMember]
        public HistoryUtils.SubmissionMode SubmissionMode { get; set; }

        [DataMember]
        private string userName { get; set; }
        /// <summary>
        /// Reads never return null: a name that was never set or stored comes back as an empty
        /// string.
        /// </summary>
        public string UserName
        {
            get
            {
                if (userName == null)
                {
                    return "";
                }
                return userName;
            }
            set
            {
                userName = value;
            }
        }
    }
}
