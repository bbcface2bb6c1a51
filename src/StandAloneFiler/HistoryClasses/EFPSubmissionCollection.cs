/*
 * Keeps the list of recorded submissions for a history directory and stores it as XML in a
 * fixed-name file there, using DataContractSerializer. DeserializeEFPSubmissionCollection loads
 * that file, or starts an empty collection if the file is missing. Callers append entries with
 * AddANewSubmission, and SerializeMyself writes the whole list back, replacing the old file.
 * LastSubmission picks the entry with the latest SubmissionDate.
 */
using Syvetix.StandAloneFiler.HistoryClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Json;


namespace Syvetix.StandAloneFiler.HistoryClasses
{
    [DataContract(Namespace = "")]
    public class EFPSubmissionCollection
    {
        public const string FILENAME = "EFPSubmissionCollection.xml";

        public EFPSubmissionCollection()
        {
            allSubmissionsForThisBuild = new List<SubmissionInfo>();
        }

        /// <summary>
        /// DataContractSerializer does not run the constructor when it reads, so this list stays
        /// null if the stored XML lacks it; the getters below check for that.
        /// </summary>
        [DataMember]
        private List<SubmissionInfo> allSubmissionsForThisBuild { get; set; }
        public List<SubmissionInfo> AllSubmissionsForThisBuild
        {
            get
            {
                if (allSubmissionsForThisBuild == null)
                {
                    allSubmissionsForThisBuild = new List<SubmissionInfo>();
                }

                return allSubmissionsForThisBuild;
            }
        }

        public SubmissionInfo LastSubmission
        {
            get
            {
                if (allSubmissionsForThisBuild == null || allSubmissionsForThisBuild.Count == 0)
                {
                    return null;
                }
                
                // OrderBy is stable and Reverse flips it, so when two entries share the latest
                // date, the one added later wins.
                return allSubmissionsForThisBuild.OrderBy(s => s.SubmissionDate).Reverse().FirstOrDefault();
            }
        }

        public void AddANewSubmission(SubmissionInfo toAdd)
        {
            AllSubmissionsForThisBuild.Add(toAdd);
        }

        /// <summary>
        /// A missing file yields a new empty collection; a file that exists but cannot be read or
        /// parsed lets the exception through to the caller.
        /// </summary>
        public static EFPSubmissionCollection DeserializeEFPSubmissionCollection(string historyDirectory)
        {
            var ser = new DataContractSerializer(typeof(EFPSubmissionCollection));

            EFPSubmissionCollection eFPSubmissionCollection;
            string filePath = Path.Combine(historyDirectory, FILENAME);

            if (File.Exists(filePath))
            {
                using (FileStream fs = File.OpenRead(filePath))
                {
                    eFPSubmissionCollection = (EFPSubmissionCollection)ser.ReadObject(fs);
                }
            }
            else
            {
                eFPSubmissionCollection = new EFPSubmissionCollection();
            }
            
            return eFPSubmissionCollection;
        }

        public void SerializeMyself(string historyDirectory)
        {
            string destFileName = Path.Combine(historyDirectory, FILENAME);
            var ser = new DataContractSerializer(typeof(EFPSubmissionCollection));
            // FileMode.Create truncates an existing file, so the previous history is replaced by
            // this instance's full list; the directory must already exist.
            using (var fs = File.Open(destFileName, FileMode.Create))
            {
                ser.WriteObject(fs, this);
            }
        }
    }
}
