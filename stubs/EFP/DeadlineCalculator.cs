// Part of the EFP library (the maker's e-file engine cannot be had here): the friendly names of a form and
// its jurisdiction, from a plain table.
using System.Text.RegularExpressions;

namespace Syvetix.EFP
{
    /// <summary>
    /// Deadline helpers of the EFP library; only the naming of a form and jurisdiction is used here.
    /// </summary>
    public static class DeadlineCalculator
    {
        /// <summary>
        /// A form type and jurisdiction as a person reads them: "1099-MISC" gives "Form 1099-MISC", "T4"
        /// gives "Form T4", a named type ("Annual Withholding") stays as it is; "US" gives "Federal",
        /// "US-OH" "Ohio", "CA" "Canada", "CA-QC" "Quebec".
        /// </summary>
        public class TypeJur
        {
            public TypeJur(string type, string jurisdiction)
            {
                this.Type = FriendlyType(type);
                this.JurisdictionName = Jurisdictions.Name(jurisdiction);
            }

            public string Type { get; private set; }

            public string JurisdictionName { get; private set; }

            private static string FriendlyType(string type)
            {
                if (type == null)
                    return string.Empty;
                if (Regex.IsMatch(type, @"^(\d|(W|T|RL)-?\d)", RegexOptions.IgnoreCase))
                    return "Form " + type;
                return type;
            }
        }
    }
}
