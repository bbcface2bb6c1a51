/*
 * Holds the state of one filing job (its spec group, status, counts, totals and messages) and
 * turns the temporary files in that filing's output folder into HTML reports. OutputDirectory
 * builds the folder path from the data directory and the spec group's jurisdiction, subtype and
 * tax type. GetTotalsFile reads tot.tmp into Totals and renders totals.html. GetMessagesFile uses
 * fail.log, or else parses log.tmp through ReadLogFile into Errors and Warnings, then renders
 * messages.html. SubType, TaxType, JurisdictionName and JurisdictionAbbr dereference SpecGroup
 * directly, so it must be set before they or any report method are used.
 */
namespace Syvetix.StandAloneFiler
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Xml;
	using Syvetix.GSUtils;
	using GSClientSecurityCommon.GSSecureService;

	/// <summary>
	/// Binary serialization skips the event's backing field because it is marked NonSerialized, so
	/// a deserialized instance starts with no subscribers; OnSubmissionComplete tolerates that
	/// null.
	/// </summary>
	[Serializable]
	public class OldFilingInfo
	{
		public string InputXML;
		public string OutputFile;
		/// <summary>
		/// Replaced wholesale by each ReadLogFile call that finds its file; null until then.
		/// </summary>
		public MessageInfo Warnings;
		public MessageInfo Errors;
		/// <summary>
		/// readTotalsFile sets this to a SortedList keyed by "Overall" or by a company identifier,
		/// each value an ArrayList of "label~value" strings, so companies are reported in sorted
		/// key order.
		/// </summary>
		public IDictionary Totals;
		public string MediaLabelPath;
		public ArrayList TransmittalFormInfos;
		/// <summary>
		/// StatusString shows this count for every completed tax type, under a label of Employees,
		/// Vendors or Employers.
		/// </summary>
		public int TotalEmployees;
		public int TotalEmployers;
		public string EditFile;

		public string EFileID;
		public EFileOption[] EFileOptions;
		public EFileOption SelectedEFileOption;

		public bool CombinedReporting;
		public EFileSubmissionType[] SupportedSubmissionMethods;
		public EFileSubmissionType SelectedSubmmissionType = EFileSubmissionType.None;

		public string ActualCompanyName;
		public SpecGroup SpecGroup;

		[NonSerialized]
		private SubmissionCompleteDelegate submissionCompleteEvent;
		/// <summary>
		/// Explicit accessors route subscriptions to the non-serialized field above.
		/// </summary>
		public event SubmissionCompleteDelegate SubmissionCompleteEvent
		{
			add { submissionCompleteEvent += value; }
			remove { submissionCompleteEvent -= value; }
		}


		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		public void OnSubmissionComplete(bool success)
		{
			if (submissionCompleteEvent != null)
				submissionCompleteEvent(success);
		}

		public DateTime RepDate = DateTime.MaxValue;
		/// <summary>
		/// Starts at -1; StatusString special-cases only the value 0.
		/// </summary>
		public int ErrorCount = -1;
		public bool SaveInputXML = true;
		public bool FromHistory;
		public OldRegistrationInfo RegistrationInfo;
		public bool AdvancedMode;

		/// <summary>
		/// Recomputed on each read. Example: data directory "C:\Data", abbreviation "CA", name
		/// "California", blank subtype, tax type "W2" gives "C:\Data\CA - California -- W2\";
		/// subtype "Q1" gives "...California Q1 -- W2\". Every report file name is appended
		/// directly to this, so it must end in a backslash.
		/// </summary>
		public string OutputDirectory
		{
			get
			{
				string outpath = GeneralProperties.GSCDataDirectory;
				if (outpath != null && !outpath.Trim().EndsWith("\\"))
				{
					outpath = outpath.Trim() + "\\";
				}
				outpath = string.Format("{0}{1} - {2}{3} -- {4}\\",
					outpath,
					JurisdictionAbbr, 
					JurisdictionName,
					SubType != null && SubType.Trim().Length > 0 ? " " + SubType : string.Empty,
					TaxType);
				
				if (outpath != null)
				{
					// Repeated Replace collapses any run of backslashes, including one left by a
					// part that ends in a backslash, down to a single backslash; a network share's
					// leading double backslash is put back.
					bool share = outpath.StartsWith("\\\\");
					int i = outpath.IndexOf("\\\\");
					while (i != -1)
					{
						outpath = outpath.Replace("\\\\", "\\");
						i = outpath.IndexOf("\\\\");
					}
					if (share)
						outpath = "\\" + outpath;
					// Drops a period that sits just before a backslash, so a tax type "W2." ends
					// as "W2\".
					outpath = outpath.Replace(".\\", "\\");
				}
				
				return outpath;
			}
		}

		/// <summary>
		/// Both constructors create this, so it is non-null after construction unless reassigned.
		/// </summary>
		public ContactInfo ContactInfo;

		public OldFilingInfo()
		{
			ContactInfo = new ContactInfo();
		}
		/// <summary>
		/// Wraps the web-service group in a SpecGroup, which the name and path properties need.
		/// </summary>
		public OldFilingInfo(SpecGroupWS group) : this()
		{
			SpecGroup = new SpecGroup(group);
		}

		/// <summary>
		/// Same text as ToString; with SpecGroup.Name "W-2 Wage Report" and abbreviation "CA" it is
		/// "CA - W-2 Wage Report".
		/// </summary>
		public string Name
		{
			get
			{
				return ToString();
			}
		}

		public override string ToString()
		{
			return string.Format("{0} - {1}", JurisdictionAbbr, FullTaxType);
		}

		public FilingStatus Status = FilingStatus.Pending;
		/// <summary>
		/// Pending gives "Awaiting Creation"; Error or CriticalError gives "Error Occured" when
		/// ErrorCount is 0 and "3 Error(s) Occured" when it is 3; Complete gives "Total Employees:
		/// n" or the tax-type label; any other status gives an empty string.
		/// </summary>
		public string StatusString
		{
			get
			{
				if (Status == FilingStatus.Pending)
				{
					return "Awaiting Creation";
				}
				else if (Status == FilingStatus.CriticalError || Status == FilingStatus.Error)
				{
					return string.Format((ErrorCount == 0 ? "Error " : ErrorCount.ToString() + " Error(s) ") + "Occured");
				}
				else if (Status == FilingStatus.Complete)
				{
					string empString = "Employees: " + TotalEmployees.ToString();
					// "1099" is matched exactly and case-sensitively, "94x" exactly but ignoring
					// case, and "8027" anywhere in the tax type.
					if (TaxType == "1099")
						empString = "Vendors: " + TotalEmployees.ToString();
					else if (string.Compare(TaxType, "94x", true) == 0)
						empString = "Employers: " + TotalEmployees.ToString();
					else if (TaxType.IndexOf("8027") != -1)
						empString = "Employers: " + TotalEmployees.ToString();

					return "Total " + empString;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Returns null without touching Totals when tot.tmp is absent; otherwise rebuilds Totals
		/// and rewrites totals.html on every call.
		/// </summary>
		public string GetTotalsFile()
		{
			if (!File.Exists(OutputDirectory + "tot.tmp"))
				return null;

			readTotalsFile();
			return writeTotalsFile();
		}

		public string GetMessagesFile()
		{
			// fail.log takes precedence over log.tmp when both exist.
			string log = File.Exists(OutputDirectory + "fail.log") ? OutputDirectory + "fail.log" : OutputDirectory + "log.tmp";

			if (!File.Exists(log) || new FileInfo(log).Length == 0)
				return null;
			
			// Can still return null, when writing fails or log.tmp yields no errors.
			return writeMessagesFile();
		}

		public string SubType
		{
			get
			{
				return SpecGroup.SubType;
			}
		}

		public string TaxType
		{
			get
			{
				return SpecGroup.TaxType;
			}
		}

		public string FullTaxType
		{
			get
			{
				// A nonblank spec group name overrides the built text.
				if (SpecGroup != null && SpecGroup.Name != null && SpecGroup.Name.Trim().Length > 0)
					return SpecGroup.Name;

				string subtype = null;
				if (TaxType != null)
				{
					// Show subtype for 1099s and 94x
					if (TaxType.Trim() == "1099" || string.Compare(TaxType.Trim(), "LocalW2", true) == 0 || TaxType.ToUpper().IndexOf("94X") != -1)
					{
						// The subtype is shown for 1099, LocalW2 (any case) and any tax type
						// containing 94X, but never when it contains "FROM FORM". Example: "NY",
						// "1099", subtype "MISC" gives "NY - 1099 (MISC)".
						if (SubType != null && SubType.ToUpper().IndexOf("FROM FORM") == -1)
						{
							subtype = SubType;
						}
					}
				}

				// A null third argument formats as empty, leaving no trailing parentheses.
				return string.Format("{0} - {1}{2}", JurisdictionAbbr, TaxType, (subtype != null && subtype.Trim().Length > 0) ? " (" + subtype.Trim() + ")" : null);
			}
		}

		public string JurisdictionName
		{
			get
			{
				return SpecGroup.JurisdictionName;
			}
		}
		public string JurisdictionAbbr
		{
			get
			{
				return SpecGroup.JurisdictionAbbr;
			}
		}

		/// <summary>
		/// Every element carrying both Name and Value attributes counts, at any depth. A Name not
		/// starting with "(" is filed under "Overall" with the whole Name as label; "(Co1) Total
		/// Wages" with Value "500" is filed under "Co1" as "Total Wages~500", and "()" gives key
		/// "Unknown".
		/// </summary>
		private void readTotalsFile()
		{
			string attribute = null;
			string com = null;
			string value = null;
			ArrayList al = null;

			Totals = new SortedList();

			XmlTextReader xtr = new XmlTextReader(OutputDirectory + "tot.tmp");
			// With no resolver, external entities and DTDs referenced by tot.tmp are not fetched.
			xtr.XmlResolver = null;
			while (xtr.Read())
			{
				if (xtr.NodeType == XmlNodeType.Element)
				{
					attribute = xtr.GetAttribute("Name");
					value = xtr.GetAttribute("Value");

					if (attribute != null && value != null)
					{
						// split on (email)
						if (!attribute.Trim().StartsWith("("))
						{
							com = attribute;
							attribute = "Overall";
						}
						else
						{
							string email = "Unknown";
							int start = attribute.Trim().IndexOf("(");
							int end = attribute.Trim().IndexOf(")");
							if (end - start - 1 != 0)
								email = attribute.Trim().Substring(start + 1, end - start - 1);

							com = attribute.Trim().Substring(end + 1).Trim();
							attribute = email;
						}

						// Repeated labels are all kept, in file order.
						al = (ArrayList)Totals[attribute.Trim()];
						if (al == null)
							al = new ArrayList();

						// writeCompanyTotals splits on "~" and uses the first two pieces as label
						// and value.
						al.Add(com.Trim() + "~" + value.Trim());
						Totals[attribute.Trim()] = al;
					}
				}
			}

			xtr.Close();
		}

		private string writeTotalsFile()
		{
			string totalspath = OutputDirectory + "totals.html";

			XmlTextWriter xtw = new XmlTextWriter(totalspath, System.Text.Encoding.ASCII);

			xtw.WriteStartElement("html");
			xtw.WriteStartElement("head");
			xtw.WriteStartElement("style");
			xtw.WriteAttributeString("type", "text/css");
			xtw.WriteString(
				"body { background-color: #FFFFFF; }\r\n" +
				"body, table { font-family: Times New Roman; font-size: 12px; }\r\n" +
				"a:link, a:visited { color: #0000FF; }\r\n" +
				"table { border-collapse: collapse; margin-left: 20px; border: 1px solid #CCCCCC; }\r\n" +
				"td { padding: 2px 5px; }\r\n" +
				".tr1 { background-color: #D7E6FE; text-align: right; }\r\n" +
				".tr2 { text-align: right; }\r\n" +
				".indent { margin-left: 20px; }\r\n" +
				".header { background-color: #DDDDDD; padding: 1px 5px; margin: 5px 0px; font-size: 1.5em; font-weight: bold; }");
			xtw.WriteEndElement();
			xtw.WriteEndElement();
			xtw.WriteStartElement("body");

			ArrayList overall = (ArrayList)Totals["Overall"];
			// With no "Overall" key and exactly one company, that company's list is shown as the
			// overall table and again under its own name by the loop below.
			if (overall == null && Totals.Count == 1)
			{
				foreach (string tkey in Totals.Keys)
				{
					overall = (ArrayList)Totals[tkey];
					break;
				}
			}

			bool href = false;
			// Links and a table of contents are written only when there are two or more company
			// keys besides "Overall".
			if ((Totals["Overall"] == null && Totals.Count > 1)
				|| (Totals["Overall"] != null && Totals.Count > 2))
				href = true;

			xtw.WriteElementString("h3", FullTaxType);

			if (overall != null)
				writeOverallTotals(xtw, overall, href);

			if (href)
				writeTOC(xtw, Totals);

			foreach (string company in Totals.Keys)
			{
				if (company != "Overall")
				{
					writeCompanyTotals(xtw,(ArrayList)Totals[company], company, href);
				}
			}

			// An empty Totals leaves only the heading and this sentence.
			if (Totals.Count == 0)
				xtw.WriteString("No totals were found in your electronic file.");

			xtw.WriteEndElement();
			xtw.WriteEndElement();
			xtw.Close();

			return totalspath;
		}


		/// <summary>
		/// The introduction links to the "ctotals0" anchor, which writeTOC writes; it is shown only
		/// when that table of contents exists.
		/// </summary>
		private void writeOverallTotals(XmlTextWriter xtw, ArrayList al, bool toc)
		{
			if (toc)
			{
				xtw.WriteString("The table below represents the overall totals found within your electronic file.  A breakdown of the totals by company can be found in the ");
				xtw.WriteStartElement("a");
				xtw.WriteAttributeString("href", "#ctotals0");
				xtw.WriteString("Company Totals");
				xtw.WriteEndElement();
				xtw.WriteString(" section.");
			}

			writeCompanyTotals(xtw, al, "Overall Totals", false);

		}

		/// <summary>
		/// Names containing "OVERALL" get an h3 heading, others h4. The anchor name comes from
		/// cleanCompanyName so it matches the hrefs writeTOC builds.
		/// </summary>
		private void writeCompanyTotals(XmlTextWriter xtw, ArrayList al, string company, bool href)
		{
			string elementName = company.Trim().ToUpper().IndexOf("OVERALL") != -1 ? "h3" : "h4";
			xtw.WriteStartElement(elementName);

			if (href)
			{
				xtw.WriteStartElement("a");
				xtw.WriteAttributeString("name", cleanCompanyName(company));
				xtw.WriteString(company);
				xtw.WriteEndElement();
			}
			else
				xtw.WriteString(company);

			xtw.WriteEndElement();
			xtw.WriteStartElement("table");
			int row = 0;
			string styleClass = null;
			for (int i = 0; i < al.Count; i++)
			{
				string[] value = ((string)al[i]).Split('~');
				xtw.WriteStartElement("tr");
				// Even rows get the shaded tr1 class, odd rows tr2.
				styleClass = row % 2 == 0 ? "tr1" : "tr2";
				xtw.WriteAttributeString("class", styleClass);
				string name = value[0].Trim();
				xtw.WriteElementString("td", name);

				// Pad with an extra cell just to make it look pretty
				xtw.WriteElementString("td", string.Empty);

				// Currency check.  only check 'amount' for now
				string amount = value[1];
				// double.Parse and both formats use the current culture; a value that fails to
				// parse is written unchanged. In en-US, "Hourly Rate" 12.5 gives "12.5", "Total
				// Employees" 12 gives "12", and "Total Wages" 1234.5 gives "$1,234.50" because it
				// lacks an employee-style word.
				try
				{
					//Double does not work for very large numbers ex. 28870136364925517
					double d = double.Parse(amount);
					if (name.ToLower().IndexOf("rate") != -1
						|| name.ToLower().IndexOf("month") != -1
						|| name.ToLower().IndexOf("weeks") != -1
						|| name.ToLower().IndexOf("hours") != -1) //1wa
						amount = d.ToString("#,#0.##########");
					else if (name.ToLower().IndexOf("total") != -1
						&& (name.ToLower().IndexOf("employe") != -1
						|| name.ToLower().IndexOf("males") != -1
						|| name.ToLower().IndexOf("vendors") != -1
						|| name.ToLower().IndexOf("payees") != -1
						|| name.ToLower().IndexOf("payers") != -1)) //ak, wa
						amount = d.ToString("#,#0.##########");
					else
						amount = d.ToString("c");
				}
				catch
				{
				}

				xtw.WriteElementString("td", amount);
				xtw.WriteEndElement();
				row++;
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

		/// <summary>
		/// Lists every company key except "Overall" as a link to its section anchor.
		/// </summary>
		private void writeTOC(XmlTextWriter xtw, IDictionary totals)
		{
			xtw.WriteStartElement("h3");
			xtw.WriteStartElement("a");
			xtw.WriteAttributeString("name", "ctotals0");
			xtw.WriteString("Company Totals");
			xtw.WriteEndElement();
			xtw.WriteEndElement();

			xtw.WriteStartElement("ul");
			foreach (string company in totals.Keys)
			{
				if (company != "Overall")
				{
					xtw.WriteStartElement("li");
					xtw.WriteStartElement("a");
					xtw.WriteAttributeString("href", "#" + cleanCompanyName(company));
					xtw.WriteString(company);
					xtw.WriteEndElement();
					xtw.WriteEndElement();
				}
			}
			xtw.WriteEndElement();
		}

		/// <summary>
		/// Keeps only letters and digits, so "Acme Co. #2" gives "AcmeCo2"; names differing only in
		/// other characters share an anchor.
		/// </summary>
		private string cleanCompanyName(string company)
		{
			string ret = string.Empty;
			for (int i = 0; i < company.Length; i++)
			{
				char c = company[i];
				if (Char.IsLetterOrDigit(c))
					ret += c.ToString();
			}
			return ret;
		}

		/// <summary>
		/// Needs a "[" in the input, which every caller checks first. The type is the text before
		/// the first colon after "[", the number the text after it without "]" or commas.
		/// Nine-digit numbers are dashed by type: "[SSN: 123456789]" gives "(SSN: 123-45-6789)",
		/// EIN gives "12-3456789", TIN and other types stay unchanged. A blank type or number gives
		/// an empty string.
		/// </summary>
		private string ParseStack(string sa)
		{
			string[] s = sa.Substring(sa.IndexOf("[")).Split(':');
			string type = s[0].Replace("[", string.Empty).Trim();
			string number = s[1].Replace("]", string.Empty).Replace(",", string.Empty).Trim();

			string ret = string.Empty;
			if (type != string.Empty && number != string.Empty)
			{
				if (number.Length == 9)
				{
					switch (type.Trim().ToUpper())
					{
						case "TIN":
							break;
						case "EIN":
							number = number.Insert(2, "-");
							break;
						case "SSN":
							number = number.Insert(3, "-").Insert(6, "-");
							break;
						default:
							break;
					}
				}
				ret = "(" + type + ": " + number + ")";
			}
			return ret;

		}

		/// <summary>
		/// Any exception is logged and turned into a null return.
		/// </summary>
		private string writeMessagesFile()
		{
			try
			{
				GSUtils.Logger.WriteToLog("Starting to write messages from oldfilinginfo.writemessagesfile");
				XmlTextWriter xtw = new XmlTextWriter(OutputDirectory + "messages.html", System.Text.Encoding.ASCII);

				xtw.WriteStartElement("html");
				xtw.WriteStartElement("head");
				xtw.WriteStartElement("style");
				xtw.WriteAttributeString("type", "text/css");
				xtw.WriteString(
					"body { background-color: #FFFFFF; }\r\n" +
					"body, table { font-family: Times New Roman; font-size: 12px; }\r\n" +
					"toc ul { display: block; }\r\n" +
					"ul { display: list-item; }\r\n" +
					"li { margin-left: -25px; }\r\n" +
					".critical { color: #FF0000; font-weight: bold; font-size: 12px; }\r\n" +
					".indent { margin-left: 40px; }\r\n" +
					".warnings { color: #000000; font-weight: bold; font-size: 16px; }\r\n" +
					".errors { color: #FF0000; font-weight: bold; font-size: 16px; }\r\n");
				xtw.WriteEndElement();
				xtw.WriteEndElement();
				xtw.WriteStartElement("body");

				if (File.Exists(OutputDirectory + "fail.log"))
				{
					xtw.WriteStartElement("div");
					xtw.WriteAttributeString("class", "critical");
					xtw.WriteString("Critical Error");
					xtw.WriteEndElement();

					xtw.WriteStartElement("p");
					using (StreamReader sr = new StreamReader(OutputDirectory + "fail.log"))
					{
						string ss = null;
						while ((ss = sr.ReadLine()) != null)
						{
							// Only lines containing "ERROR MESSAGE" or "INNER", in any case, are
							// copied, each followed by a line break.
							if (ss.ToUpper().IndexOf("ERROR MESSAGE") != -1 || ss.ToUpper().IndexOf("INNER") != -1)
							{
								xtw.WriteString(ss);
								xtw.WriteElementString("br", null);
							}
						}
					}

					xtw.WriteEndElement();
				}
				else
				{
					ReadLogFile(OutputDirectory + "log.tmp");

					// Warnings alone produce no report: with no error entries the writer is closed
					// and null returned.
					if (Errors == null || Errors.Messages == null || Errors.Messages.Count == 0)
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

					writeMessages(xtw, Errors.Messages, Errors.Order, "errors");
					writeMessages(xtw, Warnings.Messages, Warnings.Order, "warnings");
				}

				xtw.WriteEndElement();
				xtw.WriteEndElement();
				xtw.Close();

				return OutputDirectory + "messages.html";
			}
			catch (Exception e)
			{
				GSUtils.Logger.WriteToLog(e, "Error writing messages");
				return null;
			}
		}

		/// <summary>
		/// The anchor name equals the heading, matching the "#errors" and "#warnings" links. The
		/// order list gives the categories in first-seen order.
		/// </summary>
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
			if (alist.Count == 0)
			{
				if (heading.ToUpper().IndexOf("WARN") != -1)
				{
					xtw.WriteString("There were no warnings found in your electronic file.");
				}
				else
				{
					xtw.WriteString("There were no errors found in your electronic file.");
				}
			}

			bool needIndent = false;
			string company = null;
			foreach (string key in alist)
			{
				ArrayList messages = (ArrayList)ht[key];
				if (messages != null && messages.Count > 0)
				{
					if (company != null)
					{
						// Employee and vendor categories are indented only after some company
						// category has been written; the flag then stays set, for any later
						// category too, until the next company category resets it.
						if (key.ToUpper().IndexOf("EMPLOYEE") != -1 || key.ToUpper().IndexOf("VENDOR") != -1)
						{
							needIndent = true;
						}
					}
					if (key.ToUpper().IndexOf("COMPANY") != -1)
					{
						company = key;
						needIndent = false;
					}

					xtw.WriteElementString("p", string.Empty);
					if (needIndent)
					{
						xtw.WriteStartElement("div");
						xtw.WriteAttributeString("class", "indent");
					}
					xtw.WriteElementString("b", key);
					xtw.WriteStartElement("ul");
					foreach (string message in messages)
					{
						xtw.WriteElementString("li", message);
					}
					xtw.WriteEndElement();
					if (needIndent)
						xtw.WriteEndElement();
				}
			}

			xtw.WriteStartElement("p");
			xtw.WriteStartElement("a");
			xtw.WriteAttributeString("href", "#top");
			xtw.WriteString("Back to Top");
			xtw.WriteEndElement();
			xtw.WriteEndElement();
		}


		/// <summary>
		/// Does nothing when the file is absent. Each header becomes one category, chosen by
		/// priority employee, vendor, company, submitter, then "General"; for example "Company
		/// [EIN: 123456789]~Employee [SSN: 123456789]" files under "Employee (SSN: 123-45-6789)".
		/// An entry whose first field is ERROR (any case) goes to Errors, any other to Warnings.
		/// </summary>
		public void ReadLogFile(string logFile)
		{
			if (!File.Exists(logFile))
				return;

			Hashtable warnings = new Hashtable();
			ArrayList warningOrder = new ArrayList();

			Hashtable errors = new Hashtable();
			ArrayList errorOrder = new ArrayList();

			using (StreamReader sr = new StreamReader(logFile))
			{
				string line = null;
				string[] parts = null;

				Hashtable msgcheck = new Hashtable();

				while ((line = sr.ReadLine()) != null)
				{
					if (line.Trim() == string.Empty)
						continue;

					string cat = null;
					string emp = null;
					string vendor = null;
					string subname = null;
					string company = null;
					// For each kind only the first matching part that contains "[" is used.
					parts = line.Split('~');
					foreach (string part in parts)
					{
						if (subname == null && part.ToLower().StartsWith("submitter") && part.IndexOf("[") != -1)
							subname = "Submitter " + ParseStack(part);
						else if (company == null && part.ToLower().StartsWith("company") && part.IndexOf("[") != -1)
							company = "Company " + ParseStack(part);
						else if (emp == null && part.ToLower().StartsWith("employee") && part.IndexOf("[") != -1)
							emp = "Employee " + ParseStack(part);
						else if (vendor == null && part.ToLower().StartsWith("vendor") && part.IndexOf("[") != -1) 
							vendor = "Vendor " + ParseStack(part);
					}

					cat = "General";
					if (emp != null)
						cat = emp;
					else if (vendor != null)
						cat = vendor;
					else if (company != null)
					{
						cat = company;
						msgcheck.Clear();
					}
					else if (subname != null)
					{
						cat = subname;
						msgcheck.Clear();
					}

					// Each log entry spans three lines: a header of ~-separated context parts,
					// then a "type~field~text" line, then an internal message line that is read
					// and dropped last. Every early continue below must also consume that third
					// line, or the next header is read out of step.
					line = sr.ReadLine();
					parts = line.Split('~');
					bool typeE = false;
					if (parts[0].Trim().ToUpper() == "ERROR")
						typeE = true;

					string message = null;
					string msgkey = null;
					string msgpart2 = parts[2].ToUpper();
					// A field "State ID" with this text becomes "Missing the State ID." under key
					// "Missing State ID".
					if (msgpart2.IndexOf("NO VALUE OR DEFAULT VALUE") != -1)
					{
						message = "Missing the " + parts[1].Trim() + ".";
						msgkey = "Missing " + parts[1].Trim();
					}
					else if (msgpart2.IndexOf("SHORTENED BECAUSE") != -1)
					{
						// Shortened address, name, zip and vendor-name fields are dropped from the
						// report entirely.
						if (parts[1].ToLower().IndexOf("address") != -1
							|| parts[1].ToLower().IndexOf("name") != -1
							|| parts[1].ToLower().IndexOf("zip") != -1
							|| parts[1].ToLower().IndexOf("vendorna") != -1) //1wa
						{
							sr.ReadLine();
							continue;
						}

						// "VAL=" is found in the upper-cased text but "len=" is matched
						// case-sensitively in the original. Example: "shortened because
						// VAL=ABCDEFG len=5" yields value "ABCDEFG " and maximum "5".
						string property = parts[2].Substring(msgpart2.IndexOf("VAL=") + 4);
						string max = property.Substring(property.IndexOf("len=") + 4);
						property = property.Substring(0, property.IndexOf("len="));


						message = "The " + parts[1].Trim() + " was shortened because it was longer than the maximum length.  The maximum length is " + max.ToLower() + ", however, the value is " + property + ".";
						msgkey = "Too Long " + parts[1].Trim();
					}
					else
						message = parts[2] + ": " + parts[1] + ".";


					// go!
					if (msgkey != null)
					{
						// Missing and Too Long keys seen on company or submitter entries are
						// remembered. Employee and vendor entries with the same key are then
						// skipped, so a value missing at company level is not repeated for each
						// employee. The set is cleared at each new company or submitter header.
						if (vendor == null && emp == null) // So we don't clear the cransmittal dupes.
							msgcheck[msgkey] = true;
						else if (msgcheck.Contains(msgkey))
						{
							sr.ReadLine();
							continue;
						}
					}

					Hashtable ht = warnings;
					ArrayList al = warningOrder;

					if (typeE)
					{
						ht = errors;
						al = errorOrder;
					}

					// Categories are recorded in first-seen order, and identical message text
					// within one category is kept once.
					if (!al.Contains(cat))
						al.Add(cat);

					ArrayList messages = (ArrayList)ht[cat];
					if (messages == null)
						messages = new ArrayList();

					if (!messages.Contains(message))
						messages.Add(message);

					ht[cat] = messages;

					sr.ReadLine(); //Internal Message

				}
			}

			// Both collections are replaced, discarding results from any earlier call.
			Warnings = new MessageInfo(warnings, warningOrder);
			Errors = new MessageInfo(errors, errorOrder);
		}
	}
}
