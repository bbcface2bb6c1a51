// The EFP library's data types (the maker's e-file engine cannot be had here): the result of a build,
// nested in EFPCore as the callers name it, XML-serialized as BuildResult.xml.
using System.Collections.Generic;

namespace Syvetix.EFP
{
    public static partial class EFPCore
    {
        /// <summary>
        /// What a build made: its files, totals, messages and the parameters that go with a submission.
        /// </summary>
        public class BuildResult
        {
            public BuildResult()
            {
                this.Files = new List<EFile>();
                this.Totals = new List<EFPTotal>();
                this.Errors = new List<EFPError>();
                this.SubmissionParameters = new List<SubmissionParameter>();
            }

            public List<EFile> Files { get; set; }

            public List<EFPTotal> Totals { get; set; }

            public List<EFPError> Errors { get; set; }

            public List<SubmissionParameter> SubmissionParameters { get; set; }
        }
    }
}
