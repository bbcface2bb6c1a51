/*
 * Holds the SubmissionMode enum, which SubmissionInfo uses to mark a submission as Manual or Auto.
 */
using System.Runtime.Serialization.Json;

namespace Syvetix.StandAloneFiler.HistoryClasses
{
    public class HistoryUtils
    {
        public HistoryUtils()
        {
        }

        public enum SubmissionMode
        {
            Manual,
            Auto
        }
    }
}
