// Stand-in for the web-site automation library, which only steers a browser on an agency's site:
// reads the parameters a downloaded web-automation script declares.
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace Syvetix.WebAutomater
{
    /// <summary>
    /// Reads web-automation scripts: XML files whose root WebAutomaterScript holds Parameter
    /// elements (attributes Variable, Description, TestValue) and Step elements.
    /// </summary>
    public static class WebAutomater
    {
        /// <summary>
        /// The Parameter elements of the script, in file order.
        /// </summary>
        public static Parameter[] GetParameters(string scriptPath)
        {
            XDocument script;
            using (XmlReader reader = XmlReader.Create(scriptPath, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                script = XDocument.Load(reader);
            }

            List<Parameter> list = new List<Parameter>();
            foreach (XElement p in script.Root.Descendants("Parameter"))
            {
                list.Add(new Parameter((string)p.Attribute("Variable"), (string)p.Attribute("Description"), (string)p.Attribute("TestValue")));
            }
            return list.ToArray();
        }
    }
}
