// Part of the EFP library (the maker's e-file engine cannot be had here): the writer of AtlasEFiling.xml,
// written for real with XmlSerializer.
using System.IO;
using System.Xml.Serialization;

namespace Syvetix
{
    /// <summary>
    /// Writes the files of an EFP builder output folder.
    /// </summary>
    public static class EFPBuilder
    {
        /// <summary>
        /// Name of the filing descriptor inside an output folder; the SubmitterWizard reads the same name.
        /// </summary>
        public const string AtlasEFilingFileName = "AtlasEFiling.xml";

        /// <summary>
        /// Writes the filing to AtlasEFiling.xml in outputDirectory, replacing the file that is there.
        /// </summary>
        public static void WriteAtlasEFilingXmlFile(AtlasEFiling eFiling, string outputDirectory)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(AtlasEFiling));
            using (FileStream fs = new FileStream(Path.Combine(outputDirectory, AtlasEFilingFileName), FileMode.Create, FileAccess.Write))
            {
                serializer.Serialize(fs, eFiling);
            }
        }
    }
}
