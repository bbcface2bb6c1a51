// Stand-in for the EFP library's XML data provider (the maker's reader of the payroll export cannot be had
// here): reads the plain payroll input XML below.
//
// Payroll input XML (see Example-input.xml):
//   <PayrollExport>                          root, any name
//     <Company1099Info>                      optional; before the FormSet, as Ten99SubmissionOptions stops
//       <TransmitterControlCode Value=""/>   reading at the first FORMSET element
//     </Company1099Info>
//     <FormSet ContactName="" ContactPhone="" ContactPhoneExt="" ContactEmail="">
//                                            the first element whose name contains "FORMSET" (any case)
//                                            carries the contact (VerifyContactInfo); it may be the root
//       <Company>                            one per company, anywhere below the root
//         <ID Value="1"/> <Name Value=""/> <EIN Value="12-3456789"/>
//         <Address1 Value=""/> <City Value=""/> <State Value=""/> <Zip Value=""/>
//         <Employee>                         one per employee of the company
//           <ID Value=""/> <SSN Value="123-45-6789"/> <FirstName Value=""/> <LastName Value=""/>
//           <Address1 Value=""/> <City Value=""/> <State Value=""/> <Zip Value=""/>
//           <Wages Value="1234.56"/> <TaxWithheld Value="123.45"/>
//           <Local>                          EFP locals, one per local jurisdiction
//             <State Value="PA"/> <LocalCode Value="US-PA-880000"/> <LocalWages Value=""/> <LocalTax Value=""/>
//           </Local>
//         </Employee>
//       </Company>
//     </FormSet>
//   </PayrollExport>
// A field is a child element with a Value attribute; amounts are invariant decimals ("1234.56").
// Old locals, as ConvertOldLocalsToEFPLocals finds them: LocalState/LocalCode/LocalWages/LocalTax fields
// directly on the Employee, with a bare local code ("880000").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace Syvetix.EFP
{
    /// <summary>
    /// IDataProvider over the payroll input XML.
    /// </summary>
    public class XmlDataProvider : IDataProvider
    {
        private XDocument document;

        public XmlDataProvider(byte[] xml)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(new MemoryStream(xml), settings))
            {
                this.document = XDocument.Load(reader);
            }
        }

        /// <summary>
        /// The Company elements of the input, in order.
        /// </summary>
        internal IEnumerable<XElement> Companies
        {
            get { return this.document.Descendants("Company"); }
        }

        /// <summary>
        /// The Value attribute of the element's child field, or null when there is none.
        /// </summary>
        internal static string Field(XElement element, string name)
        {
            XElement field = element.Element(name);
            return field == null ? null : (string)field.Attribute("Value");
        }

        /// <summary>
        /// The element's fields (child elements with a Value attribute) by name.
        /// </summary>
        internal static Dictionary<string, object> Fields(XElement element)
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            foreach (XElement field in element.Elements())
            {
                if (field.Attribute("Value") != null)
                    fields[field.Name.LocalName] = (string)field.Attribute("Value");
            }
            return fields;
        }

        /// <summary>
        /// The input as it now stands (after any conversion), as UTF-8 XML.
        /// </summary>
        internal byte[] GetXml()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(ms, new XmlWriterSettings() { Encoding = new UTF8Encoding(false), Indent = true }))
                {
                    this.document.Save(writer);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Pennsylvania Act 32: PA locals are reported by their PSD code. A PA local without a PSDCode field
        /// gets one from the six digits its local code ends with; locals that have one, or whose code ends
        /// otherwise, are left as they are.
        /// </summary>
        public void AlterForPaAct32()
        {
            foreach (XElement local in this.document.Descendants("Local"))
            {
                string localCode = Field(local, "LocalCode");
                if (Field(local, "State") != "PA" || local.Element("PSDCode") != null || localCode == null)
                    continue;
                Match m = Regex.Match(localCode, @"(\d{6})$");
                if (m.Success)
                    local.Add(new XElement("PSDCode", new XAttribute("Value", m.Groups[1].Value)));
            }
        }

        /// <summary>
        /// Moves old locals (LocalState/LocalCode/LocalWages/LocalTax fields on the Employee) into a Local
        /// element, with the local code in Atlas form ("880000" in PA becomes "US-PA-880000"). The local's
        /// state is LocalState, else the employee's State. Employees without old locals are left as they are.
        /// </summary>
        public void ConvertOldLocalsToEFPLocals()
        {
            foreach (XElement employee in this.document.Descendants("Employee").ToList())
            {
                string localCode = Field(employee, "LocalCode");
                if (localCode == null)
                    continue;
                string state = Field(employee, "LocalState") ?? Field(employee, "State");
                if (!localCode.Contains("-") && state != null)
                    localCode = string.Format("US-{0}-{1}", state, localCode);

                XElement local = new XElement("Local",
                    new XElement("State", new XAttribute("Value", state ?? string.Empty)),
                    new XElement("LocalCode", new XAttribute("Value", localCode)));
                foreach (string name in new string[] { "LocalWages", "LocalTax" })
                {
                    if (employee.Element(name) != null)
                        local.Add(new XElement(employee.Element(name)));
                }
                foreach (string name in new string[] { "LocalState", "LocalCode", "LocalWages", "LocalTax" })
                {
                    employee.Elements(name).Remove();
                }
                employee.Add(local);
            }
        }

        /// <summary>
        /// Each employee's fields plus CompanyID; when state or localCode is given, only employees with a
        /// matching Local, whose fields (State, LocalCode, LocalWages...) are added over the employee's.
        /// </summary>
        public IEnumerable<Dictionary<string, object>> EmployeesForLocal(string companyID, string state, string localCode, List<SearchParameter> extraParameters)
        {
            foreach (XElement company in this.Companies)
            {
                string id = Field(company, "ID");
                if (!string.IsNullOrEmpty(companyID) && id != companyID)
                    continue;

                foreach (XElement employee in company.Elements("Employee"))
                {
                    Dictionary<string, object> row = Fields(employee);
                    row["CompanyID"] = id;

                    if (!string.IsNullOrEmpty(state) || !string.IsNullOrEmpty(localCode))
                    {
                        XElement local = employee.Elements("Local").FirstOrDefault(l =>
                            (string.IsNullOrEmpty(state) || string.Equals(Field(l, "State"), state, StringComparison.OrdinalIgnoreCase)) &&
                            (string.IsNullOrEmpty(localCode) || string.Equals(Field(l, "LocalCode"), localCode, StringComparison.OrdinalIgnoreCase)));
                        if (local == null)
                            continue;
                        foreach (KeyValuePair<string, object> field in Fields(local))
                        {
                            row[field.Key] = field.Value;
                        }
                    }

                    if (extraParameters != null && !extraParameters.All(p =>
                        row.ContainsKey(p.Name) && string.Equals((string)row[p.Name], p.Value, StringComparison.OrdinalIgnoreCase)))
                        continue;

                    yield return row;
                }
            }
        }
    }
}
