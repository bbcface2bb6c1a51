// Stand-in for the API messenger of the vendor's REST API, which cannot be reached here: a posted
// 94x form collection is stored as a filing snapshot under StandInServiceFolder
// (FilingService/Snapshots), beside those of the 94x forms service.
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using StandIn.Services;

namespace GSC.Messenger.Manager
{
    /// <summary>
    /// Posts to the API.
    /// </summary>
    public static class GSAPIMessenger
    {
        /// <summary>
        /// Serialises the body to XML and stores it as a 94x filing snapshot of the company, with
        /// the EIN of the endpoint's theirCompanyID (or the body's first Ein), the body's first
        /// ReportingDate and the form the endpoint names (form941: 12, form940: 5); returns the
        /// snapshot's ID as text.
        /// </summary>
        public static string Post(int parentCompanyID, string endpointUrl, object body)
        {
            MemoryStream stream = new MemoryStream();
            new XmlSerializer(body.GetType()).Serialize(stream, body);
            byte[] xml = stream.ToArray();
            XDocument doc = XDocument.Load(new MemoryStream(xml));

            string query = endpointUrl.Contains("?") ? endpointUrl.Substring(endpointUrl.IndexOf('?') + 1) : "";
            string ein = query.Split('&').Where(p => p.StartsWith("theirCompanyID=")).Select(p => Uri.UnescapeDataString(p.Substring(15))).FirstOrDefault();
            if (string.IsNullOrEmpty(ein))
            {
                XElement einElement = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "Ein");
                ein = einElement == null ? null : einElement.Value;
            }

            XElement dateElement = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "ReportingDate");
            DateTime? reportingDate = dateElement == null ? (DateTime?)null : XmlConvert.ToDateTime(dateElement.Value, XmlDateTimeSerializationMode.RoundtripKind);

            string path = endpointUrl.Split('?')[0].ToLowerInvariant();
            int formID = path.EndsWith("form941") ? 12 : path.EndsWith("form940") ? 5 : 0;

            int id = FilingStore.AddSnapshot(parentCompanyID, ein, 0, formID, reportingDate, "GSAPIMessenger " + endpointUrl, xml);
            return id.ToString();
        }
    }
}
