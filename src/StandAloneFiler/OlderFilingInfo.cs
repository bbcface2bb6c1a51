using System;
using System.Collections;
using GSClientSecurityCommon.GSSecureService;
using Syvetix.GSUtils;
using System.IO;
using System.Xml;

namespace Syvetix.StandAloneFiler
{
    /// <summary>
    /// FilingInfo holds all of the required data that is needed to XML Convert data,
    /// to show the user status of the filing, and to File Electronically.
    /// </summary>
    [Serializable]
    public class OlderFilingInfo
    {
        public OlderFilingInfo() 
        {
            // ContactInfo starts non-null so callers can set its fields without a check; SpecGroup
            // stays null until the other constructor runs, and the jurisdiction and tax type
            // properties read through it.
            this.ContactInfo = new ContactInfo();
        }

        public OlderFilingInfo(SpecGroupWS group) : this()
        {
            SpecGroup = new SpecGroup(group);
        }

        #region MEMBER VARIABLES

        /// <summary>Full path of the XML input file (e.g. TTidleind.exe input, TELSALIA export).</summary>
        public string InputXML;

        /// <summary>Full path of the XML output file (e.g. XMLConverter filing).</summary>
        public string OutputFile;

        /// <summary>
        /// A collection that holds error and warning messages for this filing.  Messages
        /// are grouped by subject.  The subject serves as a key to the collection
        /// where the value is an array list of messages.
        /// </summary>
        public MessageInfo Warnings, Errors;

        /// <summary>Individual totals retrieved from XML Converter output.</summary>
        public IDictionary Totals;

        /// <summary>The full path to the desired output media folder.</summary>
        public string MediaLabelPath;

        /// <summary>The label form information used to print transmittal forms from the media collection window.</summary>
        public ArrayList TransmittalFormInfos;

        /// <summary>Represents the total number of employees for this filing.  Set after XML Conversion has completed.</summary>
        public int TotalEmployees;

        /// <summary>
        /// Required to print individual transmittal forms for some jurisdictions.  The edit file will be set and verify was pressed.
        /// </summary>
        public string EditFile;

        /// <summary>
        /// If a completed internet submission exists, the electronic file id will be stored in this member variable.
        /// </summary>
        public string EFileID;

        /// <summary>
        /// EFileOptions represent valid options for filing.  An option for filing can include
        /// internet submission or media submission.
        /// </summary>
        public EFileOption[] EFileOptions;

        /// <summary>A reference to the selected filing option.</summary>
        public EFileOption SelectedEFileOption;

        /// <summary>Was combined meant for reporting.</summary>
        public bool CombinedReporting;

        /// <summary>
        /// Submission types that this client supports.
        /// </summary>
        public EFileSubmissionType[] SupportedSubmissionMethods;

        /// <summary>Company name in output file.</summary>
        public string ActualCompanyName;

        /// <summary>
        /// This should become a DataRow in the SpecGroup and SpecISGroup tables.
        /// </summary>
        public SpecGroup SpecGroup;

        /// <summary>The contact information for this filing.</summary>
        public ContactInfo ContactInfo;

        /// <summary>
        /// SubType, TaxType, JurisdictionName and JurisdictionAbbr all dereference SpecGroup
        /// directly, so they throw when it is null, as after the parameterless constructor.
        /// </summary>
        public string SubType
        {
            get { return this.SpecGroup.SubType; }
        }

        public string TaxType
        {
            get { return this.SpecGroup.TaxType; }
        }

        public string JurisdictionName
        {
            get { return this.SpecGroup.JurisdictionName; }
        }

        public string JurisdictionAbbr
        {
            get { return this.SpecGroup.JurisdictionAbbr; }
        }

        /// <summary>
        /// True if the FilingInfo is loaded from the filing history window.
        /// </summary>
        public bool FromHistory;

        /// <summary>
        /// Represents the date that the filing literally was.
        /// </summary>
        public DateTime RepDate = DateTime.MaxValue;

        /// <summary>
        /// The registration information for this filing.
        /// </summary>
        public OldRegistrationInfo RegistrationInfo;

        /// <summary>
        /// True if EasyMode is not on.
        /// </summary>
        public bool AdvancedMode;

        /// <summary>
        /// True if the input XML is saved after conversion.
        /// </summary>
        public bool SaveInputXML = true;

        /// <summary>
        /// The submission type that was used to file.
        /// </summary>
        public EFileSubmissionType SelectedSubmmissionType = EFileSubmissionType.None;

        /// <summary>
        /// The current status of the filing.  In order:
        /// Pending
        /// Warnings
        /// Errors
        /// CriticalError
        /// Complete
        /// </summary>
        public FilingStatus Status = FilingStatus.Pending;

		/// <summary>
        /// The total error count.
        /// </summary>
        public int ErrorCount = -1;

		#endregion

		#region PUBLIC PROPERTIES

        /// <summary>
        /// Gets the directory where the files produced from this filing will be saved to.
        /// </summary>
        public string OutputDirectory
        {
            get 
            {
                string dir = GeneralProperties.GSCDataDirectory;
				if (dir != null && !dir.Trim().EndsWith("\\"))
				{
					dir = dir.Trim() + "\\";
				}

				// Builds "<Abbr> - <Name>[ <SubType>] -- <TaxType>\", e.g. data dir "C:\Data",
				// abbr "GA", name "DORS - GA", no subtype, type "W-2" gives "C:\Data\GA - DORS -
				// GA -- W-2\". A null data directory simply contributes nothing.
				dir = $"{dir}{JurisdictionAbbr} - {JurisdictionName}{(SubType != null && SubType.Trim().Length > 0 ? " " + SubType : String.Empty)} -- {TaxType}\\";
                

				#region Remove all the double slashes so filepaths are consistent.

                if (dir != null)
                {
                    // Collapses any run of backslashes to one so paths compare consistently; the
                    // loop repeats because one Replace pass leaves "\\" behind for an odd run such
                    // as "\\\". A network share's leading "\\" is put back.
                    bool share = dir.StartsWith(@"\\");
                    int pos = dir.IndexOf(@"\\");
                    while (pos != -1)
                    {
                        dir = dir.Replace(@"\\", @"\");
                        pos = dir.IndexOf(@"\\");
                    }
                    if (share)
                    {
                        dir = @"\" + dir;
                    }

                    // Drops the dot in ".\" sequences, so a folder name ending in a period loses
                    // that period.
                    dir = dir.Replace(@".\", @"\");
                }

				#endregion

                return dir;
            }
        }

        /// <summary>
        /// Gets the full tax type name: ABBR - TYPE(Subtype).
        /// </summary>
        public string FullTaxType
        {
            get
            {
                // A non-blank SpecGroup.Name wins outright; the fallback below is reached only
                // when SpecGroup is null or its Name is blank.
                if (this.SpecGroup != null && this.SpecGroup.Name != null && this.SpecGroup.Name.Trim().Length != 0) return this.SpecGroup.Name;

                string sub = null;
                if (this.TaxType != null)
                {
                    // Only 1099, LocalW2 (case-insensitive) and anything containing "94X" show the
                    // subtype, and never when the subtype contains "FROM FORM". Example: TaxType
                    // "1099", SubType "MISC" gives "XX - 1099 (MISC)".
                    if (this.TaxType.Trim() == "1099" || string.Compare(this.TaxType.Trim(), "LocalW2", true) == 0 || this.TaxType.ToUpper().IndexOf("94X") != -1)
                    {
                        if (this.SubType != null && this.SubType.ToUpper().IndexOf("FROM FORM") == -1) sub = this.SubType;
                    }
                }
                return string.Format("{0} - {1}{2}", this.JurisdictionAbbr, this.TaxType, sub != null && sub.Trim().Length != 0 ? " (" + sub.Trim() + ")" : null);
            }
        }

		/// <summary>
        /// The delegate used to notify an interested party that the filing process is complete.
        /// </summary>
        [NonSerialized]
        SubmissionCompleteDelegate submissionCompleteEvent;
        /// <summary>
        /// The backing delegate is [NonSerialized], so subscribers are lost when the object is
        /// serialized and must reattach after it is deserialized.
        /// </summary>
        public event SubmissionCompleteDelegate SubmissionCompleteEvent
        {
            add { submissionCompleteEvent += value; }
            remove { submissionCompleteEvent -= value; }
        }

        public void OnSubmissionComplete(bool success)
        {
            if (submissionCompleteEvent != null) 
                submissionCompleteEvent(success);
        }

		/// <summary>
        /// The status string will be displayed as a piece of information the user can view on the main 
        /// filing info grid.  The number of employees and jurisdiction tax id will be returned when 
        /// the status is complete and the TotalEmployees variable is not 0.  The number of errors is returned
        /// when total employees is 0 and error count does not equal 0.
        /// </summary>
        public string StatusString
        {
            get
            {
                // Both Warning and CriticalError report errors; an ErrorCount of 0 yields "Error
                // Found" with no count. Statuses not listed here return an empty string.
                if (this.Status == FilingStatus.Pending) return "Awaiting Creation";
                
                if (this.Status == FilingStatus.Warning || this.Status == FilingStatus.CriticalError)
                {
                    return (this.ErrorCount == 0 ? "Error " : this.ErrorCount + " Error(s) ") + "Found";
                }

                if (this.Status == FilingStatus.Complete)
                {
                    string out1 = "Employees: " + this.TotalEmployees.ToString();
                    // TaxType "1099" is counted as vendors, "94x" and any tax type containing
                    // "8027" as employers; everything else as employees. The 8027 check throws if
                    // TaxType is null.
                    if (this.TaxType == "1099") out1 = "Vendors: " + this.TotalEmployees.ToString();
                    else if (string.Compare(this.TaxType, "94x", true)==0) out1 = "Employers: " + this.TotalEmployees.ToString();
                    else if (this.TaxType.IndexOf("8027") != -1) out1 = "Employers: " + this.TotalEmployees.ToString();
                    return "Total " + out1;
                }
                return String.Empty;
            }
        }

        public string Name
        {
            get{return this.ToString();}
        }

        #endregion

        #region PUBLIC METHODS

        public override string ToString()
        {
            return string.Format("{0} - {1}",this.JurisdictionAbbr, this.FullTaxType);
        }

		#region Writing HTML Documents

		/// <summary>
        /// Creates an HTML document after XML Conversion that displays the totals found after XML conversion.
        /// </summary>
        /// <returns></returns>
        public string GetTotalsFile()
        {
            // Returns null when the converter left no tot.tmp; otherwise Totals is rebuilt from
            // the file before the HTML is written.
            if (File.Exists(this.OutputDirectory + "tot.tmp") == false) return null;

            this.readTotalsFile();
            return this.writeTotalsFile();
        }

        public string GetMessagesFile()
        {
            // fail.log takes precedence over log.tmp, and an empty or absent log yields null
            // instead of a report.
            string log = File.Exists(this.OutputDirectory + "fail.log") ? this.OutputDirectory + "fail.log" : this.OutputDirectory + "log.tmp";
            if (File.Exists(log) == false || new FileInfo(log).Length == 0) return null;
            return this.writeMessagesFile();
        }

		#endregion

		#endregion

		#region PRIVATE METHODS

		#region Totals

		/// <summary>
        /// Reads the tot.tmp file to obtain totals after filing is complete.  Uses the name attribute to obtain
        /// information for each total.  The name of each attribute must be in the following form: (Company Name) Field Description
        /// If there is no parenthesis the regulary, non-company orientated, totals are used.
        /// </summary>
        private void readTotalsFile()
        {
            string fulltotalname = null;
            string totalname = null, value = null;
            ArrayList totallist = null;

            // SortedList keeps company keys in sorted order, which sets the order of the table of
            // contents and the company sections.
            Totals = new SortedList();
            
            XmlTextReader r = new XmlTextReader(this.OutputDirectory + "tot.tmp");
            r.XmlResolver = null;
            while(r.Read())
            {
                if (r.NodeType==XmlNodeType.Element)
                {
                    fulltotalname = r.GetAttribute("Name");
                    value = r.GetAttribute("Value");

                    if (fulltotalname != null && value != null)
                    {
                        // Names without a leading "(" go in the "Overall" group. For "(Acme) Gross
                        // Wages", the company is "Acme" and the total is "Gross Wages"; "() Gross
                        // Wages" files under "Unknown".
                        if (fulltotalname.Trim().StartsWith("(") == false)
                        {
                            totalname = fulltotalname;
                            fulltotalname = "Overall";
                        }
                        else
                        {
                            string comp = "Unknown";

                            int s = fulltotalname.Trim().IndexOf("(");
                            int e = fulltotalname.Trim().IndexOf(")");
                            if (e - s- 1 != 0) comp = fulltotalname.Trim().Substring(s+1,e-s-1);
                            
                            totalname = fulltotalname.Trim().Substring(e+1).Trim();
                            fulltotalname = comp;
                        }

                        totallist = (ArrayList)Totals[fulltotalname.Trim()];
                        if (totallist == null) totallist = new ArrayList();
                        // Each entry is stored as "name~value"; writeCompanyTotals splits on '~',
                        // so a '~' in the name would shift the fields.
                        totallist.Add(totalname.Trim() + "~" + value.Trim());
                        Totals[fulltotalname.Trim()] = totallist;
                    }                
                }
            }
            r.Close();
        }

        /// <summary>
        /// Writes the overall and company totals to an HTML file and returns the name of the file.
        /// </summary>
        /// <returns>The name of the file written.</returns>
        private string writeTotalsFile()
        {
            string file = this.OutputDirectory + "totals.html";
            XmlTextWriter xtw = new XmlTextWriter(file, System.Text.Encoding.ASCII);
            xtw.WriteStartElement("html");

            #region Header

            xtw.WriteStartElement("head");
            xtw.WriteStartElement("style");
            xtw.WriteAttributeString("type","text/css");
            xtw.WriteString(
@"body { background-color: #FFFFFF; }
body, table { font-family: Times New Roman; font-size: 12px; }
a:link, a:visited { color: #0000FF; }
table { border-collapse: collapse; margin-left: 20px; border: 1px solid #CCCCCC; }
td { padding: 2px 5px; }
.tr1 { background-color: #D7E6FE; text-align: right; }
.tr2 { text-align: right; }
.indent { margin-left: 20px; }
.header { background-color: #DDDDDD; padding: 1px 5px; margin: 5px 0px; font-size: 1.5em; font-weight: bold; }");
         
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            #endregion

			#region body

            xtw.WriteStartElement("body");

            
            ArrayList overall = (ArrayList)Totals["Overall"];
            // With no "Overall" group and only one company, that company's totals are shown as the
            // overall table.
            if (overall == null && this.Totals.Count == 1) {foreach(string s in Totals.Keys) {overall = (ArrayList)Totals[s]; break;}}
            bool hastoc = false;
            // The table of contents appears only when there are two or more company groups, not
            // counting "Overall".
            if ((Totals["Overall"] == null && this.Totals.Count > 1) || (Totals["Overall"] != null && this.Totals.Count > 2)) hastoc = true;
            xtw.WriteElementString("h3", this.FullTaxType);
            if (overall != null) this.writeOverallTotals(xtw, overall, hastoc);
            if(hastoc) this.writeTOC(xtw, Totals);
            foreach(string company in Totals.Keys)
            {
                if (company != "Overall") this.writeCompanyTotals(xtw, (ArrayList)Totals[company], company, hastoc);
            }
            if (Totals.Count == 0)xtw.WriteString("No totals were found in your electronic file.");
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.Close();

            return file;

			#endregion
        }

        private void writeOverallTotals(XmlTextWriter xtw, ArrayList al, bool toc)
        {
            if(toc)
            {
                xtw.WriteString("The table below represents the overall totals found within your electronic file.  A breakdown of the totals by company can be found in the ");
                xtw.WriteStartElement("a");
                xtw.WriteAttributeString("href", "#ctotals0");
                xtw.WriteString("Company Totals");
                xtw.WriteEndElement();
                xtw.WriteString(" section.");
            }
            this.writeCompanyTotals(xtw, al, "Overall Totals", false);
        }

        private void writeCompanyTotals(XmlTextWriter xtw, ArrayList al, string company, bool href)
        {
            // Any company name containing "overall" gets the larger h3 heading, not just the
            // overall table.
            string el = (company.Trim().ToUpper().IndexOf("OVERALL") != -1) ? "h3" : "h4";
            xtw.WriteStartElement(el);
            if (href)
            {
                xtw.WriteStartElement("a");
                // The anchor name must match the href writeTOC builds from cleanCompanyName, so
                // two companies differing only in punctuation share one anchor.
                xtw.WriteAttributeString("name", this.cleanCompanyName(company));
                xtw.WriteString(company);
                xtw.WriteEndElement();
            }
            else
            {
                xtw.WriteString(company);
            }
            xtw.WriteEndElement();
            xtw.WriteStartElement("table");

            string cssclass = null;
            for(int i = 0 ; i < al.Count ; i++)
            {
                string[] x = ((string)al[i]).Split('~');
                xtw.WriteStartElement("tr");
                cssclass = (i%2==0) ? "tr1" : "tr2";
                xtw.WriteAttributeString("class",cssclass);

                string name = x[0].Trim();

                xtw.WriteElementString("td", name);
                xtw.WriteElementString("td", string.Empty);
                string total = x[1];
                try 
                {
                    // Rates, months, weeks, hours and employee/vendor/payee counts are shown as
                    // plain numbers, e.g. 1234.5 shows as "1,234.5"; all else is formatted as
                    // currency in the current culture. Values that do not parse stay as raw text.
                    double val = double.Parse(total);
                    if (name.ToLower().IndexOf("rate") != -1 
                        || name.ToLower().IndexOf("month") != -1 || name.ToLower().IndexOf("weeks") != -1 || name.ToLower().IndexOf("hours") != -1
                        || (name.ToLower().IndexOf("total") != -1 && (name.ToLower().IndexOf("employe") != -1 || name.ToLower().IndexOf("males") != -1 || name.ToLower().IndexOf("vendors") != -1 || name.ToLower().IndexOf("payees") != -1 || name.ToLower().IndexOf("payers") != -1)))
                    {
                        total = val.ToString("#,#0.##########");
                    }
                    else
                    {
                        total = val.ToString("c");
                    }
                }
                catch{}
                xtw.WriteElementString("td", total);
                xtw.WriteEndElement();
            }
            xtw.WriteEndElement();
            if (href)
            {
                xtw.WriteStartElement("p");
                xtw.WriteStartElement("a");
                xtw.WriteAttributeString("href", "#ctotals0");
                xtw.WriteString("Back to Company Totals");
                xtw.WriteEndElement();
                xtw.WriteEndElement();
            }
        }

        private void writeTOC(XmlTextWriter xtw, IDictionary totals)
        {
            xtw.WriteStartElement("h3");
            xtw.WriteStartElement("a");
            xtw.WriteAttributeString("name", "ctotals0");
            xtw.WriteString("Company Totals");
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.WriteStartElement("ul");
            foreach(string company in totals.Keys)
            {
                if (company != "Overall")
                {
                    xtw.WriteStartElement("li");
                    xtw.WriteStartElement("a");
                    xtw.WriteAttributeString("href", "#" + this.cleanCompanyName(company));
                    xtw.WriteString(company);
                    xtw.WriteEndElement();
                    xtw.WriteEndElement();
                }
            }
            xtw.WriteEndElement();
        }

        private string cleanCompanyName(string company)
        {
            string r = string.Empty;
            
            for(int i = 0 ; i < company.Length ; i++)
            {
                char x = company[i];
                if (Char.IsLetterOrDigit(x))
                {
                    r += x.ToString();
                    continue;
                }
            }
            
            return r;
        }

		#endregion

		#region Error, Warning, and Critical Messages

		/// <summary>
        /// Takes a section that is part of a log message and parses it for the (IDType:
        /// 888888888) filed then returns this to the user.
        /// </summary>
        /// <param name="sa">The section of the log message.</param>

        /// <returns>(IDType: 888888888)</returns>
        private string ParseStack(string sa)
        {
            // Expects a bracketed "[ID: value]" section, e.g. "Company [EIN: 123456789]" gives
            // "(EIN: 12-3456789)". It throws when there is no "[" or no ":" after it.
            string[] na = sa.Substring(sa.IndexOf("[")).Split(':');
            string id = na[0].Replace("[", String.Empty).Trim();
            string val = na[1].Replace("]", String.Empty).Replace(",", String.Empty).Trim();
            string msg = String.Empty;
            if (id != String.Empty && val != String.Empty)
            {
                // Dashes are inserted only for 9-character values; SSN becomes 3-2-4, EIN 2-7, and
                // TIN stays unformatted.
                if (val.Length == 9)
                {
                    switch (id.Trim().ToUpper())
                    {
                        case "TIN": break;
                        case "EIN": val = val.Insert(2, "-"); break;
                        case "SSN":
                            val = val.Insert(3, "-").Insert(6, "-");
                            break;
                    }
                }
                msg = "(" + id + ": " + val + ")";
            }
            return msg;
        }

        /// <summary>
        /// Writes an HTML file that represents the messages that were found after XML conversion completed.
        /// </summary>
        /// <returns>A message file name or null.</returns>
        private string writeMessagesFile()
        {
            try
            {
                   Logger.WriteToLog("Starting to write messages from olderfilinginfo.writemessagesfile");
                XmlTextWriter xtw = new XmlTextWriter(this.OutputDirectory + "messages.html", System.Text.Encoding.ASCII);
                xtw.WriteStartElement("html");
                xtw.WriteStartElement("head");
                xtw.WriteStartElement("style");
                xtw.WriteAttributeString("type", "text/css");
                xtw.WriteString
                    (@"body { background-color: #FFFFFF; }
body, table { font-family: Times New Roman; font-size: 12px; }
toc ul { display: block; }
ul { display: list-item; }
li { margin-left: -25px; }
.critical { color: #FF0000; font-weight: bold; font-size: 12px; }
.indent { margin-left: 40px; }
.warnings { color: #000000; font-weight: bold; font-size: 16px; }
.errors { color: #FF0000; font-weight: bold; font-size: 16px; }
");
                xtw.WriteEndElement();
                xtw.WriteEndElement();
                xtw.WriteStartElement("body");

                // Critical Errors which will shut down the conversion process.
                if (File.Exists(this.OutputDirectory + "fail.log"))
                {
                    xtw.WriteStartElement("div");
                    xtw.WriteAttributeString("class", "critical");
                    xtw.WriteString("Critical Error");
                    xtw.WriteEndElement();
                    xtw.WriteStartElement("p");
                    using (StreamReader sr = new StreamReader(this.OutputDirectory + "fail.log"))
                    {
                        string line = null;
                        while ((line = sr.ReadLine()) != null)
                        {
                            // Only lines mentioning "error message" or "inner" are copied from
                            // fail.log into the report.
                            if (line.ToUpper().IndexOf("ERROR MESSAGE") != -1 || line.ToUpper().IndexOf("INNER") != -1)
                            {
                                xtw.WriteString(line);
                                xtw.WriteElementString("br", null);
                            }
                        }
                    }
                    xtw.WriteEndElement();
                }
                else
                {
                    // Rebuilds Errors and Warnings from log.tmp, and no report is produced when
                    // there are no errors, even if warnings exist. That early return closes the
                    // writer first.
                    ReadLogFile(this.OutputDirectory + "log.tmp");
                    // Do write html file
                    if (this.Errors == null || this.Errors.Messages == null || this.Errors.Messages.Count == 0)
                    {
                        xtw.Close();
                        return null;
                    }

                    xtw.WriteStartElement("a");
                    xtw.WriteAttributeString("name", "top");
                    xtw.WriteEndElement();
                    xtw.WriteString("Messages are broken down into two sections: ");
                    xtw.WriteStartElement("a");
                    xtw.WriteAttributeString("href", "#errors");
                    xtw.WriteString("Errors");
                    xtw.WriteEndElement();
                    xtw.WriteString(" and ");
                    xtw.WriteStartElement("a");
                    xtw.WriteAttributeString("href", "#warnings");
                    xtw.WriteString("Warnings");
                    xtw.WriteEndElement();
                    xtw.WriteString(".  Errors will cause your electronic file to be rejected by the filing agency and must be corrected prior to submitting your file.  Warnings, however, will not cause your file to be rejected and can be ignored.  Warnings are displayed in this report for your information only.");

                    // Warnings is assumed non-null here; ReadLogFile always sets both, but if
                    // log.tmp is missing, values from earlier remain.
                    writeMessages(xtw, this.Errors.Messages, this.Errors.Order, "errors");
                    writeMessages(xtw, this.Warnings.Messages, this.Warnings.Order, "warnings");
                }
                xtw.WriteEndElement();
                xtw.WriteEndElement();
                xtw.Close();

                return this.OutputDirectory + "messages.html";
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e,"Error writing messages.");
            }
            return null;
        }

        private void writeMessages(XmlTextWriter xtw, Hashtable ht, ArrayList alist, string heading)
        {
            xtw.WriteElementString("p", string.Empty);
            xtw.WriteStartElement("div");
            xtw.WriteAttributeString("class", heading);
            xtw.WriteStartElement("a");
            xtw.WriteAttributeString("name", heading);
            xtw.WriteString(heading.ToUpper());
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            if(alist.Count == 0)
            {
                if (heading.ToUpper().IndexOf("WARN") != -1) xtw.WriteString("There were no warnings found in your electronic file.");
                else xtw.WriteString("There were no errors found in your electronic file.");
            }

            bool indent = false;
            string pheading = null;
            foreach(string sec in alist)
            {
                ArrayList al = (ArrayList)ht[sec];
                if (al == null || al.Count == 0) continue;

                // Employee and vendor sections are indented only after a Company section has been
                // seen, so they nest visually under it.
                if (pheading != null && (sec.ToUpper().IndexOf("EMPLOYEE") != -1 || sec.ToUpper().IndexOf("VENDOR") != -1))
                {
                    indent = true;
                }
                else if (sec.ToUpper().IndexOf("COMPANY") != -1)
                {
                    pheading = sec;
                    indent = false;
                }

                xtw.WriteElementString("p", string.Empty);
                if(indent)
                {
                    xtw.WriteStartElement("div");
                    xtw.WriteAttributeString("class", "indent");
                }
                xtw.WriteElementString("b", sec);
                xtw.WriteStartElement("ul");
                foreach(string s in al)
                {
                    xtw.WriteElementString("li", s);
                }
                xtw.WriteEndElement();

                if (indent) xtw.WriteEndElement();
            }
            xtw.WriteStartElement("p");
            xtw.WriteStartElement("a");
            xtw.WriteAttributeString("href", "#top");
            xtw.WriteString("Back to Top");
            xtw.WriteEndElement();
            xtw.WriteEndElement();
        }

        /// <summary>
        /// The log is read as records of three lines: a context line naming
        /// submitter/company/employee/vendor IDs, a "type~field~message" line, and a third line
        /// that is always skipped. A missing detail line or fewer than three '~' fields throws.
        /// </summary>
        public void ReadLogFile(string logFile)
        {
            if(File.Exists(logFile) == false)
            {
                return;
            }
            Hashtable warnings = new Hashtable();
            ArrayList warningOrder = new ArrayList();

            Hashtable errors = new Hashtable();
            ArrayList errorOrder = new ArrayList();
            
            using(StreamReader sr = new StreamReader(logFile))
            {
                string line = null, subject = null, company = null, emp = null, vendor = null;
                string[] nv = null;
                Hashtable passed = new Hashtable();

                while((line = sr.ReadLine()) != null)
                {
                    if(line.Trim() == String.Empty)
                    {
                        continue;
                    }
                    subject = company = emp = vendor = null;
                    nv = line.Split('~');
                    foreach(string s in nv)
                    {
                        if(subject == null && s.ToLower().StartsWith("submitter") && s.IndexOf("[") != -1)
                        {
                            subject = "Submitter " + ParseStack(s);
                        }
                        else if(company == null && s.ToLower().StartsWith("company") && s.IndexOf("[") != -1)
                        {
                            company = "Company " + ParseStack(s);
                        }
                        else if(emp == null && s.ToLower().StartsWith("employee") && s.IndexOf("[") != -1)
                        {
                            emp = "Employee " + ParseStack(s);
                        }
                        else if(vendor == null && s.ToLower().StartsWith("vendor") && s.IndexOf("[") != -1)
                        {
                            vendor = "Vendor " + ParseStack(s);
                        }
                    }
                    string sec = "General";
                    if(emp != null) sec = emp;
                    else if(vendor != null) sec = vendor;
                    else if(company != null){ sec = company; passed.Clear(); }
                    else if(subject != null){ sec = subject; passed.Clear(); }

                    // Next line contains the meat and potatoes.
                    line = sr.ReadLine();
                    nv = line.Split('~');
                    bool iserror = false;
                    if(nv[0].Trim().ToUpper() == "ERROR")
                    {
                        iserror = true;
                    }
                    string message = null, reference = null;
                    string nv1 = nv[2].ToUpper();
                    if(nv1.IndexOf("NO VALUE OR DEFAULT VALUE") != -1)
                    {
                        message = "Missing the " + nv[1].Trim() + ".";
                        reference = "Missing " + nv[1].Trim();
                    }
                    else if(nv1.IndexOf("SHORTENED BECAUSE") != -1)
                    {
                        // Shortened names, addresses and zips are dropped entirely; the skipped
                        // ReadLine keeps the three-line record alignment.
                        if (nv[1].ToLower().IndexOf("address") != -1
                            || nv[1].ToLower().IndexOf("name") != -1
                            || nv[1].ToLower().IndexOf("zip") != -1
                            || nv[1].ToLower().IndexOf("vendorna") != -1)
                        {
                            sr.ReadLine();
                            continue;
                        }
                        // The message must contain "VAL=" and "len="; e.g. "...VAL=ABCDElen=4"
                        // gives value "ABCDE" and maximum "4".
                        string val = nv[2].Substring(nv1.IndexOf("VAL=") + 4);
                        string len = val.Substring(val.IndexOf("len=") + 4);
                        val = val.Substring(0, val.IndexOf("len="));

                        message = "The " + nv[1].Trim() + " was shortened because it was longer than the maximum length.  The maximum length is " + len.ToLower() + ", however, the value is " + val + ".";
                        reference = "Too Long " + nv[1].Trim();
                    }
                    else
                    {
                        message = nv[2] + ": " + nv[1] + ".";
                    }

                    if(reference != null)
                    {
                        // Missing or too-long problems first seen at company or submitter level
                        // hide the same problem repeated for each employee or vendor under it.
                        if (vendor == null && emp == null)
                        {
                            passed[reference] = true;

                        }
                        else if (passed.Contains(reference))
                        {
                            sr.ReadLine();
                            continue;
                        }
                    }

                    Hashtable cuht = warnings;
                    ArrayList cuor = warningOrder;
                    // Records whose type is "ERROR" go to Errors and everything else to Warnings;
                    // sections keep first-seen order and repeated message texts are stored once.
                    if(iserror)
                    {
                        cuht = errors;
                        cuor = errorOrder;
                    }
                    if( cuor.Contains(sec) == false)
                    {
                        cuor.Add(sec);
                    }

                    ArrayList subarr = (ArrayList)cuht[sec];
                    if(subarr == null)
                    {
                        subarr = new ArrayList();
                    }
                    if(subarr.Contains(message) == false)
                    {
                        subarr.Add(message);
                    }
                    cuht[sec] = subarr;
                    sr.ReadLine();
                }
            }

            this.Warnings = new MessageInfo(warnings, warningOrder);
            this.Errors = new MessageInfo(errors, errorOrder);
		}

        #endregion

        #endregion
    }
}
