// Part of the EFP library (the maker's e-file engine cannot be had here): the plain table of US state and
// Canadian province names that JurType and DeadlineCalculator use.
using System.Collections.Generic;

namespace Syvetix.EFP
{
    /// <summary>
    /// Names of Atlas jurisdictions: "US" (Federal), "US-XX" (a state or DC), "US-XX-Local", "CA" (Canada)
    /// and "CA-XX" (a province or territory).
    /// </summary>
    internal static class Jurisdictions
    {
        internal static readonly Dictionary<string, string> States = new Dictionary<string, string>()
        {
            { "AL", "Alabama" }, { "AK", "Alaska" }, { "AZ", "Arizona" }, { "AR", "Arkansas" },
            { "CA", "California" }, { "CO", "Colorado" }, { "CT", "Connecticut" }, { "DE", "Delaware" },
            { "DC", "District of Columbia" }, { "FL", "Florida" }, { "GA", "Georgia" }, { "HI", "Hawaii" },
            { "ID", "Idaho" }, { "IL", "Illinois" }, { "IN", "Indiana" }, { "IA", "Iowa" },
            { "KS", "Kansas" }, { "KY", "Kentucky" }, { "LA", "Louisiana" }, { "ME", "Maine" },
            { "MD", "Maryland" }, { "MA", "Massachusetts" }, { "MI", "Michigan" }, { "MN", "Minnesota" },
            { "MS", "Mississippi" }, { "MO", "Missouri" }, { "MT", "Montana" }, { "NE", "Nebraska" },
            { "NV", "Nevada" }, { "NH", "New Hampshire" }, { "NJ", "New Jersey" }, { "NM", "New Mexico" },
            { "NY", "New York" }, { "NC", "North Carolina" }, { "ND", "North Dakota" }, { "OH", "Ohio" },
            { "OK", "Oklahoma" }, { "OR", "Oregon" }, { "PA", "Pennsylvania" }, { "RI", "Rhode Island" },
            { "SC", "South Carolina" }, { "SD", "South Dakota" }, { "TN", "Tennessee" }, { "TX", "Texas" },
            { "UT", "Utah" }, { "VT", "Vermont" }, { "VA", "Virginia" }, { "WA", "Washington" },
            { "WV", "West Virginia" }, { "WI", "Wisconsin" }, { "WY", "Wyoming" }
        };

        internal static readonly Dictionary<string, string> Provinces = new Dictionary<string, string>()
        {
            { "AB", "Alberta" }, { "BC", "British Columbia" }, { "MB", "Manitoba" }, { "NB", "New Brunswick" },
            { "NL", "Newfoundland and Labrador" }, { "NS", "Nova Scotia" }, { "NT", "Northwest Territories" },
            { "NU", "Nunavut" }, { "ON", "Ontario" }, { "PE", "Prince Edward Island" }, { "QC", "Quebec" },
            { "SK", "Saskatchewan" }, { "YT", "Yukon" }
        };

        /// <summary>
        /// The name of an Atlas jurisdiction code ("US-OH" gives "Ohio", "US-PA-880000" gives
        /// "Pennsylvania 880000"); a bare state or province code is named too. An unknown code is returned
        /// as it is.
        /// </summary>
        internal static string Name(string code)
        {
            if (string.IsNullOrEmpty(code))
                return code;
            string c = code.ToUpperInvariant();
            if (c == "US")
                return "Federal";
            if (c == "CA" || c == "CAN")
                return "Canada";

            string name;
            string[] parts = code.Split(new char[] { '-' }, 3);
            if (parts.Length >= 2 && parts[0].ToUpperInvariant() == "US" && States.TryGetValue(parts[1].ToUpperInvariant(), out name))
                return parts.Length == 3 ? name + " " + parts[2] : name;
            if (parts.Length == 2 && parts[0].ToUpperInvariant() == "CA" && Provinces.TryGetValue(parts[1].ToUpperInvariant(), out name))
                return name;
            if (States.TryGetValue(c, out name) || Provinces.TryGetValue(c, out name))
                return name;
            return code;
        }
    }
}
