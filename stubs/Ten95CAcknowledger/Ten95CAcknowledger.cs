// Stand-in for the 1095-C acknowledgement reader, whose acknowledgement source is not here: the original submission ID of a
// correction comes from the OriginalSubmissionID setting or from OriginalSubmissionID.txt under StandInServiceFolder\Ten95C.
using System.Configuration;
using System.IO;

namespace Ten95CAcknowledger
{
    /// <summary>
    /// Knows the submission ID of the original 1095-C return that a correction replaces; null
    /// when there is none, so the filing goes as an original.
    /// </summary>
    public class Ten95CAcknowledger
    {
        public const string FILENAME = "OriginalSubmissionID.txt";

        private static readonly Ten95CAcknowledger instance = new Ten95CAcknowledger();

        private Ten95CAcknowledger()
        {
        }

        public static Ten95CAcknowledger Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The appSettings key OriginalSubmissionID if set, else the trimmed text of the file, else null.
        /// </summary>
        public string OriginalSubmissionID
        {
            get
            {
                string id = ConfigurationManager.AppSettings["OriginalSubmissionID"];
                if (!string.IsNullOrEmpty(id))
                {
                    return id;
                }

                string path = Path.Combine(StandIn.StandInFolder.Sub("Ten95C"), FILENAME);
                return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
            }
        }
    }
}
