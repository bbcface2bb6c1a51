using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Syvetix.GSUtils;
using Syvetix.StandAloneFiler;

namespace Syvetix.EEO
{
	/// <summary>
	/// Builds EEO filings (tax type "EEO"): reads each company of the payroll input XML into the
	/// EEO model and writes its EEO-1 (Component 1) report as a data file, with tot.tmp and log.tmp
	/// beside it as the other creators write them.
	/// <para>
	/// Input: each Company element carries, as fields with a Value attribute, ID, Name, EIN,
	/// Address1, Address2, City, County, State, Zip, Phone, CompanyNumber (the EEOC's 7-character
	/// number; left out by a first-time filer), NAICS (6 digits), UnitNumber and FirstTime (of its
	/// headquarters, which is the company's own address), and StartDate and EndDate (the pay period
	/// of the workforce snapshot, yyyy-MM-dd; the reporting date when left out). Location elements
	/// under the Company carry ID, Name, EIN (the company's when left out), the address fields,
	/// County, Phone, UnitNumber and FirstTime ("true" for an establishment never reported before).
	/// Employee elements carry ID, FirstName, LastName, LocationID (the headquarters when left
	/// out), Gender, Ethnicity and JobClass (member names of those enums), HireDate,
	/// TerminationDate, RehireDate and Inactive.
	/// </para>
	/// <para>
	/// Counted: every employee not Inactive who was on the payroll in the pay period (hired by its
	/// end, not terminated before its start unless rehired since). A location whose address (with
	/// the EIN, ignoring case) was already seen is counted with the first location at that address.
	/// An employee who can't be reported (unknown location, missing or non-EEO-1 gender, ethnicity
	/// or job category) and a company or establishment missing what the report needs are errors in
	/// log.tmp.
	/// </para>
	/// <para>
	/// Output file EEO1_yyyy.txt (ASCII, CRLF lines), one fixed-width record of 1159 characters for
	/// each report. A company with one establishment has one record with status 1. A multi-site
	/// employer has a consolidated record (status 2) with the headquarters' name and address, the
	/// headquarters record (status 3) and one record for each other establishment (status 4 with
	/// 50 or more employees, status 8 with fewer). Text is left-aligned and space-filled, numbers
	/// are zero-filled; positions are 1-based:
	/// 1 status code; 2-8 company number; 9-15 unit number (blank for a first-time unit);
	/// 16-50 name; 51-84 address; 85-109 address 2; 110-129 city; 130-147 county; 148-149 state;
	/// 150-154 ZIP code; 155-163 EIN (digits); 164-169 NAICS code; then from 170, 6 digits each,
	/// eleven lines of 15 counts: the ten job categories in JobClassification order (Executive/
	/// Senior Level Officials and Managers, First/Mid-Level Officials and Managers, Professionals,
	/// Technicians, Sales Workers, Administrative Support Workers, Craft Workers, Operatives,
	/// Laborers and Helpers, Service Workers) and the total line. The 15 counts of a line are the
	/// EEO-1 columns: A Hispanic or Latino male, B Hispanic or Latino female; C-H male, I-N female,
	/// each not Hispanic or Latino: White, Black or African American, Native Hawaiian or Other
	/// Pacific Islander, Asian, American Indian or Alaska Native, Two or More Races; O total.
	/// </para>
	/// </summary>
	public class EEOCCreator : ICreator
	{
		/// <summary>
		/// The race columns C-H (and I-N) in EEO-1 order. Hispanic has columns A and B of its own,
		/// and Other has no column.
		/// </summary>
		private static readonly EthnicOrigin[] raceColumns = { EthnicOrigin.White, EthnicOrigin.Black,
			EthnicOrigin.NativeHawaiian, EthnicOrigin.Asian, EthnicOrigin.AmericanIndian, EthnicOrigin.TwoOrMoreRaces };

		private const int categories = 10;
		private const int cells = 14;

		/// <summary>
		/// Claims the filings that InternetSubmitter sends as EEO.
		/// </summary>
		public bool ClaimResponsibility(FilingInfo fiToBuild)
		{
			return fiToBuild.TaxType == "EEO";
		}

		/// <summary>
		/// Progress runs 1 to 3 of 3. OutputFile is the full path of the data file, which is
		/// written even when log.tmp lists errors.
		/// </summary>
		public void Build(FilingInfo fiToBuild, FilingInfoDelegate callback, out string OutputFile)
		{
			Logger.WriteToLog("Building EEO-1 report from " + fiToBuild.InputXML);
			XDocument input = XDocument.Load(fiToBuild.InputXML);
			if (callback != null)
			{
				callback(1, 3);
			}

			List<string> log = new List<string>();
			List<XElement> totals = new List<XElement>();
			int[] overall = new int[3];
			OutputFile = fiToBuild.OutputDirectory + "EEO1_" + fiToBuild.RepDate.Year + ".txt";
			using (StreamWriter file = new StreamWriter(OutputFile, false, Encoding.ASCII))
			{
				file.NewLine = "\r\n";
				foreach (XElement company in input.Descendants("Company"))
				{
					EEOState state = this.ReadCompany(company, fiToBuild.RepDate, log);
					this.WriteReports(state, file, totals, overall);
				}
			}
			if (callback != null)
			{
				callback(2, 3);
			}

			// Overall totals come first, so FileBuilder takes its employee count from them.
			XElement root = new XElement("Totals");
			root.Add(Total("", "Total Employees", overall[0]), Total("", "Total Males", overall[1]), Total("", "Total Females", overall[2]));
			root.Add(totals.ToArray());
			new XDocument(root).Save(fiToBuild.OutputDirectory + "tot.tmp");
			if (log.Count > 0)
			{
				File.WriteAllLines(fiToBuild.OutputDirectory + "log.tmp", log.ToArray());
			}
			Logger.WriteToLog(string.Format("EEO-1 report {0} built: {1} employees, {2} messages.", OutputFile, overall[0], log.Count / 3));
			if (callback != null)
			{
				callback(3, 3);
			}
		}

		/// <summary>
		/// Reads one Company element into an EEOState: the company, its locations (the
		/// headquarters under PrimaryLocation first) and the employees it counts, each with
		/// LocationID set to the establishment it is counted under.
		/// </summary>
		private EEOState ReadCompany(XElement company, DateTime repDate, List<string> log)
		{
			EEOState state = new EEOState();
			TypicaCompany tc = new TypicaCompany();
			tc.CompanyID = Field(company, "ID");
			tc.CompanyName = Field(company, "Name");
			tc.EIN = Field(company, "EIN");
			tc.Address1 = Field(company, "Address1");
			tc.Address2 = Field(company, "Address2");
			tc.City = Field(company, "City");
			tc.County = Field(company, "County");
			tc.State = Field(company, "State");
			tc.Zip = Field(company, "Zip");
			tc.Phone = Field(company, "Phone");
			tc.StartDate = Date(Field(company, "StartDate"), repDate);
			tc.EndDate = Date(Field(company, "EndDate"), repDate);
			tc.IncludedEmployees = new List<TypicaEmployee>();
			state.CompanyInformation = tc;
			state.EEOStart = tc.StartDate;
			state.EEOEnd = tc.EndDate;

			// The setters check the lengths and throw the text to show.
			try
			{
				state.NAICS = Field(company, "NAICS");
			}
			catch (UserFriendlyException ex)
			{
				Message(log, "Company", tc.CompanyName, ex.Message, "Company ID: " + tc.CompanyID);
			}
			string number = Field(company, "CompanyNumber");
			if (!string.IsNullOrEmpty(number))
			{
				try
				{
					state.CompanyNumber = number;
				}
				catch (UserFriendlyException ex)
				{
					Message(log, "Company", tc.CompanyName, ex.Message, "Company ID: " + tc.CompanyID);
				}
			}

			state.WorkLocationIDsToLocationInfoDict = new Dictionary<string, LocationInformation>();
			this.AddLocation(state, ReadLocation(company, state.PrimaryLocation, tc.EIN));
			foreach (XElement location in company.Elements("Location"))
			{
				this.AddLocation(state, ReadLocation(location, Field(location, "ID"), tc.EIN));
			}
			foreach (LocationInformation li in state.WorkLocationIDsToLocationInfoDict.Values)
			{
				if (state.ShouldRemapThisLocationID.ContainsKey(li.LocationID) || li.Complete)
				{
					continue;
				}
				string text = li.CompleteButUnitNumber
					? "has been reported before but has no EEOC unit number; give its unit number, or mark it FirstTime if it has never been reported."
					: "needs its name, address, city, state, ZIP code, phone, county and, unless it is reported for the first time, its EEOC unit number.";
				Message(log, "Company", tc.CompanyName, string.Format("Establishment {0} ({1}) {2}", li.LocationID, li.EstablishmentName, text), "Location ID: " + li.LocationID);
			}

			foreach (XElement employee in company.Elements("Employee"))
			{
				TypicaEmployee te = this.ReadEmployee(state, employee, log);
				if (te != null)
				{
					tc.IncludedEmployees.Add(te);
				}
			}
			return state;
		}

		private static LocationInformation ReadLocation(XElement element, string id, string companyEIN)
		{
			LocationInformation li = new LocationInformation(id);
			li.EstablishmentName = Field(element, "Name");
			li.EIN = Field(element, "EIN");
			if (string.IsNullOrEmpty(li.EIN))
			{
				li.EIN = companyEIN;
			}
			li.Address1 = Field(element, "Address1");
			li.Address2 = Field(element, "Address2");
			li.City = Field(element, "City");
			li.State = Field(element, "State");
			li.Zip = Field(element, "Zip");
			li.County = Field(element, "County");
			li.Phone = Field(element, "Phone");
			li.UnitNumber = Field(element, "UnitNumber");
			li.FirstTime = string.Equals(Field(element, "FirstTime"), "true", StringComparison.OrdinalIgnoreCase);
			return li;
		}

		/// <summary>
		/// Registers the location; one at an address already seen is remapped to the first
		/// location there.
		/// </summary>
		private void AddLocation(EEOState state, LocationInformation li)
		{
			state.WorkLocationIDsToLocationInfoDict[li.LocationID] = li;
			AddressKey key = new AddressKey(li);
			string first;
			if (state.SeenAddresses.TryGetValue(key, out first))
			{
				state.ShouldRemapThisLocationID[li.LocationID] = first;
			}
			else
			{
				state.SeenAddresses[key] = li.LocationID;
			}
		}

		/// <summary>
		/// The employee to count, or null for one not on the payroll in the pay period and for one
		/// that can't be reported, which gets an error in the log.
		/// </summary>
		private TypicaEmployee ReadEmployee(EEOState state, XElement employee, List<string> log)
		{
			TypicaEmployee te = new TypicaEmployee();
			te.EmployeeID = Field(employee, "ID");
			te.FirstName = Field(employee, "FirstName");
			te.LastName = Field(employee, "LastName");
			te.LocationID = Field(employee, "LocationID");
			te.HireDate = Date(Field(employee, "HireDate"), DateTime.MinValue);
			te.TerminationDate = Date(Field(employee, "TerminationDate"), DateTime.MinValue);
			te.RehireDate = Date(Field(employee, "RehireDate"), DateTime.MinValue);
			te.Inactive = string.Equals(Field(employee, "Inactive"), "true", StringComparison.OrdinalIgnoreCase);
			bool employed = te.HireDate <= state.EEOEnd
				&& (te.TerminationDate == DateTime.MinValue || te.TerminationDate >= state.EEOStart || te.RehireDate > te.TerminationDate);
			te.Include = !te.Inactive && employed;
			if (!te.Include)
			{
				return null;
			}

			List<string> problems = new List<string>();
			if (!TryEnum(Field(employee, "Gender"), out te.Gender))
			{
				problems.Add("The gender is missing or is not Male or Female.");
			}
			if (!TryEnum(Field(employee, "Ethnicity"), out te.Ethnicity) || te.Ethnicity == EthnicOrigin.Other)
			{
				// The names but the last, Other.
				problems.Add("The race/ethnicity is missing or is not one of the EEO-1 categories (" + string.Join(", ", Enum.GetNames(typeof(EthnicOrigin)), 0, (int)EthnicOrigin.Other) + ").");
			}
			if (!TryEnum(Field(employee, "JobClass"), out te.JobClass))
			{
				problems.Add("The job category is missing or is not one of the EEO-1 categories (" + string.Join(", ", Enum.GetNames(typeof(JobClassification))) + ").");
			}
			string id = string.IsNullOrEmpty(te.LocationID) ? state.PrimaryLocation : te.LocationID;
			if (!state.WorkLocationIDsToLocationInfoDict.ContainsKey(id))
			{
				problems.Add("The work location " + id + " is not one of the company's locations.");
			}
			else if (state.ShouldRemapThisLocationID.ContainsKey(id))
			{
				id = state.ShouldRemapThisLocationID[id];
			}
			te.LocationID = id;
			foreach (string problem in problems)
			{
				Message(log, "Employee", te.FirstAndLastName, problem, "Employee ID: " + te.EmployeeID);
			}
			return problems.Count == 0 ? te : null;
		}

		/// <summary>
		/// Writes the company's records and adds each establishment's totals, keyed by its
		/// location ID and the company EIN, to the tot.tmp list.
		/// </summary>
		private void WriteReports(EEOState state, StreamWriter file, List<XElement> totals, int[] overall)
		{
			TypicaCompany tc = state.CompanyInformation;
			List<LocationInformation> establishments = new List<LocationInformation>();
			foreach (LocationInformation li in state.WorkLocationIDsToLocationInfoDict.Values)
			{
				if (!state.ShouldRemapThisLocationID.ContainsKey(li.LocationID))
				{
					establishments.Add(li);
				}
			}
			state.MultiSiteEmployer = establishments.Count > 1;

			int[,] company = Count(tc.IncludedEmployees, null);
			LocationInformation primary = state.WorkLocationIDsToLocationInfoDict[state.PrimaryLocation];
			if (state.MultiSiteEmployer)
			{
				WriteRecord(file, 2, state, primary, company);
			}
			foreach (LocationInformation li in establishments)
			{
				int[,] counts = Count(tc.IncludedEmployees, li.LocationID);
				int employees = Sum(counts, 0, cells);
				if (!state.MultiSiteEmployer)
				{
					li.StatusCode = 1;
				}
				else if (li == primary)
				{
					li.StatusCode = 3;
				}
				else
				{
					li.StatusCode = employees >= 50 ? 4 : 8;
				}
				WriteRecord(file, li.StatusCode, state, li, counts);

				int males = Sum(counts, 0, 1) + Sum(counts, 2, 8);
				totals.Add(Total(tc.EIN, "(" + li.LocationID + ") Total Employees", employees));
				totals.Add(Total(tc.EIN, "(" + li.LocationID + ") Total Males", males));
				totals.Add(Total(tc.EIN, "(" + li.LocationID + ") Total Females", employees - males));
				overall[0] += employees;
				overall[1] += males;
				overall[2] += employees - males;
			}
		}

		/// <summary>
		/// Counts by job category and EEO-1 column (A-N) of the employees at the location, or of
		/// all employees when locationID is null.
		/// </summary>
		private static int[,] Count(List<TypicaEmployee> employees, string locationID)
		{
			int[,] counts = new int[categories, cells];
			foreach (TypicaEmployee te in employees)
			{
				if (locationID != null && te.LocationID != locationID)
				{
					continue;
				}
				int column;
				if (te.Ethnicity == EthnicOrigin.Hispanic)
				{
					column = te.Gender == Gender.Male ? 0 : 1;
				}
				else
				{
					column = (te.Gender == Gender.Male ? 2 : 8) + Array.IndexOf(raceColumns, te.Ethnicity);
				}
				counts[(int)te.JobClass, column]++;
			}
			return counts;
		}

		/// <summary>
		/// The sum over all job categories of the columns from first up to (not including) last.
		/// </summary>
		private static int Sum(int[,] counts, int first, int last)
		{
			int sum = 0;
			for (int row = 0; row < categories; row++)
			{
				for (int column = first; column < last; column++)
				{
					sum += counts[row, column];
				}
			}
			return sum;
		}

		private static void WriteRecord(StreamWriter file, int status, EEOState state, LocationInformation li, int[,] counts)
		{
			StringBuilder record = new StringBuilder();
			record.Append(status);
			record.Append(Text(state.CompanyNumber, 7));
			record.Append(Text(li.FirstTime ? null : li.UnitNumber, 7));
			record.Append(Text(li.EstablishmentName, 35));
			record.Append(Text(li.Address1, 34));
			record.Append(Text(li.Address2, 25));
			record.Append(Text(li.City, 20));
			record.Append(Text(li.County, 18));
			record.Append(Text(li.State, 2));
			record.Append(Text(Digits(li.Zip), 5));
			record.Append(Text(Digits(li.EIN), 9));
			record.Append(Text(state.NAICS, 6));
			int[] columnTotals = new int[cells + 1];
			for (int row = 0; row < categories; row++)
			{
				int rowTotal = 0;
				for (int column = 0; column < cells; column++)
				{
					record.Append(counts[row, column].ToString("D6"));
					rowTotal += counts[row, column];
					columnTotals[column] += counts[row, column];
				}
				record.Append(rowTotal.ToString("D6"));
				columnTotals[cells] += rowTotal;
			}
			foreach (int total in columnTotals)
			{
				record.Append(total.ToString("D6"));
			}
			file.WriteLine(record.ToString());
		}

		/// <summary>
		/// Adds a three-line log.tmp entry as FilingInfo.ReadLogFile reads it: the stack naming
		/// the company or employee, "Error~field~text", and a line it skips.
		/// </summary>
		private static void Message(List<string> log, string level, string name, string text, string where)
		{
			log.Add(string.Format("~{0}[{0}Name:{1} ,]", level, name));
			log.Add("Error~  ~ " + text + " ");
			log.Add(where);
		}

		private static XElement Total(string companyID, string name, int value)
		{
			return new XElement("Total", new XAttribute("CompanyID", companyID ?? ""), new XAttribute("Name", name), new XAttribute("Value", value));
		}

		/// <summary>
		/// The Value attribute of the element's child field, or null when there is none.
		/// </summary>
		private static string Field(XElement element, string name)
		{
			XElement field = element.Element(name);
			return field == null ? null : (string)field.Attribute("Value");
		}

		private static DateTime Date(string value, DateTime missing)
		{
			DateTime date;
			return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : missing;
		}

		private static bool TryEnum<T>(string value, out T result) where T : struct
		{
			return Enum.TryParse(value, true, out result) && Enum.IsDefined(typeof(T), result);
		}

		private static string Digits(string value)
		{
			StringBuilder digits = new StringBuilder();
			foreach (char c in value ?? "")
			{
				if (char.IsDigit(c))
				{
					digits.Append(c);
				}
			}
			return digits.ToString();
		}

		/// <summary>
		/// The value left-aligned in a field of the width, cut or filled with spaces.
		/// </summary>
		private static string Text(string value, int width)
		{
			return (value ?? "").PadRight(width).Substring(0, width);
		}
	}
}
