// The EFP library's data types (the maker's e-file engine cannot be had here): the result of a validation.
using System.Collections.Generic;

namespace Syvetix.EFP.EFPCommon
{
    /// <summary>
    /// The messages a validation found; an empty list means the data can be built as it is.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult()
        {
            this.Errors = new List<EFPError>();
        }

        public List<EFPError> Errors { get; set; }
    }
}
