// Stand-in for the 94x file builder, which cannot be had here: the .gsf file is a copy of the input
// XML, the check looks for the company name and EIN, and the e-file lists the values of the .gsf.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Syvetix.FileBuilder
{
    /// <summary>
    /// Builds 940/941 files: input XML to .gsf, a check of the .gsf, then .gsf to e-file.
    /// </summary>
    public static class Builder94x
    {
        /// <summary>
        /// The values a 94x file cannot be built without.
        /// </summary>
        private static readonly string[] Required = { "CompanyName", "EIN" };

        /// <summary>
        /// Writes the .gsf file from the input XML and returns its path.
        /// </summary>
        public static string BuildFromXML(string inputXml, string outputGsf, Type94x type, bool flag)
        {
            File.Copy(inputXml, outputGsf, true);
            return outputGsf;
        }

        /// <summary>
        /// Writes one log entry for each required value that the .gsf file lacks (or one for a file
        /// that cannot be read) at logPath, in the three-line form FilingInfo.ReadLogFile reads, and
        /// returns the number of errors.
        /// </summary>
        public static int Checker(string subType, string gsfFile, string logPath)
        {
            List<string> entries = new List<string>();
            try
            {
                Dictionary<string, string> values = ReadValues(gsfFile);
                string company;
                values.TryGetValue("CompanyName", out company);
                string stack = string.IsNullOrEmpty(company) ? "General" : "Company [CompanyName: " + company + "]";
                foreach (string name in Required)
                {
                    string value;
                    if (!values.TryGetValue(name, out value) || value.Trim().Length == 0)
                    {
                        entries.Add(stack);
                        entries.Add("ERROR~" + name + "~No value or default value");
                        entries.Add(name);
                    }
                }
            }
            catch (Exception e)
            {
                entries.Add("General");
                entries.Add("ERROR~~The " + subType + " file could not be read: " + e.Message.Replace('~', '-').Replace('\r', ' ').Replace('\n', ' '));
                entries.Add(gsfFile);
            }
            File.WriteAllLines(logPath, entries.ToArray());
            return entries.Count / 3;
        }

        /// <summary>
        /// Writes the e-file for the .gsf file in outputDirectory and returns its path.
        /// </summary>
        public static string BuildFromGSF(string gsfFile, string outputDirectory, Type94x type, bool flag)
        {
            string form = type == Type94x._940 ? "940" : "941";
            List<string> lines = new List<string>();
            lines.Add("Form " + form);
            foreach (KeyValuePair<string, string> value in ReadValues(gsfFile))
                lines.Add(value.Key + "=" + value.Value);

            string eFile = Path.Combine(outputDirectory, "Form" + form + ".txt");
            File.WriteAllLines(eFile, lines.ToArray());
            return eFile;
        }

        /// <summary>
        /// Name to Value attribute of every element that has one, in document order; the first one of
        /// a name wins.
        /// </summary>
        private static Dictionary<string, string> ReadValues(string gsfFile)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            XmlDocument gsf = new XmlDocument();
            gsf.XmlResolver = null;
            gsf.Load(gsfFile);
            foreach (XmlElement element in gsf.SelectNodes("//*[@Value]"))
            {
                if (!values.ContainsKey(element.LocalName))
                    values.Add(element.LocalName, element.GetAttribute("Value"));
            }
            return values;
        }
    }
}
