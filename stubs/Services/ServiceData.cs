// Shared by the stand-ins for the remote filing services, which cannot be reached here: the small
// plain data files they answer look-ups from (shipped in stubs/Services/Data as embedded resources;
// a file of the same name in the store's Data folder takes their place).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace StandIn.Services
{
    /// <summary>
    /// Look-ups in the data files. Each file is read from
    /// StandInFolder.Sub("FilingService")/Data/&lt;name&gt; when that file exists, otherwise from
    /// the copy shipped in the assembly.
    /// </summary>
    internal static class ServiceData
    {
        private static readonly object contactsLock = new object();

        /// <summary>
        /// The data file of that name (e.g. "HashValues.xml").
        /// </summary>
        public static XDocument Load(string name)
        {
            string local = Path.Combine(Path.Combine(FilingStore.Folder, "Data"), name);
            if (File.Exists(local))
                return XDocument.Load(local);
            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("StandIn.Services.Data." + name))
            {
                if (s == null)
                    throw new FileNotFoundException("The stand-in's data file " + name + " is missing.", name);
                return XDocument.Load(s);
            }
        }

        private static string Attr(XElement e, string name)
        {
            XAttribute a = e.Attribute(name);
            return a == null ? null : a.Value;
        }

        private static bool Same(string a, string b)
        {
            return string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The elements whose key attribute equals the value; when there are none, those whose key
        /// is "*".
        /// </summary>
        private static List<XElement> ByKey(IEnumerable<XElement> elements, string key, string value)
        {
            List<XElement> exact = elements.Where(e => Same(Attr(e, key), value)).ToList();
            return exact.Count > 0 ? exact : elements.Where(e => Attr(e, key) == "*").ToList();
        }

        /// <summary>
        /// A rule pattern: "*" matches anything, "94*" matches what starts with "94", anything
        /// else matches the same text (case ignored).
        /// </summary>
        private static bool Matches(string pattern, string value)
        {
            pattern = (pattern ?? "*").Trim();
            value = (value ?? "").Trim();
            if (pattern == "*")
                return true;
            if (pattern.EndsWith("*"))
                return value.StartsWith(pattern.Substring(0, pattern.Length - 1), StringComparison.OrdinalIgnoreCase);
            return string.Equals(pattern, value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Instructions.xml: the HTML of the Instruction for the Atlas e-file ID and submission
        /// type (AtlasID "*" for any), or "" when there is none.
        /// </summary>
        public static string Instructions(string atlasEFileID, string submissionType)
        {
            IEnumerable<XElement> sameType = Load("Instructions.xml").Root.Elements("Instruction")
                .Where(e => Same(Attr(e, "SubmissionType"), submissionType));
            XElement found = ByKey(sameType, "AtlasID", atlasEFileID).FirstOrDefault();
            return found == null ? "" : found.Value.Trim();
        }

        /// <summary>
        /// TransForms.xml: the TransForm elements for the spec, each with its name and its form
        /// definition (the one child element).
        /// </summary>
        public static List<KeyValuePair<string, byte[]>> TransForms(int specID)
        {
            List<KeyValuePair<string, byte[]>> list = new List<KeyValuePair<string, byte[]>>();
            foreach (XElement e in Load("TransForms.xml").Root.Elements("TransForm").Where(t => Attr(t, "SpecID") == specID.ToString()))
            {
                list.Add(new KeyValuePair<string, byte[]>(Attr(e, "Name"), Encoding.UTF8.GetBytes(e.Elements().First().ToString())));
            }
            return list;
        }

        /// <summary>
        /// SutaScripts.xml: the web-automation script (the Script's one child element) for the
        /// spec (SpecID "*" for any), or null.
        /// </summary>
        public static byte[] SutaScript(int specID)
        {
            XElement found = ByKey(Load("SutaScripts.xml").Root.Elements("Script"), "SpecID", specID.ToString()).FirstOrDefault();
            return found == null ? null : Encoding.UTF8.GetBytes(found.Elements().First().ToString());
        }

        /// <summary>
        /// FireTCC.xml: the TCC element for the tax type ("1099", "8027", "1042"), or null.
        /// </summary>
        private static XElement Tcc(string taxType)
        {
            return Load("FireTCC.xml").Root.Elements("TCC").FirstOrDefault(e => Same(Attr(e, "TaxType"), taxType));
        }

        /// <summary>
        /// The provider's TCC for the tax type, or null.
        /// </summary>
        public static string FireTcc(string taxType)
        {
            XElement e = Tcc(taxType);
            return e == null ? null : Attr(e, "Value");
        }

        /// <summary>
        /// "Location~Length" of the TCC in the tax type's file, with "~TCC" added when
        /// withValue is set; null when the tax type is not in the file.
        /// </summary>
        public static string TccInfo(string taxType, bool withValue)
        {
            XElement e = Tcc(taxType);
            if (e == null)
                return null;
            return Attr(e, "Location") + "~" + Attr(e, "Length") + (withValue ? "~" + Attr(e, "Value") : "");
        }

        /// <summary>
        /// HashValues.xml: the Value of that name, or null.
        /// </summary>
        public static string HashValue(string name)
        {
            XElement e = Load("HashValues.xml").Root.Elements("Value").FirstOrDefault(v => Attr(v, "Name") == name);
            return e == null ? null : e.Value;
        }

        /// <summary>
        /// InHouse.xml: whether the company is listed as an in-house (test) company.
        /// </summary>
        public static bool IsInHouse(int parentCompanyID)
        {
            return Load("InHouse.xml").Root.Elements("Company").Any(e => Attr(e, "ID") == parentCompanyID.ToString());
        }

        /// <summary>
        /// Forms94x.xml: the 94x form ID (12 for 941, 5 for 940) of an Atlas e-filing ID, or 0
        /// when it is not listed.
        /// </summary>
        public static int FormIDOfAtlasEFiling(int atlasEFilingID)
        {
            XElement e = Load("Forms94x.xml").Root.Elements("Form").FirstOrDefault(f => Attr(f, "AtlasEFilingID") == atlasEFilingID.ToString());
            return e == null ? 0 : int.Parse(Attr(e, "FormID"));
        }

        /// <summary>
        /// CrmContacts.xml: throws the service's fault when the e-mail's domain is refused for
        /// the company; otherwise the ID of the contact with that e-mail at that company, from the
        /// data file or from the store's Contacts.xml, where a new contact is added with the next
        /// free ID.
        /// </summary>
        public static int CrmContactID(int parentCompanyID, string name, string email, string phone)
        {
            XElement data = Load("CrmContacts.xml").Root;
            string domain = (email ?? "").Contains("@") ? email.Substring(email.LastIndexOf('@') + 1).Trim() : "";
            foreach (XElement refused in data.Elements("RefusedDomain"))
            {
                string company = Attr(refused, "CompanyID");
                if (Same(refused.Value, domain) && (company == null || company == parentCompanyID.ToString()))
                    throw new System.ServiceModel.FaultException("Email Domain is not valid for this company");
            }

            lock (contactsLock)
            {
                XDocument stored = FilingStore.LoadContacts();
                List<XElement> all = data.Elements("Contact").Concat(stored.Root.Elements("Contact")).ToList();
                XElement found = all.FirstOrDefault(c => Attr(c, "CompanyID") == parentCompanyID.ToString() && Same(Attr(c, "Email"), email));
                if (found != null)
                    return int.Parse(Attr(found, "ID"));

                int id = all.Count == 0 ? 1 : all.Max(c => int.Parse(Attr(c, "ID"))) + 1;
                stored.Root.Add(new XElement("Contact",
                    new XAttribute("ID", id),
                    new XAttribute("CompanyID", parentCompanyID),
                    new XAttribute("Name", name ?? ""),
                    new XAttribute("Email", email ?? ""),
                    new XAttribute("Phone", phone ?? "")));
                FilingStore.SaveContacts(stored);
                return id;
            }
        }

        /// <summary>
        /// Deadlines.xml: the deadline of the first Rule whose Jurisdiction, TaxType and SubType
        /// patterns match. Kind "Quarterly": the last day of the month after the quarter holding
        /// the reporting date; "Annual": Month/Day (a number or "last") of the year after the
        /// reporting date's year; "Days": Days after the reporting date. Throws when no rule
        /// matches.
        /// </summary>
        public static DateTime Deadline(DateTime reportingDate, string jurisdiction, string taxType, string subType)
        {
            XElement rule = Load("Deadlines.xml").Root.Elements("Rule").FirstOrDefault(r =>
                Matches(Attr(r, "Jurisdiction"), jurisdiction) && Matches(Attr(r, "TaxType"), taxType) && Matches(Attr(r, "SubType"), subType));
            if (rule == null)
                throw new InvalidOperationException(string.Format("No filing deadline is known for {0} {1} {2}.", jurisdiction, taxType, subType));

            switch (Attr(rule, "Kind"))
            {
                case "Quarterly":
                    int quarterEndMonth = ((reportingDate.Month - 1) / 3 + 1) * 3;
                    DateTime monthAfter = new DateTime(reportingDate.Year, quarterEndMonth, 1).AddMonths(1);
                    return new DateTime(monthAfter.Year, monthAfter.Month, DateTime.DaysInMonth(monthAfter.Year, monthAfter.Month));
                case "Annual":
                    int year = reportingDate.Year + 1;
                    int month = int.Parse(Attr(rule, "Month"));
                    string day = Attr(rule, "Day");
                    return new DateTime(year, month, day == "last" ? DateTime.DaysInMonth(year, month) : int.Parse(day));
                case "Days":
                    return reportingDate.Date.AddDays(int.Parse(Attr(rule, "Days")));
                default:
                    throw new InvalidOperationException("Unknown deadline rule kind " + Attr(rule, "Kind") + ".");
            }
        }

        /// <summary>
        /// NewHireInstructions.xml: the Instruction elements of the jurisdiction (Jurisdiction
        /// "*" for any).
        /// </summary>
        public static List<XElement> NewHireInstructions(string jurisdictionAbbr)
        {
            return ByKey(Load("NewHireInstructions.xml").Root.Elements("Instruction"), "Jurisdiction", jurisdictionAbbr);
        }

        /// <summary>
        /// EFileURLs.xml: the URL elements of the spec (SpecID "*" for any).
        /// </summary>
        public static List<XElement> EFileURLs(int specID)
        {
            return ByKey(Load("EFileURLs.xml").Root.Elements("URL"), "SpecID", specID.ToString());
        }

        /// <summary>
        /// The value of an attribute, or null (for the callers that turn elements into DTOs).
        /// </summary>
        public static string Value(XElement e, string name)
        {
            return Attr(e, name);
        }
    }
}
