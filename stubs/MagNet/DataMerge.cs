// Stand-in for the form renderer's data merge, which cannot be had here: fills the boxes of a form
// definition from the filing's data file and writes the result under StandInServiceFolder\DataMerge.
using System.Collections;
using System.IO;
using System.Xml;
using StandIn;

namespace SyveTix
{
    /// <summary>
    /// Merges a transmittal form definition with the values of a filing.
    /// </summary>
    public static class DataMerge
    {
        /// <summary>
        /// Writes the form definition read from reader with the text of each FormBox and CommonFormBox
        /// set to the source file's value of the same name (the BoxID), followed by the bytes of data
        /// (the registration block), and returns the path of that file. A source file that is not XML
        /// gives no values.
        /// </summary>
        public static string Merge(XmlTextReader reader, string sourceFile, byte[] data)
        {
            XmlDocument form = new XmlDocument();
            form.Load(reader);

            Hashtable values = ReadValues(sourceFile);
            foreach (XmlElement box in form.SelectNodes("//FormBox | //CommonFormBox"))
            {
                string value = (string)values[box.GetAttribute("BoxID")];
                if (value != null)
                    box.InnerText = value;
            }

            string merged = Path.Combine(StandInFolder.Sub("DataMerge"), Path.GetFileNameWithoutExtension(sourceFile) + ".merged");
            using (FileStream fs = new FileStream(merged, FileMode.Create))
            {
                form.Save(fs);
                fs.Write(data, 0, data.Length);
            }
            return merged;
        }

        /// <summary>
        /// Name to value for every element of the source file (its Value attribute, or its text when
        /// it has no child elements) and every attribute; the first one of a name wins.
        /// </summary>
        private static Hashtable ReadValues(string sourceFile)
        {
            Hashtable values = new Hashtable();
            XmlDocument source = new XmlDocument();
            source.XmlResolver = null;
            try
            {
                source.Load(sourceFile);
            }
            catch (XmlException)
            {
                return values;
            }

            foreach (XmlElement element in source.SelectNodes("//*"))
            {
                if (!values.Contains(element.LocalName))
                {
                    if (element.HasAttribute("Value"))
                        values[element.LocalName] = element.GetAttribute("Value");
                    else if (element.SelectSingleNode("*") == null && element.InnerText.Length > 0)
                        values[element.LocalName] = element.InnerText;
                }
                foreach (XmlAttribute attribute in element.Attributes)
                {
                    if (attribute.LocalName != "Value" && !values.Contains(attribute.LocalName))
                        values[attribute.LocalName] = attribute.Value;
                }
            }
            return values;
        }
    }
}
