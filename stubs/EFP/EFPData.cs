// Part of the EFP stand-in (the maker's e-file engine and web service cannot be had here): reads the plain
// data file EFPData.xml from StandInFolder.Sub("EFP"), copying the shipped one there when it is missing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Syvetix.EFP.EFPCommon.EFPWebServiceSpace;

namespace Syvetix.EFP
{
    /// <summary>
    /// The filings the stand-in knows (Atlas ID, jurisdiction, type, agency, name) and the mailing data of
    /// those that are mailed on media.
    /// </summary>
    internal class EFPData
    {
        internal const string FileName = "EFPData.xml";

        internal class Filing
        {
            internal int AtlasID;
            internal string Jurisdiction;
            internal string Type;
            internal string SubTypeSpecifier;
            internal string Agency;
            internal string FriendlyName;
        }

        internal List<Filing> Filings = new List<Filing>();

        internal List<MediaFilingSubmissionInfo> MediaFilings = new List<MediaFilingSubmissionInfo>();

        /// <summary>
        /// Reads the data file of the stand-in folder; a folder without one first gets a copy of the
        /// shipped file (the embedded resource Syvetix.EFP.EFPData.xml).
        /// </summary>
        internal static EFPData Load()
        {
            string path = Path.Combine(StandIn.StandInFolder.Sub("EFP"), FileName);
            if (!File.Exists(path))
            {
                using (Stream resource = typeof(EFPData).Assembly.GetManifestResourceStream("Syvetix.EFP." + FileName))
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    resource.CopyTo(fs);
                }
            }

            XDocument doc = XDocument.Load(path);
            EFPData data = new EFPData();
            foreach (XElement f in doc.Root.Elements("Filing"))
            {
                data.Filings.Add(new Filing()
                {
                    AtlasID = (int)f.Attribute("AtlasID"),
                    Jurisdiction = (string)f.Attribute("Jurisdiction"),
                    Type = (string)f.Attribute("Type"),
                    SubTypeSpecifier = (string)f.Attribute("SubTypeSpecifier") ?? string.Empty,
                    Agency = (string)f.Attribute("Agency"),
                    FriendlyName = (string)f.Attribute("FriendlyName")
                });
            }
            XmlSerializer serializer = new XmlSerializer(typeof(MediaFilingSubmissionInfo));
            foreach (XElement m in doc.Root.Elements("MediaFilingSubmissionInfo"))
            {
                data.MediaFilings.Add((MediaFilingSubmissionInfo)serializer.Deserialize(m.CreateReader()));
            }
            return data;
        }

        internal Filing Find(int atlasID)
        {
            return this.Filings.FirstOrDefault(f => f.AtlasID == atlasID);
        }

        /// <summary>
        /// The filing of a jurisdiction and type (compared without case, dashes and spaces, so "RL1" finds
        /// "RL-1"); of several, the one with the same sub type specifier, else the first.
        /// </summary>
        internal Filing Find(string jurisdiction, string type, string subTypeSpecifier)
        {
            List<Filing> matches = this.Filings.Where(f =>
                string.Equals(f.Jurisdiction, jurisdiction, StringComparison.OrdinalIgnoreCase) && Key(f.Type) == Key(type)).ToList();
            return matches.FirstOrDefault(f => string.Equals(f.SubTypeSpecifier, subTypeSpecifier ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                ?? matches.FirstOrDefault();
        }

        private static string Key(string type)
        {
            return type == null ? null : type.Replace("-", "").Replace(" ", "").ToUpperInvariant();
        }
    }
}
