/*
 * Drives the EEO-1 report builder end to end on a copied sample company. Each test edits the
 * sample XML through ChangedSample and hands the saved path to Filing, which makes a fresh output
 * folder. Build then writes the report, records its path on the filing and returns the fixed-width
 * records. The checks then read counts at chosen cells, status codes from each record's first
 * character, and the totals, messages and error lists left on the filing. Cell is the one place
 * that knows the record layout, so every count check goes through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Syvetix.EEO;
using Syvetix.StandAloneFiler;
using Xunit;

namespace StandAloneFiler.Tests
{
    public class EeoTests
    {
        /// <summary>
        /// The last line and last column of the 11-by-15 grid that Cell reads, so Cell(r,
        /// TotalLine, TotalColumn) is a record's grand total.
        /// </summary>
        private const int TotalLine = 10, TotalColumn = 14;

        /// <summary>
        /// An EEO filing as FileBuilder hands it to its creator: input XML, tax type, reporting
        /// date, and the output folder made.
        /// </summary>
        private static FilingInfo Filing(string inputXML)
        {
            // OutputDirectory is written with backslashes, which FilingInfo's readers find under
            // Mono only with MONO_IOMAP=all.
            Assert.True(Path.DirectorySeparatorChar == '\\' || Environment.GetEnvironmentVariable("MONO_IOMAP") == "all", "Run the tests with MONO_IOMAP=all, as .ci/run does.");
            // Each filing starts from a new data directory, and its output folder is created
            // before Build writes the report there; later reads of log.tmp and the totals come
            // from that same folder.
            TestFolders.NewDataDirectory();
            FilingInfo fi = new FilingInfo();
            fi.ActualCompanyName = "Example Widgets Inc";
            // An "EEO" spec group is what ClaimResponsibility accepts; the first test shows a "W2"
            // group being refused.
            fi.SpecGroup = new SpecGroup("EEO", "", "US");
            fi.RepDate = new DateTime(2025, 12, 31);
            fi.InputXML = inputXML;
            Directory.CreateDirectory(fi.OutputDirectory);
            return fi;
        }

        /// <summary>
        /// The sample input changed by the test, saved beside the copied sample.
        /// </summary>
        private static string ChangedSample(Action<XElement> change)
        {
            // Only the copy is edited and saved back, so the sample itself is the same for every
            // test.
            string input = TestFolders.CopySample("eeo") + "input.xml";
            XDocument doc = XDocument.Load(input);
            // Single throws unless the sample has exactly one Company element, so every change
            // works on that one company.
            change(doc.Descendants("Company").Single());
            doc.Save(input);
            return input;
        }

        private static XElement Employee(XElement company, string id)
        {
            // Matches on the Value attribute of the ID child. Single throws if no employee, or
            // more than one, has that ID; callers look up E3 before copying it for that reason.
            return company.Elements("Employee").Single(e => (string)e.Element("ID").Attribute("Value") == id);
        }

        private static void Set(XElement element, string field, string value)
        {
            // Setting null removes the first child of that name, if there is one, so the add below
            // replaces the field rather than leaving a second one. The input keeps values in a
            // Value attribute, not as element text.
            element.SetElementValue(field, null);
            element.Add(new XElement(field, new XAttribute("Value", value)));
        }

        private static string[] Build(FilingInfo fi)
        {
            string output;
            // The creator returns the written file's path through output; it is stored on the
            // filing, where the first test checks its name.
            new EEOCCreator().Build(fi, null, out output);
            fi.OutputFileName = output;
            return File.ReadAllLines(output);
        }

        private static List<string> Strings(object list)
        {
            // Totals and error lists come back as untyped ArrayLists; Cast throws if an entry is
            // not a string.
            return ((ArrayList)list).Cast<string>().ToList();
        }

        /// <summary>
        /// The count of a record at a job category line (10: total line) and EEO-1 column (14: O).
        /// </summary>
        private static int Cell(string record, int line, int column)
        {
            return int.Parse(record.Substring(169 + (line * 15 + column) * 6, 6));
        }

        [Fact]
        public void SampleGivesTheCountsOfEachEstablishment()
        {
            FilingInfo fi = Filing(TestFolders.CopySample("eeo") + "input.xml");
            Assert.True(new EEOCCreator().ClaimResponsibility(fi));
            Assert.False(new EEOCCreator().ClaimResponsibility(new FilingInfo { SpecGroup = new SpecGroup("W2", "", "US") }));

            string[] records = Build(fi);

            Assert.Equal(fi.OutputDirectory + "EEO1_2025.txt", fi.OutputFileName);
            // One status code per record: the consolidated record (2), the headquarters (3), then
            // each other establishment, which with fewer than 50 employees is 8.
            Assert.Equal("2388", string.Concat(records.Select(r => r[0])));
            Assert.All(records, r => Assert.Equal(1159, r.Length));
            Assert.Equal("1234567", records[0].Substring(1, 7));
            Assert.Equal("332710", records[0].Substring(163, 6));
            // Consolidated: everyone on the payroll in the pay period (Drew Hill left before it).
            Assert.Equal(7, Cell(records[0], TotalLine, TotalColumn));
            // Headquarters: a White woman executive (I) and a Black man in administrative support (D).
            Assert.Equal("7000001Example Widgets Inc", records[1].Substring(8, 26));
            Assert.Equal(1, Cell(records[1], 0, 8));
            Assert.Equal(1, Cell(records[1], 5, 3));
            Assert.Equal(2, Cell(records[1], TotalLine, TotalColumn));
            // North Plant: two Hispanic operatives (A, B) and an Asian man technician (F).
            Assert.Equal("7000002North Plant", records[2].Substring(8, 18));
            Assert.Equal(1, Cell(records[2], 7, 0));
            Assert.Equal(1, Cell(records[2], 7, 1));
            Assert.Equal(2, Cell(records[2], 7, TotalColumn));
            Assert.Equal(1, Cell(records[2], 3, 5));
            Assert.Equal(3, Cell(records[2], TotalLine, TotalColumn));
            // South Depot, reported for the first time: no unit number.
            Assert.Equal("       South Depot", records[3].Substring(8, 18));
            Assert.Equal(1, Cell(records[3], 8, 7));
            Assert.Equal(1, Cell(records[3], 1, 12));
            // The two employees sit in columns 12 and 7 of the total line, and together they make
            // the establishment's total of 2.
            Assert.Equal(2, Cell(records[3], TotalLine, 12) + Cell(records[3], TotalLine, 7));
            Assert.Equal(2, Cell(records[3], TotalLine, TotalColumn));

            // The wizard's totals and messages.
            Assert.NotNull(fi.GetTotalsFile());
            // GetTotalsFile fills fi.Totals, keyed by "Overall" and by each location code followed
            // by a bracketed identifier.
            Assert.Equal(new[] { "Total Employees~7", "Total Males~4", "Total Females~3" }, Strings(fi.Totals["Overall"]));
            Assert.Equal(new[] { "Total Employees~3", "Total Males~2", "Total Females~1" }, Strings(fi.Totals["NORTH (12-3456789)"]));
            // A build that logged nothing leaves no messages file; the last test gets one once
            // errors are logged.
            Assert.Null(fi.GetMessagesFile());
        }

        [Fact]
        public void LocationAtAnAddressAlreadySeenIsCountedWithTheFirst()
        {
            string input = ChangedSample(company =>
            {
                XElement north = company.Elements("Location").First();
                XElement dock = new XElement(north);
                Set(dock, "ID", "NORTH-DOCK");
                Set(dock, "Name", "North Dock");
                // Only the ID, the name and two address fields are replaced on the copy of the
                // first location; the rest of its fields stay as copied.
                Set(dock, "Address1", "500 INDUSTRIAL WAY");
                Set(dock, "City", "RIVERSIDE");
                north.AddAfterSelf(dock);
                Set(Employee(company, "E5"), "LocationID", "NORTH-DOCK");
                // A location code for the main office, at the company's own address.
                company.Add(new XElement("Location", new XElement("ID", new XAttribute("Value", "OFFICE")),
                    company.Elements().Where(e => new[] { "Name", "Address1", "City", "County", "State", "Zip", "Phone" }.Contains(e.Name.LocalName))));
                Set(Employee(company, "E2"), "LocationID", "OFFICE");
            });
            FilingInfo fi = Filing(input);

            string[] records = Build(fi);

            // Still four records with the same codes, so neither added location code became an
            // establishment of its own.
            Assert.Equal("2388", string.Concat(records.Select(r => r[0])));
            // The headquarters and North counts match the unedited sample, so moving E5 and E2 to
            // the new codes changed no establishment's figures.
            Assert.Equal(2, Cell(records[1], TotalLine, TotalColumn));
            Assert.Equal(1, Cell(records[1], 5, 3));
            Assert.StartsWith("North Plant", records[2].Substring(15));
            Assert.Equal(3, Cell(records[2], TotalLine, TotalColumn));
            Assert.Equal(1, Cell(records[2], 3, 5));
            fi.GetTotalsFile();
            // Only four keys remain, with none for NORTH-DOCK or OFFICE, so both codes were
            // counted under establishments that already existed.
            Assert.Equal(new[] { "NORTH (12-3456789)", "Overall", "PRIMARY (12-3456789)", "SOUTH (12-3456789)" }, fi.Totals.Keys.Cast<string>());
        }

        [Fact]
        public void StatusCodesFollowTheEstablishments()
        {
            // Without other locations the company files one single-establishment report.
            FilingInfo single = Filing(ChangedSample(company =>
            {
                // With every Location and every LocationID gone, the company has no establishment
                // but itself.
                company.Elements("Location").Remove();
                company.Descendants("LocationID").Remove();
            }));
            string[] records = Build(single);
            Assert.Single(records);
            // Status 1 is the single-establishment report, and it carries all seven employees.
            Assert.Equal('1', records[0][0]);
            Assert.Equal(7, Cell(records[0], TotalLine, TotalColumn));

            // With 50 employees an establishment is a status 4 report, below it status 8.
            FilingInfo large = Filing(ChangedSample(company =>
            {
                XElement e3 = Employee(company, "E3");
                // North's 3 plus 47 copies of E3 give exactly 50, which is enough for status 4;
                // E3's column rises from 1 to 48.
                for (int i = 0; i < 47; i++)
                    company.Add(new XElement(e3));
            }));
            records = Build(large);
            // Only North's code changes, from 8 to 4.
            Assert.Equal("2348", string.Concat(records.Select(r => r[0])));
            Assert.Equal(50, Cell(records[2], TotalLine, TotalColumn));
            Assert.Equal(48, Cell(records[2], TotalLine, 0));
        }

        [Fact]
        public void PayPeriodDecidesWhoIsCounted()
        {
            FilingInfo fi = Filing(ChangedSample(company =>
            {
                Set(Employee(company, "E8"), "RehireDate", "2025-11-03");
                Set(Employee(company, "E1"), "Inactive", "true");
                Set(Employee(company, "E2"), "HireDate", "2025-12-15");
                Set(Employee(company, "E7"), "TerminationDate", "2025-12-01");
            }));

            string[] records = Build(fi);

            // The headquarters falls from 2 to 0 and South rises from 2 to 3 with the rehire, so
            // the consolidated total goes from 7 to 6.
            Assert.Equal(0, Cell(records[1], TotalLine, TotalColumn));
            Assert.Equal(3, Cell(records[3], TotalLine, TotalColumn));
            Assert.Equal(1, Cell(records[3], 8, 2));
            Assert.Equal(6, Cell(records[0], TotalLine, TotalColumn));
        }

        [Fact]
        public void WhatTheReportCannotCarryIsListedAsErrors()
        {
            FilingInfo fi = Filing(ChangedSample(company =>
            {
                Set(company, "CompanyNumber", "12345");
                // Without FirstTime, South counts as reported before, which needs a unit number it
                // does not have.
                company.Elements("Location").Last().Element("FirstTime").Remove();
                Set(Employee(company, "E1"), "Gender", "X");
                Set(Employee(company, "E3"), "Ethnicity", "Other");
                Set(Employee(company, "E4"), "LocationID", "WEST");
                Employee(company, "E6").Element("JobClass").Remove();
                // Not on the payroll in the pay period: not checked.
                Set(Employee(company, "E8"), "Ethnicity", "Other");
            }));

            string[] records = Build(fi);

            // Each of the four employees whose value the report cannot hold is left out, so the
            // consolidated total falls from 7 to 3.
            Assert.Equal(3, Cell(records[0], TotalLine, TotalColumn));
            // Errors are read back from log.tmp in the output folder. Order lists each source with
            // errors once, with the company first, and E8 is absent because it is outside the pay
            // period.
            fi.ReadLogFile(fi.OutputDirectory + "log.tmp");
            Assert.Equal(new[] { "Company (Example Widgets Inc)", "Employee (Alex Sample)", "Employee (Casey Demo)", "Employee (Riley Case)", "Employee (Taylor Brook)" },
                Strings(fi.Errors.Order));
            List<string> company = Strings(fi.Errors.Messages["Company (Example Widgets Inc)"]);
            Assert.Equal(2, company.Count);
            Assert.Contains("Your Company Number must be 7 digits.", company[0]);
            Assert.Contains("SOUTH (South Depot) has been reported before but has no EEOC unit number", company[1]);
            Assert.Contains("WEST", Strings(fi.Errors.Messages["Employee (Riley Case)"])[0]);
            Assert.NotNull(fi.GetMessagesFile());
        }
    }
}
