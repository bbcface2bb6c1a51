/*
 * Holds the state of one electronic filing and turns the files that a filing run leaves in its
 * output folder into HTML reports. OutputDirectory builds a folder path once from the data
 * directory, report date, company name and the spec group's jurisdiction, subtype and tax type,
 * then caches it; every file read or written here sits under that path. GetTotalsFile reads
 * tot.tmp into Totals through readTotalsFile, then renders totals.html. GetMessagesFile renders
 * messages.html, either from fail.log or from log.tmp, which ReadLogFile parses into Errors and
 * Warnings. The two copy constructors rebuild an instance from older filing shapes, and CompareTo
 * orders filings by spec group name.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Xml;
using GSClientSecurityCommon.GSSecureService;
using System.Collections.Generic;
using Syvetix.GSUtils;
using Syvetix.StandAloneFiler.ICreators;
using Syvetix.Registration;

namespace Syvetix.StandAloneFiler
{
	/// <summary>
	/// Represents a single electronic filing submission for an EFP or 94X.
	/// </summary>
	[Serializable]
	public class FilingInfo : IComparable
	{
		public string InputXML;
		public string OutputFile;
		string outputFileName;
		public MessageInfo Warnings;
		public MessageInfo Errors;
		/// <summary>
		/// Replaced by readTotalsFile with a SortedList keyed by section ("Overall" or a company
		/// code); each value is an ArrayList of "caption~value" strings, one per totals line.
		/// </summary>
		public IDictionary Totals;
		public string MediaLabelPath;
		public ArrayList TransmittalFormInfos;
		public int TotalEmployees;
		public int TotalEmployers;
		public string EditFile;
		public string EFileID;
		public EFileOption[] EFileOptions;
		public EFileOption SelectedEFileOption;
		public bool CombinedReporting;
		public EFileSubmissionType[] SupportedSubmissionMethods;
		public string ActualCompanyName;
		public SpecGroup SpecGroup;
		public bool FromHistory;
		public Syvetix.Registration.RegistrationInfo RegistrationInfo;
		public bool AdvancedMode;

        /// <summary>
        /// Despite the name, the getter returns a full path: it keeps only the file name of
        /// OutputFile, moves OutputFile under the current OutputDirectory as a side effect and
        /// returns that path. For example, OutputFile "C:\old\w2.txt" becomes OutputDirectory +
        /// "w2.txt".
        /// </summary>
        public string OutputFileName
        {
            get
            {
                this.outputFileName = Path.GetFileName(this.OutputFile);
                this.OutputFile = this.OutputDirectory + this.outputFileName;
                return this.OutputDirectory + outputFileName;
            }
            set
            {
                this.outputFileName = Path.GetFileName(value);
                this.OutputFile = this.OutputDirectory + outputFileName;
            }
        }

        /// <summary>
        /// The field attribute keeps subscribers out of the serialized graph of this [Serializable]
        /// class, so handler objects never have to be serializable themselves.
        /// </summary>
        [field: NonSerializedAttribute]
        private SubmissionCompleteDelegate submissionCompleteEvent;
        public event SubmissionCompleteDelegate SubmissionCompleteEvent
        {
            add { submissionCompleteEvent += value; }
            remove { submissionCompleteEvent -= value; }
        }

        /// <summary>
        /// Handlers get the flag as passed; with no subscribers nothing happens.
        /// </summary>
        public void OnSubmissionComplete(bool success)
        {
            if (submissionCompleteEvent != null)
            {
                submissionCompleteEvent(success);
            }
        }

		/// <summary>
		/// Builds the path on first use and caches it in newOutputDirectory. The field starts as an
		/// empty string, so a freshly constructed instance gets the timestamped folder form; the
		/// date-only form is used only when the field is null. ActualCompanyName and SpecGroup
		/// (through JurisdictionAbbr) must be set before the first call, because both are
		/// dereferenced.
		/// </summary>
		public string OutputDirectory
		{
			get
			{
                var dateOnlyFolder = false;
                if (this.newOutputDirectory == null)
                {
                    dateOnlyFolder = true;
                }
				// After the first build the cached path is reused, so the timestamp is fixed at
				// first access and later changes to company or spec group do not move the folder.
				if ( string.IsNullOrEmpty(newOutputDirectory) )
				{
                    string baseDirectory = GeneralProperties.GSCDataDirectory;
					if ( baseDirectory != null )
					{
						if (!baseDirectory.Trim().EndsWith("\\"))
						{
							baseDirectory = baseDirectory.Trim() + "\\";
						}
					}
					
					// ActualCompanyName is trimmed before the registration name is checked, so it
					// must be non-null even when TheirCompanyName will replace it.
					string companyName = ActualCompanyName.Trim();
					if (RegistrationInfo != null && RegistrationInfo.TheirCompanyName != null)
					{
						companyName = RegistrationInfo.TheirCompanyName.Trim();
					}
					companyName = FileUtils.GetFileSafeName(companyName);
                    if (dateOnlyFolder)
                    {

                        baseDirectory = string.Format("{0}{1}\\{2}\\", baseDirectory, RepDate.ToString("yyyyMMdd"), companyName);
                    }
                    else
                    {
                        DateTime dateTime = DateTime.Now;
                        // The report date digits are followed by the current time, e.g. a call at
                        // 14:05:09 appends "_14h-05m-09s", so each new instance that builds its
                        // path at a different second gets a separate folder.
                        string new_Date_BaseDirectory = RepDate.ToString("yyyyMMdd") + "_" + dateTime.ToString("HH") + "h-" + dateTime.ToString("mm") + "m-" + dateTime.ToString("ss") + "s";
                        baseDirectory = string.Format("{0}{1}\\{2}\\", baseDirectory, new_Date_BaseDirectory, companyName);
                    }
                    if(this.JurisdictionAbbr.StartsWith("US-PA") && this.TaxType == "LocalW2")
                    {
                        // Argument {3} (the optional " SubType") is placed before the
                        // parenthesised tax type; jurisdiction name "X" with subtype "Y" yields "X
                        // Y(LocalW2)\".
                        baseDirectory = string.Format("{0}{1}{3}({2})\\" , baseDirectory, JurisdictionName, TaxType, (SubType != null && SubType.Trim().Length > 0 ? " " + SubType : string.Empty));
                    }
                    else
                    {
                        // With abbreviation "AB", name "Name", no subtype and tax type "T", this
                        // appends "AB - Name -- T\".
                        baseDirectory = string.Format("{0}{1} - {2}{3} -- {4}\\" , baseDirectory, JurisdictionAbbr, JurisdictionName, (SubType != null && SubType.Trim().Length > 0 ? " " + SubType : string.Empty), TaxType);
                    }
					if ( baseDirectory != null )
					{
						// Collapsing doubled separators also shortens a leading UNC prefix
						// "\\server" to "\server"; the next step restores it by adding back one
						// backslash to any path that now starts with a single one.
						baseDirectory = baseDirectory.Replace("\\\\", "\\");
						if (baseDirectory.StartsWith("\\") && !baseDirectory.StartsWith("\\\\"))
						{
							baseDirectory = "\\" + baseDirectory;
						}

                        // Drops a dot that ends a path component, so a company folder such as
                        // "Co.\" becomes "Co\".
                        baseDirectory = baseDirectory.Replace(".\\", "\\");
					}
					newOutputDirectory = baseDirectory;
				}
                //clean illegal chars
                List<string> unsafeChars = new List<string> { "<", ">", "|", "*", "?", "\"" };
                // Runs on every call, cached or not, and writes the stripped path back into the
                // cached field.
                unsafeChars.ForEach(s => newOutputDirectory = newOutputDirectory.Replace(s, ""));

				return newOutputDirectory;
			}
		}

		public DateTime RepDate = DateTime.MaxValue;
		public int ErrorCount = -1;
		public bool SaveInputXML = true;
		public EFileSubmissionType SelectedSubmmissionType = EFileSubmissionType.None;
		private string newOutputDirectory = "";
		public FilingStatus Status = FilingStatus.Pending;
		
		public ContactInfo ContactInfo;

		/// <summary>
		/// Leaves SpecGroup null, so the jurisdiction and tax type properties return null until a
		/// spec group is assigned.
		/// </summary>
		public FilingInfo()
		{
			this.ContactInfo = new ContactInfo();
		}

		public FilingInfo(SpecGroupWS group) : this()
		{
			this.SpecGroup = new SpecGroup(group);
		}

		/// <summary>
		/// Copies each public field from the older shape. RegistrationInfo is rebuilt member by
		/// member, so ofi.RegistrationInfo must be non-null. TheirCompanyName is cleared, which
		/// makes OutputDirectory name the folder after ActualCompanyName. The cached output path is
		/// not copied, so it is built again on first use.
		/// </summary>
		public FilingInfo(OldFilingInfo ofi)
		{
			ActualCompanyName = ofi.ActualCompanyName;
			AdvancedMode = ofi.AdvancedMode;
			CombinedReporting = ofi.CombinedReporting;
			ContactInfo = ofi.ContactInfo;
			EditFile = ofi.EditFile;
			EFileID = ofi.EFileID;
			EFileOptions = ofi.EFileOptions;
			ErrorCount = ofi.ErrorCount;
			Errors = ofi.Errors;
			FromHistory = ofi.FromHistory;
			InputXML = ofi.InputXML;
			MediaLabelPath = ofi.MediaLabelPath;
			OutputFile = ofi.OutputFile;
			RepDate = ofi.RepDate;
			SaveInputXML = ofi.SaveInputXML;
			SelectedEFileOption = ofi.SelectedEFileOption;
			SelectedSubmmissionType = ofi.SelectedSubmmissionType;
			SpecGroup = ofi.SpecGroup;
			Status = ofi.Status;
			SupportedSubmissionMethods = ofi.SupportedSubmissionMethods;
			TotalEmployees = ofi.TotalEmployees;
			TotalEmployers = ofi.TotalEmployers;
			Totals = ofi.Totals;
			TransmittalFormInfos = ofi.TransmittalFormInfos;
			Warnings = ofi.Warnings;

			RegistrationInfo = new RegistrationInfo();
			RegistrationInfo.AccountingPackage = ofi.RegistrationInfo.AccountingPackage;
			RegistrationInfo.AllowEPay = ofi.RegistrationInfo.AllowEPay;
			RegistrationInfo.CompanyName = ofi.RegistrationInfo.CompanyName;
			RegistrationInfo.DealerName = ofi.RegistrationInfo.DealerName;
			RegistrationInfo.GSPackage = ofi.RegistrationInfo.GSPackage;
			RegistrationInfo.LastRenewalDate = ofi.RegistrationInfo.LastRenewalDate;
			RegistrationInfo.ParentCompanyID = ofi.RegistrationInfo.ParentCompanyID;
			RegistrationInfo.PurchaseDate = ofi.RegistrationInfo.PurchaseDate;
			RegistrationInfo.RegistrationKey = ofi.RegistrationInfo.RegistrationKey;
			RegistrationInfo.serverdate = ofi.RegistrationInfo.serverdate;
			RegistrationInfo.TheirID = ofi.RegistrationInfo.TheirID;
			RegistrationInfo.TheirCompanyName = null;
		}

		/// <summary>
		/// Same copy as the OldFilingInfo constructor, except that TotalEmployers is set to 1
		/// instead of copied.
		/// </summary>
		public FilingInfo(OlderFilingInfo ofi)
		{
			ActualCompanyName = ofi.ActualCompanyName;
			AdvancedMode = ofi.AdvancedMode;
			CombinedReporting = ofi.CombinedReporting;
			ContactInfo = ofi.ContactInfo;
			EditFile = ofi.EditFile;
			EFileID = ofi.EFileID;
			EFileOptions = ofi.EFileOptions;
			ErrorCount = ofi.ErrorCount;
			Errors = ofi.Errors;
			FromHistory = ofi.FromHistory;
			InputXML = ofi.InputXML;
			MediaLabelPath = ofi.MediaLabelPath;
			OutputFile = ofi.OutputFile;
			RepDate = ofi.RepDate;
			SaveInputXML = ofi.SaveInputXML;
			SelectedEFileOption = ofi.SelectedEFileOption;
			SelectedSubmmissionType = ofi.SelectedSubmmissionType;
			SpecGroup = ofi.SpecGroup;
			Status = ofi.Status;
			SupportedSubmissionMethods = ofi.SupportedSubmissionMethods;
			TotalEmployees = ofi.TotalEmployees;
			TotalEmployers = 1;
			Totals = ofi.Totals;
			TransmittalFormInfos = ofi.TransmittalFormInfos;
			Warnings = ofi.Warnings;

			RegistrationInfo = new RegistrationInfo();
			RegistrationInfo.AccountingPackage = ofi.RegistrationInfo.AccountingPackage;
			RegistrationInfo.AllowEPay = ofi.RegistrationInfo.AllowEPay;
			RegistrationInfo.CompanyName = ofi.RegistrationInfo.CompanyName;
			RegistrationInfo.DealerName = ofi.RegistrationInfo.DealerName;
			RegistrationInfo.GSPackage = ofi.RegistrationInfo.GSPackage;
			RegistrationInfo.LastRenewalDate = ofi.RegistrationInfo.LastRenewalDate;
			RegistrationInfo.ParentCompanyID = ofi.RegistrationInfo.ParentCompanyID;
			RegistrationInfo.PurchaseDate = ofi.RegistrationInfo.PurchaseDate;
			RegistrationInfo.RegistrationKey = ofi.RegistrationInfo.RegistrationKey;
			RegistrationInfo.serverdate = ofi.RegistrationInfo.serverdate;
			RegistrationInfo.TheirID = ofi.RegistrationInfo.TheirID;
			RegistrationInfo.TheirCompanyName = null;
		}
		
		public string Name
		{
			get
			{
				return this.ToString();
			}
		}

		/// <summary>
		/// When SpecGroup.Name is blank, FullTaxType already starts with the abbreviation, giving
		/// e.g. "AB - AB - T".
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} - {1}", this.JurisdictionAbbr, this.FullTaxType);
		}

		// converts tot.tmp into a totals html file
		public string GetTotalsFile()
		{
			// Without tot.tmp it returns null; otherwise Totals is rebuilt from scratch (earlier
			// contents are discarded) and the path of the new totals.html is returned.
			if ( !File.Exists(OutputDirectory + "tot.tmp") )
			{
				return null;
			}
			this.readTotalsFile();
			return this.writeTotalsFile();
		}

		public string GetMessagesFile()
		{
			var failOutFile = OutputDirectory + "fail.log";
			// fail.log takes precedence over log.tmp; null is returned when the chosen file is
			// missing or empty. writeMessagesFile may also return null when the log holds no
			// errors.
			var messageOutFile = File.Exists(failOutFile) ? failOutFile : OutputDirectory + "log.tmp";
			if (!File.Exists(messageOutFile) || new FileInfo(messageOutFile).Length == 0)
			{
				return null;
			}
			return this.writeMessagesFile();
		}

		public string SubType
		{
			get
			{
				if ( SpecGroup == null)
				{
					return null;
				}
				return this.SpecGroup.SubType;
			}
		}

		public string TaxType
		{
			get
			{
				if ( SpecGroup == null)
				{
					return null;
				}
				return this.SpecGroup.TaxType;
			}
		}

		/// <summary>
		/// A non-blank SpecGroup.Name wins outright. Otherwise the result is "abbr - taxType", with
		/// " (subType)" added only for 1099, LocalW2 (case-insensitive) or any tax type containing
		/// 94X, and only when the subtype does not contain "FROM FORM". Example: abbr "AB", tax
		/// type "1099", subtype "X" gives "AB - 1099 (X)".
		/// </summary>
		public string FullTaxType
		{
			get
			{
				if ( SpecGroup != null )
				{
					if ( SpecGroup.Name != null && SpecGroup.Name.Trim().Length > 0 )
					{
						return SpecGroup.Name;
					}
				}
				string subType = null;
				if (TaxType != null)
				{
					if (TaxType.Trim() == "1099" || string.Compare(TaxType.Trim(), "LocalW2", true) == 0 || TaxType.ToUpper().IndexOf("94X") != -1)
					{
						if (SubType != null && SubType.ToUpper().IndexOf("FROM FORM") == -1)
						{
							subType = SubType;
						}
					}
				}
				return string.Format("{0} - {1}{2}", JurisdictionAbbr, TaxType, (subType == null || subType.Trim().Length == 0 ? null : " (" + subType.Trim() + ")"));
			}
		}

        public string JurisdictionName
		{
			get
			{
				if ( SpecGroup == null )
				{
					return null;
				}
				return this.SpecGroup.JurisdictionName;
			}
		}

		public string JurisdictionAbbr
		{
			get
			{
				if ( SpecGroup == null )
				{
					return null;
				}
				return this.SpecGroup.JurisdictionAbbr;
			}
		}

		/// <summary>
		/// Reads every element of tot.tmp and uses its Name, CompanyID and Value attributes;
		/// elements lacking Name or Value are skipped. Setting XmlResolver to null stops the reader
		/// from fetching any external resources the file refers to.
		/// </summary>
		private void readTotalsFile()
		{
			string company = null;
			string label = null;
			string value = null;
			ArrayList temp = null;

			Totals = new SortedList();

			XmlTextReader xtr = new XmlTextReader(OutputDirectory + "tot.tmp");
			xtr.XmlResolver = null;

			while (xtr.Read())
			{
				if (xtr.NodeType == XmlNodeType.Element)
				{
					label = xtr.GetAttribute("Name");
					string companyEIN = xtr.GetAttribute("CompanyID");
					value = xtr.GetAttribute("Value");
					if ( label == null || value == null)
					{
						continue;
					}

					// A name without a leading "(" is an overall line: it is stored under
					// "Overall" with the name itself as caption.
					if (!label.Trim().StartsWith("("))
					{
						company = label;
						label = "Overall";
					}
					else
					{
						// A name of the form "(code) caption" goes under the code, with "
						// (CompanyID)" added when that attribute is present. Example: Name="(C1)
						// Total Wages", CompanyID="12", Value="100" stores "Total Wages~100" under
						// key "C1 (12)". Empty parentheses "()" give the key "Unknown" and the
						// CompanyID is not added.
						string compCode = "Unknown";
						int parenOpen = label.Trim().IndexOf("(");
						int parenClose = label.Trim().IndexOf(")");
						if(parenClose - parenOpen - 1 != 0)
						{
							compCode = label.Trim().Substring(parenOpen + 1, parenClose - parenOpen - 1);
							if (!string.IsNullOrEmpty(companyEIN))
							{
								compCode = compCode + " (" + companyEIN + ")";
							}
						}
						
						company = label.Trim().Substring(parenClose + 1).Trim();

						label = compCode;
					}

					// The SortedList keeps keys ordered, so company sections appear sorted by key
					// in the report; entries within a key keep file order.
					temp = (ArrayList)Totals[(label.Trim())];
					if ( temp == null )
					{
						temp = new ArrayList();
					}
					temp.Add(company.Trim() + "~" + value.Trim());
					Totals[(label.Trim())] = temp;
				}

			}
			xtr.Close();
		}

		/// <summary>
		/// Totals.html is no putput file for a user workflow
		/// </summary>
		/// <returns></returns>
		private string writeTotalsFile()
		{
			// Writes totals.html with XmlTextWriter in ASCII and returns its path. When there is
			// no "Overall" key and exactly one section, that section is used as the overall table.
			string fn = OutputDirectory + "totals.html";
			XmlTextWriter xtw = new XmlTextWriter(fn, Encoding.ASCII);
			xtw.WriteStartElement("html");
			xtw.WriteStartElement("head");
			xtw.WriteStartElement("style");
			xtw.WriteAttributeString("type","text/css");
			xtw.WriteString("body { background-color: #FFFFFF; }\r\n" +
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
			ArrayList overallTotals = (ArrayList)Totals["Overall"];
			if ( overallTotals == null && Totals.Count == 1)
			{
				foreach (string key in Totals.Keys)
				{
					overallTotals = (ArrayList)Totals[key];
					break;
				}
			}
			bool toc = false;
			// A table of contents is written only when there are at least two company sections:
			// more than one key without "Overall", or more than two keys with it. "Overall" plus a
			// single company gives no TOC.
			if ( (Totals["Overall"] == null && Totals.Count > 1) || (Totals["Overall"] != null && Totals.Count > 2) )
			{
				toc = true;
			}
			string h3Heading = "";

			//if were dealing with a EFP100 or EFP200 create a heading with JurOrgName and TaxType
			if (SpecGroup != null && SpecGroup.JurisdictionAbbr.Length > 5)
			{
				EFPCreator eFPCreator = new EFPCreator();
				if (SpecGroup.TaxType == "LocalW2" && eFPCreator.ClaimResponsibility(this))
				{
					h3Heading = string.Format("{0} {1} Withholding Report", SpecGroup.JurisdictionName, SpecGroup.SubType);
				}

				if (SpecGroup.TaxType == "LocalOther" && eFPCreator.ClaimResponsibility(this))
				{
					h3Heading = string.Format("{0} {1} Report", SpecGroup.JurisdictionName, SpecGroup.SubType);
				}
			}
			
			// Falls back to FullTaxType when no special heading was built.
			xtw.WriteElementString("h3", h3Heading.Length > 0 ? h3Heading : this.FullTaxType);
			if ( overallTotals != null )
			{
				this.writeOverallTotals(xtw, overallTotals, toc);
			}
			if ( toc )
			{
				this.writeTOC(xtw, Totals);
			}
			foreach (string key in Totals.Keys)
			{
				if (key == "Overall")
				{
					continue;
				}
				this.writeCompanyTotals(xtw, (ArrayList) Totals[key], key, toc);
			}
			// Totals is non-null here because readTotalsFile ran first; an empty dictionary still
			// produces a page with this notice.
			if ( Totals.Count == 0 )
			{
				xtw.WriteString("No totals were found in your electronic file.");
			}
			// Closes body and then html; the head was already closed above.
			xtw.WriteEndElement();
			xtw.WriteEndElement();
			xtw.Close();
			return fn;
		}

		/// <summary>
		/// With a TOC, an intro sentence links to the "ctotals0" anchor that writeTOC creates. The
		/// overall table itself is written with href false, so it gets no anchor and no back link.
		/// </summary>
		private void writeOverallTotals(XmlTextWriter xtw, ArrayList al, bool toc)
		{
			if (toc)
			{
				xtw.WriteString(@"The table below represents the overall totals found within your electronic file.  A breakdown of the totals by company can be found in the ");
				xtw.WriteStartElement("a");
				xtw.WriteAttributeString("href", "#ctotals0");
				xtw.WriteString("Company Totals");
				xtw.WriteEndElement();
				xtw.WriteString(" section.");
			}
			this.writeCompanyTotals(xtw, al, @"Overall Totals", false);
		}

		/// <summary>
		/// The heading is h3 when the name contains "OVERALL" (any case), else h4. With href, the
		/// anchor name is cleanCompanyName(company), which matches the TOC links. Rows alternate
		/// classes tr1/tr2 starting with tr1, and each entry must contain a "~" so that arr[1]
		/// exists.
		/// </summary>
		private void writeCompanyTotals(XmlTextWriter xtw, ArrayList al, string company, bool href)
		{
			string lineType = (company.Trim().ToUpper().IndexOf("OVERALL") != -1) ? "h3" : "h4";
            xtw.WriteStartElement(lineType);
			if (href)
			{
				xtw.WriteStartElement("a");
				xtw.WriteAttributeString("name", cleanCompanyName(company));
				xtw.WriteString(company);
				xtw.WriteEndElement();
			}
			else
			{
				xtw.WriteString(company);
			}
			xtw.WriteEndElement();

			xtw.WriteStartElement("table");
			string cname = null;
			for (int idx = 0; idx < al.Count; ++idx)
			{
				string[] arr = ((string)al[idx]).Split('~');
				xtw.WriteStartElement("tr");
				cname = (idx % 2 == 0) ? "tr1" : "tr2";
				xtw.WriteAttributeString("class", cname);
				string label = arr[0].Trim();
				xtw.WriteElementString("td", label);
				xtw.WriteElementString("td", string.Empty);
				string value = arr[1];
				try
				{
					decimal amt = 0;
					// Numeric values become currency in the current culture unless the label looks
					// like a count. && binds tighter than ||, so the "cost" exclusion applies only
					// to the total+word group. "Total Employees" = 1234 gives "1,234"; "Total
					// Wages" = 1234.5 gives a currency string; "Employer Cost Rate" stays plain
					// because "rate" matches first. A value that does not parse is written as is.
					if (MathUtils.TryDecimal(value, out amt))
					{
						var noCommaDollarValueLabels = new List<string> { "rate", "third party sick pay", "month", "weeks", "hours", "count" };
						var noCommaDollarValueWithContainsLabels = new List<string> { "employe", "males", "vendors", "payees", "t4", "payers", "records", "rl1s" };
						var lower = label.ToLower();
						var isNoCommaNoDollarValue = noCommaDollarValueLabels.Exists(c => lower.Contains(c)) || (lower.Contains("total") && noCommaDollarValueWithContainsLabels.Exists(c => lower.Contains(c))) && !lower.Contains("cost");
						value = isNoCommaNoDollarValue ? amt.ToString("#,#0.##########") : amt.ToString("c");
					}

				}
				catch
				{

				}
				xtw.WriteElementString("td", value);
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

		/// <summary>
		/// Creates the "ctotals0" anchor that the back links and intro text point to, then one link
		/// per non-overall key. The links use the same cleaning as the section anchors.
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
				if (company == "Overall")
				{
					continue;
				}
				xtw.WriteStartElement("li");
				xtw.WriteStartElement("a");
				xtw.WriteAttributeString("href", "#" + cleanCompanyName(company));
				xtw.WriteString(company);
				xtw.WriteEndElement();
				xtw.WriteEndElement();
			}
			xtw.WriteEndElement();
		}

		/// <summary>
		/// Keeps only letters and digits, so key "C1 (12)" becomes the anchor "C112".
		/// </summary>
		private string cleanCompanyName(string company)
		{
			string ret = string.Empty;
			for (int idx = 0; idx < company.Length; ++idx)
			{
				char c = company[idx];
				if (char.IsLetterOrDigit(c))
				{
					ret += c.ToString();
				}
			}
			return ret;
		}

		/// <summary>
		/// Turns a log segment such as "Company [EIN: 123456789]" into "(EIN: 12-3456789)". The
		/// segment must contain "[" followed by at least one ':'. When the text after the first
		/// colon starts with a comma and mentions "name", the word before the next colon becomes
		/// the label and the part after it the value, e.g. "[Id:, Name: Acme]" gives "(Name:
		/// Acme)". Blank label or value yields an empty string.
		/// </summary>
		private string ParseStack(string sa)
		{
			string[] temp = sa.Substring(sa.IndexOf("[")).Split(':');
			string info = temp[0].Replace("[", string.Empty).Trim();
			bool containsName = false;
			if (temp[1].ToLower().IndexOf("name") != -1 && temp[1].IndexOf(',') == 0)
			{
				containsName = true;
			}
			string val = temp[1].Replace("]", string.Empty).Replace(",", string.Empty).Trim();
			if (containsName && temp.Length > 2)
			{
				info = val;
				val = temp[2].Replace("]", string.Empty);
				if (val.EndsWith(","))
				{
					val = val.Remove(val.LastIndexOf(','));
				}
			}
			if (!containsName)
			{
				val = val.Replace("Name", string.Empty).Replace("name", string.Empty).Replace("NAME", string.Empty);
			}
			string ret = string.Empty;
			if (info != string.Empty && val != string.Empty)
			{
				// Only nine-character values are hyphenated. The default branch inserts at 3 and
				// then at 6 of the lengthened string, so "123456789" becomes "123-45-6789".
				if (val.Length == 9)
				{
					switch (info.Trim().ToUpper())
					{
						case "TIN":
						case "EIN": // not quite sure of the actual length, update as necessary
							val = val.Insert(2, "-");
							break;
						case "SSN": // should always show masked
						default: // unknown length
							val = val.Insert(3, "-").Insert(6, "-");
							break;
					}
				}
				ret = "(" + info + ": " + val + ")";
			}
			return ret;
		}
		
		/// <summary>
		/// Messages file is not an output in user work flow
		/// </summary>
		/// <returns></returns>
		private string writeMessagesFile()
		{
			lock(this)
			{
				try
				{
					Logger.WriteToLog("Starting to write messages from filinginfo.writemessagesfile");
					XmlTextWriter xtw = null;
					for (int idx = 1; idx <= 3; ++idx)
					{
						try
						{
							xtw = new XmlTextWriter(OutputDirectory + "messages.html", Encoding.ASCII);
							break;
						}
						catch (Exception ex)
						{
							Logger.WriteToLog(ex, "Couldn't get access to messages.html on try #" + idx.ToString() + ".  Gonna try in a second.");
							if (idx == 3)
							{
								return OutputDirectory + "messages.html";
							}
							System.Threading.Thread.Sleep(1000);
						}
					}
					xtw.WriteStartElement("html");
					xtw.WriteStartElement("head");
					xtw.WriteStartElement("style");
					xtw.WriteAttributeString("type","text/css");
					xtw.WriteString("body { background-color: #FFFFFF; }\r\n" +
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
					// A critical failure replaces the normal report: only fail.log lines
					// mentioning "ERROR MESSAGE" or "INNER" are copied.
					if (File.Exists(OutputDirectory + "fail.log"))
					{
						xtw.WriteStartElement("div");
						xtw.WriteAttributeString("class", "critical");
						xtw.WriteString("Critical Error");
						xtw.WriteEndElement();
						xtw.WriteStartElement("p");
						using (StreamReader sr = new StreamReader(OutputDirectory + "fail.log"))
						{
							string line = null;
							while ((line = sr.ReadLine()) != null)
							{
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
						// ReadLogFile sets Errors and Warnings together, so when Errors has
						// messages, Warnings is also set from the same read. When there are none,
						// the partly written file is closed and null is returned, so callers treat
						// the log as having no report.
						ReadLogFile(OutputDirectory + "log.tmp");
						if (Errors == null || Errors.Messages == null || Errors.Messages.Count == 0)
						{
							Logger.WriteToLog("No real errors found, gonna return out.");
							if (xtw != null)
							{
								Logger.WriteToLog("Found a xtw to close.");
								try
								{
									Logger.WriteToLog("Closing xtw.");

									xtw.Close();
								}
								catch (Exception ex)
								{
                                    Logger.WriteToLog("Errro while closing out xtw on premature close.", ex);
								}
							}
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
						this.writeMessages(xtw, Errors.Messages, Errors.Order, "errors");
						this.writeMessages(xtw, Warnings.Messages, Warnings.Order, "warnings");
					}
					xtw.WriteEndElement();
					xtw.WriteEndElement();
					xtw.Close();
					Logger.WriteToLog("Finished writing messages from writemessagesfile");
					return OutputDirectory + "messages.html";
				}
				catch(Exception ex)
				{
					Logger.WriteToLog(ex, "Error writing messages");
					throw ex;
				}
			}
		}

		/// <summary>
		/// The heading becomes both the div class and the anchor name that the "#errors" and
		/// "#warnings" links target. Keys are visited in first-seen order from alist. An empty list
		/// prints a "no warnings" or "no errors" notice, chosen by whether the heading contains
		/// "WARN".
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
			bool indent = false;
			string first = null;
			foreach (string key in alist)
			{
				ArrayList al = (ArrayList)ht[key];
				if (al == null || al.Count == 0)
				{
					continue;
				}
				// Once a company key has been seen, later employee or vendor keys are indented
				// under it. A new company key resets the indent, and any other key keeps the
				// previous indent state. Employee keys before the first company are not indented.
				if (first != null && (key.ToUpper().IndexOf("EMPLOYEE") != -1 || key.ToUpper().IndexOf("VENDOR") != -1))
				{
					indent = true;
				}
				else
				{
					if (key.ToUpper().IndexOf("COMPANY") != -1)
					{
						first = key;
						indent = false;
					}
				}
				xtw.WriteElementString("p", string.Empty);
				if (indent)
				{
					xtw.WriteStartElement("div");
					xtw.WriteAttributeString("class", "indent");
				}
				xtw.WriteElementString("b", key);
				xtw.WriteStartElement("ul");
				foreach (string msg in al)
				{
					xtw.WriteElementString("li", msg);
				}
				xtw.WriteEndElement();
				if (indent)
				{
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
		/// A missing file sets Errors to null and leaves Warnings unchanged. Each record takes
		/// three lines: a context line of '~'-separated segments, a "severity~field~text" message
		/// line, and a third line that is read and discarded. The message line must exist and have
		/// at least three parts.
		/// </summary>
		public void ReadLogFile(string logFile)
		{
			if ( !File.Exists(logFile) )
			{
				Errors = null;
				return;
			}

			Hashtable errorHash = new Hashtable();
			ArrayList errOrder = new ArrayList();
			Hashtable warnHash = new Hashtable();
			ArrayList warnOrder = new ArrayList();

			using (StreamReader sr = new StreamReader(logFile))
			{
				string cline = null;
				string[] arr = null;
				Hashtable firstMessage = new Hashtable();
				while ((cline = sr.ReadLine()) != null)
				{
					if (cline.Trim() == string.Empty)
					{
						continue;
					}
					string submit = null;
					string company = null;
					string emp = null;
					string vendor = null;
					arr = cline.Split('~');
					// For each slot, the first matching segment wins. Page fills the company slot
					// and Line fills the employee slot when those slots are still empty.
					foreach (string s in arr)
					{
						if (submit == null)
						{
							if ( s.ToLower().StartsWith("submitter") && s.IndexOf("[") != -1 )
							{
								submit = "Submitter " + this.ParseStack(s);
							}
						}
						if (company == null)
						{
							if ( s.ToLower().StartsWith("company") && s.IndexOf("[") != -1 )
							{
								string temp = this.ParseStack(s);
								if ( temp.Split(':')[0] == "(CompanyName" )
								{
									temp = temp.Replace("CompanyName: ", string.Empty);
								}
								company = "Company " + temp;
							}
						}
						if (emp == null)
						{
							if ( s.ToLower().StartsWith("employee") && s.IndexOf("[") != -1 )
							{
								string temp = this.ParseStack(s);
								if ( temp.Split(':')[0] == "(EmployeeName" )
								{
									temp = temp.Replace("EmployeeName: ", string.Empty);
								}
								emp = "Employee " + temp;
							}
						}
						if (company == null)
						{
							if ( s.ToLower().StartsWith("page") && s.IndexOf("[") != -1)
							{
								company = "Page " + this.ParseStack(s);
							}
						}
						if (emp == null)
						{
							if ( s.ToLower().StartsWith("line") && s.IndexOf("[") != -1)
							{
								emp = "Line " + this.ParseStack(s);
							}
						}
						if (vendor == null)
						{
							if ( s.ToLower().StartsWith("vendor") && s.IndexOf("[") != -1)
							{
								vendor = "Vendor " + this.ParseStack(s);
							}
						}
					}
					// The grouping key prefers employee or line, then vendor, then company or
					// page, then submitter, then "General". A company or submitter record starts a
					// new scope for duplicate suppression.
					string id = "General";
					if (emp != null)
					{
						id = emp;
					}
					else
					{
						if (vendor != null)
						{
							id = vendor;
						}
						else
						{
							if (company != null)
							{
								id = company;
								firstMessage.Clear();
							}
							else
							{
								if (submit != null)
								{
									id = submit;
									firstMessage.Clear();
								}
							}
						}
					}
					cline = sr.ReadLine();
					// get ArrMessageProps
					arr = cline.Split('~');
					bool fatal = false;
					if (arr[0].Trim().ToUpper() == "ERROR")
					{
						fatal = true;
					}
					string msg = null;
					string temporaryPrimaryDetail = null;
					string uppercaseString = arr[2].ToUpper();
					if (uppercaseString.IndexOf("NO VALUE OR DEFAULT VALUE") != -1)
					{
						msg = "Missing the " + arr[1].Trim() + ".";
						temporaryPrimaryDetail = "Missing " + arr[1].Trim();
					}
					else
					{
						if (uppercaseString.IndexOf("SHORTENED BECAUSE") != -1)
						{
							if (arr[1].ToLower().IndexOf("address") != -1 || arr[1].ToLower().IndexOf("name") != -1 || arr[1].ToLower().IndexOf("zip") != -1 || arr[1].ToLower().IndexOf("vendorna") != -1)
							{
								// Truncation notices for address, name, zip and vendor-name fields
								// are dropped entirely, including their third line.
								sr.ReadLine();
								continue;
							}
							// "VAL=" is found case-insensitively, but "len=" must be lowercase.
							// Text ending in "VAL=ABCDEFG len=5" gives max length "5" and value
							// "ABCDEFG " (with a trailing space).
							string val = arr[2].Substring(uppercaseString.IndexOf("VAL=") + 4);
							string len = val.Substring(val.IndexOf("len=") + 4);
							val = val.Substring(0, val.IndexOf("len="));
							msg = "The " + arr[1].Trim() + " was shortened because it was longer than the maximum length.  The maximum length is " + len.ToLower() + ", however, the value is " + val + ".";
							temporaryPrimaryDetail = "Too Long " + arr[1].Trim();
						}
						else
						{
							msg = string.IsNullOrWhiteSpace(arr[1]) ? arr[2] : arr[2] + ": " + arr[1];
						}
					}
					// Missing or too-long details reported at company, submitter or general level
					// are remembered. The same detail for an employee or vendor in that scope is
					// then skipped, so it is not repeated under every employee.
					if (temporaryPrimaryDetail != null)
					{
						if (vendor == null && emp == null)
						{
							firstMessage[temporaryPrimaryDetail] = true;
						}
						else
						{
							if (firstMessage.Contains(temporaryPrimaryDetail))
							{
								sr.ReadLine();
								continue;
							}
						}
					}
					// Only a severity of "ERROR" (trimmed, any case) counts as an error; every
					// other severity is a warning. Order lists keep the first appearance of each
					// key, and repeated messages under one key are stored once.
					Hashtable workHash = warnHash;
					ArrayList workOrder = warnOrder;
					if (fatal)
					{
						workHash = errorHash;
						workOrder = errOrder;
					}
					if (!workOrder.Contains(id))
					{
						workOrder.Add(id);
					}
					ArrayList al = (ArrayList)workHash[id];
					if (al == null)
					{
						al = new ArrayList();
					}
					if (!al.Contains(msg))
					{
						al.Add(msg);
					}
					workHash[id] = al;
					sr.ReadLine();
				}
			}
			// Both collections are replaced, so results from earlier reads are discarded.
			Warnings = new MessageInfo(warnHash, warnOrder);
			Errors = new MessageInfo(errorHash, errOrder);
		}
		
		/// <summary>
		/// Both filings need a non-null SpecGroup. The "1" prefix sets filings whose abbreviation
		/// is "US" apart from the others. The comparison runs from the other object's key to this
		/// one's, so an ascending sort with this method lists keys from highest to lowest.
		/// Non-FilingInfo objects are compared by their ToString text.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}
			string sortKey = (JurisdictionAbbr == "US" ? "1" : "") + SpecGroup.Name;
			if (obj is FilingInfo)
			{
				FilingInfo comparing = (FilingInfo)obj;

				return ((comparing.JurisdictionAbbr == "US" ? "1" : "") + comparing.SpecGroup.Name).CompareTo(sortKey);
			}
			return obj.ToString().CompareTo(sortKey);
		}
    }
}
