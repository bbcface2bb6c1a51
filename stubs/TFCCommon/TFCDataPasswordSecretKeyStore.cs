// Stand-in for the local store of per-submission data passwords: keeps them in
// TFCDataPasswordSecretKeyStore.xml under StandInServiceFolder\KeyStore (plain DataContract XML).
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace TFCCommon
{
    /// <summary>
    /// The data passwords of all submissions made from this machine. Load it, add one, save it.
    /// </summary>
    [DataContract(Namespace = "")]
    public class TFCDataPasswordSecretKeyStore
    {
        public const string FILENAME = "TFCDataPasswordSecretKeyStore.xml";

        [DataMember]
        private List<EFileDataPasswordInfo> submissions = new List<EFileDataPasswordInfo>();

        private static string FilePath
        {
            get { return Path.Combine(StandIn.StandInFolder.Sub("KeyStore"), FILENAME); }
        }

        /// <summary>
        /// Reads the store from its file; an empty store when there is no file yet.
        /// </summary>
        public static TFCDataPasswordSecretKeyStore DeserializeEFPSubmissionCollection()
        {
            string path = FilePath;
            if (!File.Exists(path))
            {
                return new TFCDataPasswordSecretKeyStore();
            }

            using (FileStream fs = File.OpenRead(path))
            {
                var store = (TFCDataPasswordSecretKeyStore)new DataContractSerializer(typeof(TFCDataPasswordSecretKeyStore)).ReadObject(fs);
                // DataContractSerializer does not run the field initializer.
                if (store.submissions == null)
                {
                    store.submissions = new List<EFileDataPasswordInfo>();
                }

                return store;
            }
        }

        public void AddANewSubmission(EFileDataPasswordInfo info)
        {
            this.submissions.Add(info);
        }

        /// <summary>
        /// Writes the whole store back to its file.
        /// </summary>
        public void SerializeMyself()
        {
            using (FileStream fs = File.Open(FilePath, FileMode.Create))
            {
                new DataContractSerializer(typeof(TFCDataPasswordSecretKeyStore)).WriteObject(fs, this);
            }
        }
    }
}
