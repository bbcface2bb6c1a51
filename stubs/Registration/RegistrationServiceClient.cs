// Stand-in for the registration service's REST client (usage logging), which cannot be reached here: answers entity look-ups
// from JurTypeToEntity.csv and appends logged actions to ProductActionLog.log, both in StandInServiceFolder\Registration.
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Syvetix.Registration.ServiceModels.CloudModels.ProductRegistration;

namespace Syvetix.Registration.ServiceStackUtils.Clients
{
    /// <summary>
    /// Client of the registration service. Entity look-ups are answered from a plain data file
    /// (a default one is written on first use and may be edited); a pair that the file does not
    /// list gets IDs computed from the request. Logged actions are kept one per line.
    /// </summary>
    public class RegistrationServiceClient
    {
        public const string EntityFileName = "JurTypeToEntity.csv";
        public const string ActionLogFileName = "ProductActionLog.log";

        /// <summary>
        /// The registration key is what the service would authenticate with; the stand-in needs none.
        /// </summary>
        public RegistrationServiceClient(string registrationKey)
        {
        }

        /// <summary>
        /// Finds the entity row whose EFilingType, Jurisdiction and RegProductID match the request.
        /// </summary>
        public JurTypeToEntityResponse Post(JurTypeToEntityRequest request)
        {
            string path = Path.Combine(StandIn.StandInFolder.Sub("Registration"), EntityFileName);
            if (!File.Exists(path))
            {
                using (Stream resource = typeof(RegistrationServiceClient).Assembly.GetManifestResourceStream("Registration." + EntityFileName))
                using (FileStream fs = File.Create(path))
                {
                    resource.CopyTo(fs);
                }
            }

            foreach (string line in File.ReadAllLines(path))
            {
                string[] cells = line.Split(',');
                if (cells.Length == 5
                    && Same(cells[0], request.EFilingType)
                    && Same(cells[1], request.Jurisdiction)
                    && Same(cells[2], request.RegProductID)
                    && int.TryParse(cells[3].Trim(), out int entityID)
                    && int.TryParse(cells[4].Trim(), out int itemID))
                {
                    return new JurTypeToEntityResponse
                    {
                        RegEntity = new RegEntity { RegEntityID = entityID, RegProductID = cells[2].Trim(), RegProductItemID = itemID }
                    };
                }
            }

            // Not listed: stable IDs from the request, so the same pair always gets the same entity.
            return new JurTypeToEntityResponse
            {
                RegEntity = new RegEntity
                {
                    RegEntityID = Number(request.EFilingType + "|" + request.Jurisdiction),
                    RegProductID = request.RegProductID,
                    RegProductItemID = Number(request.RegProductID + "|" + request.EFilingType + "|" + request.Jurisdiction)
                }
            };
        }

        /// <summary>
        /// Appends the entry, serialized as one line of XML, to the action log.
        /// </summary>
        public void Post(ProductActionLog request)
        {
            var serializer = new XmlSerializer(typeof(ProductActionLog));
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", "");
            var sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                serializer.Serialize(writer, request, namespaces);
            }

            string path = Path.Combine(StandIn.StandInFolder.Sub("Registration"), ActionLogFileName);
            File.AppendAllText(path, sb.ToString() + Environment.NewLine);
        }

        private static bool Same(string cell, string value)
        {
            return string.Equals(cell.Trim(), value ?? "", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A positive number from 1 to 999999 (FNV-1a over the text).
        /// </summary>
        private static int Number(string text)
        {
            uint hash = 2166136261;
            foreach (char c in text.ToUpperInvariant())
            {
                hash = unchecked((hash ^ c) * 16777619);
            }

            return (int)(hash % 999999) + 1;
        }
    }
}
