/*
 * Builds regex patterns that find a company's business name block in filing text, either as XML
 * elements or as a pipe-delimited DC record, and rewrites the name control code inside a matched
 * block. Callers match with a pattern from here, read values with
 * GetInnerTextFromOriginalFullRegexMatch, and pass the same match text and a new code to the
 * matching Inject method. DetermineOpenAndCloseTag supplies the tag strings that reading and
 * rewriting both use.
 */
using System.Text.RegularExpressions;

namespace Syvetix.StandAloneFiler.BNCCUtils
{
    public class BNCCUtilities
    {
        public enum FilingType { Ten95C, Nine40 }
        public enum TagName { CompanyName, BNCC }

        public static string GetFullSectionRegexString(FilingType ft)
        {
            switch (ft)
            {
                case FilingType.Ten95C:
                    // The lazy (.|\n)*? crosses line breaks but stops at the first closing BNCC
                    // tag, so one match covers one name element through its name control element
                    // and does not run into later companies.
                    return @"(<BusinessName>)(.|\n)*?(</BusinessNameControlTxt>)";

                case FilingType.Nine40:
                    return @"";

                default:
                    return null;
            }
        }

        public static string GetFullSectionRegexStringForDC(FilingType ft)
        {
            switch (ft)
            {
                case FilingType.Ten95C:
                    // Matches a pipe-delimited run of spaces and letters (the name), then the code
                    // field (the name again until a code is written) and |BUS|. The range A-z also
                    // takes in the few ASCII symbols between Z and a.
                    return @"(\|[ A-z]*\|[^|\r\n]*\|BUS\|)";


                default:
                    return null;
            }
        }

        public static string GetJustBusinessNameRegexString(FilingType ft)
        {
            switch (ft)
            {
                case FilingType.Ten95C:
                    // Matches built from this pattern end at </BusinessName> and hold no BNCC
                    // element, which is the case InjectNewValueIntoTheOriginalMatchKey handles by
                    // appending one.
                    return @"(<BusinessName>)(.|\n)*?(</BusinessName>)";

                case FilingType.Nine40:
                    return @"";

                default:
                    return null;
            }
        }

        /// <summary>
        /// Example: a match ending in
        /// &lt;BusinessNameControlTxt&gt;ACME&lt;/BusinessNameControlTxt&gt; with new code
        /// "A&amp;B" comes back ending in
        /// &lt;BusinessNameControlTxt&gt;A&amp;amp;B&lt;/BusinessNameControlTxt&gt;.
        /// </summary>
        public static string InjectNewValueIntoTheOriginalMatchKey(string originalEFileStringMatch, string newBNCC)
        {
            string openTag,
                closeTag;

            DetermineOpenAndCloseTag(FilingType.Ten95C, TagName.BNCC, out openTag, out closeTag);

            string originalBusinessNameControlValue = GetInnerTextFromOriginalFullRegexMatch(FilingType.Ten95C, TagName.BNCC, originalEFileStringMatch);

            string newWholeBNCCPart = openTag + newBNCC.Replace("&", "&amp;") + closeTag;
            string oldWholeBNCCPart = openTag + originalBusinessNameControlValue + closeTag;

            // With no BNCC element, the inner text read above is empty and unused, and a new
            // element goes on its own line, indented six spaces.
            if (!originalEFileStringMatch.Contains("<BusinessNameControlTxt>"))
            {
                return originalEFileStringMatch + System.Environment.NewLine + "      " + newWholeBNCCPart;
            }
            else
            {
                // The whole element is replaced, tags included, so that a matching string
                // elsewhere in the block, such as a name equal to the old code, stays unchanged.
                return originalEFileStringMatch.Replace(oldWholeBNCCPart, newWholeBNCCPart);
            }
        }

        /// <summary>
        /// Example: "|ACME|ACME|BUS|" with new code "AC" becomes "|ACME|AC|BUS|". Only the field
        /// followed by |BUS| is rewritten, so a leading name equal to the old code is left as it
        /// was.
        /// </summary>
        public static string InjectNewValueIntoTheOriginalMatchKeyForDC(string originalEFileStringMatch, string newBNCC)
        {
            string openTag = "|",
                closeTag = "|BUS|";

            // The old value is the field before |BUS|, e.g. "|ACME INC|ACME|BUS|" gives "ACME".
            string originalBusinessNameControlValue = originalEFileStringMatch.Split('|')[2];

            string newWholeBNCCPart = openTag + newBNCC.Replace("&", "&amp;") + closeTag;
            string oldWholeBNCCPart = openTag + originalBusinessNameControlValue + closeTag;

            return originalEFileStringMatch.Replace(oldWholeBNCCPart, newWholeBNCCPart);
        }



        /// <summary>
        /// Matches openTag(.+?)closeTag and strips both tags from the first hit. Since "." skips
        /// line breaks, the value must be non-empty and on one line. With no match,
        /// Match.ToString() is empty, so the result is empty.
        /// </summary>
        public static string GetInnerTextFromOriginalFullRegexMatch(FilingType filingType, TagName tagName, string fullText)
        {
            string regexString = string.Empty;
            string openTag = "";
            string closeTag = "";

            DetermineOpenAndCloseTag(filingType, tagName, out openTag, out closeTag);

            regexString = string.Format("{0}(.+?){1}", openTag, closeTag);

            return Regex.Match(fullText, regexString).ToString().Replace(openTag, "").Replace(closeTag, "");
        }

        /// <summary>
        /// Only Ten95C has tags. Every other combination gives empty strings, and each path sets
        /// both out values, as C# requires.
        /// </summary>
        private static void DetermineOpenAndCloseTag(FilingType ft, TagName tagName, out string openTagAndBrackets, out string closeTagAndBrackets)
        {
            switch (tagName)
            {
                case TagName.CompanyName:
                    switch (ft)
                    {
                        case FilingType.Ten95C:
                            openTagAndBrackets = @"<BusinessNameLine1Txt>";
                            closeTagAndBrackets = @"</BusinessNameLine1Txt>";
                            break;

                        case FilingType.Nine40:
                            openTagAndBrackets = @"";
                            closeTagAndBrackets = @"";
                            break;

                        default:
                            openTagAndBrackets = @"";
                            closeTagAndBrackets = @"";
                            break;
                    }
                    break;

                case TagName.BNCC:
                    switch (ft)
                    {
                        case FilingType.Ten95C:
                            openTagAndBrackets = @"<BusinessNameControlTxt>";
                            closeTagAndBrackets = @"</BusinessNameControlTxt>";
                            break;

                        case FilingType.Nine40:
                            openTagAndBrackets = @"";
                            closeTagAndBrackets = @"";
                            break;

                        default:
                            openTagAndBrackets = @"";
                            closeTagAndBrackets = @"";
                            break;
                    }
                    break;

                default:
                    openTagAndBrackets = @"";
                    closeTagAndBrackets = @"";
                    break;
            }
        }
    }
}
