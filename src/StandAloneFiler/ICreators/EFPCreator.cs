/*
 * Builds filings through the EFP core for "CAN", for the provinces in
 * canadianProvinceAbbreviations, and for the US 1099, 1042S, 1098 and W2G tax types that
 * ClaimResponsibility accepts. Build maps the old jurisdiction and tax-type codes to Atlas names
 * and looks up an Atlas ID. It then loads the input XML into an XmlDataProvider, optionally lets
 * the user edit it, and validates it. A Catch-severity validation error ends Build after log.tmp
 * is written. Otherwise the e-file, the Excel detail file, the tab-separated reports, tot.tmp and
 * XtraInfo.xml go to the output directory. Progress is reported in five steps through the
 * sendItBack field, which Build sets on every call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Syvetix.EFP;
using Syvetix.EFP.Editor;
using Syvetix.EFP.EFPCommon.EFPWebServiceSpace;
using Syvetix.GSUtils;
using System;
using XmlDataProvider = Syvetix.EFP.XmlDataProvider;
using ValidationResult = Syvetix.EFP.EFPCommon.ValidationResult;


namespace Syvetix.StandAloneFiler.ICreators
{
    public class EFPCreator : ICreator
    {
        /// <summary>
        /// Progress sink set at the start of each Build: the caller's callback, or the no-op
        /// BogusFeedback when none is given, so the progress calls need no null check.
        /// </summary>
        private FilingInfoDelegate sendItBack;

        /// <summary>
        /// Province codes treated as Canadian. Both GetAtlasJurisdiction and ClaimResponsibility
        /// consult this list, so a code added here is claimed by this creator and mapped to a "CA-"
        /// jurisdiction.
        /// </summary>
        private List<string> canadianProvinceAbbreviations = new List<string>()
        {
            "QC"
        };

        /// <summary>
        /// Does nothing; it is used as the progress delegate when Build receives a null callback.
        /// </summary>
        private void BogusFeedback(int ticks, int total)
        {

        }

        /// <summary>
        /// Maps the old tax type and subtype to the Atlas type name: ("LocalW2", "Quarterly") gives
        /// "Withholding" and ("1099", "NEC") gives "1099-NEC". An unmatched tax type, and a 1099
        /// subtype not in the switch, come back unchanged as oldTaxType. oldSubType is lower-cased
        /// for LocalW2 and LocalOther, so it must not be null for those types.
        /// </summary>
        private string GetAtlasType(string oldTaxType, string oldSubType)
        {
            if (oldTaxType == "LocalW2")
            {
                // Case-insensitive substring test, so any subtype containing "annual", such as
                // "Annual Reconciliation", selects the annual form.
                if (oldSubType.ToLower().Contains("annual"))
                {
                    return "Annual Withholding";
                }
                return "Withholding";
            }
            else if (oldTaxType == "LocalOther" && oldSubType.ToLower().Contains("lst"))
            {
                return "Local Services";
            }
            else if (oldTaxType == "W2")
            {
                return "Annual Withholding";
            }
            else if (oldTaxType == "Suta")
            {
                return "Unemployment";
            }
            else if (oldTaxType == "NewHire")
            {
                return "New Hire";
            }
            else if (oldTaxType == "1099")
            {
                // Exact, case-sensitive match on the subtype. "misc", or an unlisted form such as
                // "B", leaves the switch and reaches the final return, giving "1099".
                switch (oldSubType)
                {
                    case "MISC":
                        return "1099-MISC";
                    case "NEC":
                        return "1099-NEC";
                    case "DIV":
                        return "1099-DIV";
                    case "INT":
                        return "1099-INT";
                    case "PATR":
                        return "1099-PATR";
                    case "R":
                        return "1099-R";
                    case "OID":
                        return "1099-OID";
                    case "S":
                        return "1099-S";
                    case "C":
                        return "1099-C";
                    case "K":
                        return "1099-K";
                }
            }
            return oldTaxType;
        }

        /// <summary>
        /// Converts an old abbreviation to an Atlas jurisdiction: "US" stays as is, "CAN" becomes
        /// "CA", "QC" becomes "CA-QC", any other two-letter code such as "OH" becomes "US-OH", and
        /// longer codes pass through. The Canadian checks must run before the two-letter rule, or
        /// "QC" would become "US-QC". A null argument reaches the Length check and throws.
        /// </summary>
        private string GetAtlasJurisdiction(string oldJurisdictionAbbr)
        {
            if (oldJurisdictionAbbr == "US")
            {
                return oldJurisdictionAbbr;
            }
            else if (oldJurisdictionAbbr == "CAN")
            {
                return "CA";
            }
            else if (canadianProvinceAbbreviations.Contains(oldJurisdictionAbbr))
            {
                return "CA-" + oldJurisdictionAbbr;
            }
            else if (oldJurisdictionAbbr.Length == 2)
            {
                return "US-" + oldJurisdictionAbbr;
            }
            else
            {
                return oldJurisdictionAbbr;
            }
        }

        /// <summary>
        /// Writes tot.tmp in path as an ASCII XML document. It has a Totals root and one Total
        /// element per entry, each carrying CompanyID, the name and the unformatted value.
        /// </summary>
        private void WriteTotals(EFPTotal[] totals, string path, string companyName)
        {
            var doc = new System.Xml.Linq.XDocument();
            var el = new System.Xml.Linq.XElement("Totals");
            doc.AddFirst(el);
            foreach (var total in totals)
            {
                var ele = new System.Xml.Linq.XElement("Total");
                // Square brackets in the name become parentheses, so "Wages [W2]" is written as
                // "Wages (W2)".
                string totalName = total.TotalName.Replace('[', '(').Replace(']', ')');
                int startIndex = total.TotalName.IndexOf('[') >= 0 ? total.TotalName.IndexOf('[') + 1 : total.TotalName.Length - 1;
                int endIndex = total.TotalName.IndexOf(']', total.TotalName.IndexOf('[') >= 0 ? total.TotalName.IndexOf('[') : total.TotalName.Length - 1);
                string fid = total.TotalName.Substring(startIndex, Math.Max(endIndex - startIndex, 0));
                
                ele.Add(new System.Xml.Linq.XAttribute("CompanyID", total.CompanyID));
                ele.Add(new System.Xml.Linq.XAttribute("Name", totalName));
                ele.Add(new System.Xml.Linq.XAttribute("Value", total.UnformattedString));
                el.Add(ele);
            }

            // Write out a tot.tmp file.
            using (var wr = new System.Xml.XmlTextWriter(Path.Combine(path, "tot.tmp"), System.Text.Encoding.ASCII ))
            {
                doc.WriteTo(wr);
            }
        }

        /// <summary>
        /// Runs the whole filing build and sets ErrorCount and TotalEmployees on fiToBuild.
        /// OutputFile is null when a Catch-severity validation error stops the build; otherwise it
        /// holds the name of the last EFile the build returned.
        /// </summary>
        public void Build(FilingInfo fiToBuild, FilingInfoDelegate callback, out string OutputFile)
        {
            if(callback == null)
            {
                sendItBack = new FilingInfoDelegate(BogusFeedback);
            }
            else
            {
                sendItBack = callback;
            }
            // The same timestamp is passed to both validation and build.
            DateTime today = DateTime.Now;
            var reportingDate = fiToBuild.RepDate;
            string atlasJurisdiction = GetAtlasJurisdiction(fiToBuild.JurisdictionAbbr);
            string atlasType = GetAtlasType(fiToBuild.TaxType, fiToBuild.SubType);
            string subTypeSpecifier = "";
            // Only local types carry a subtype specifier. A subtype containing "quarterly" or
            // "monthly", in any case, is reduced to that word, so "Monthly Return" becomes
            // "Monthly". "monthly" is checked second, so it wins when both appear. Any other local
            // subtype passes through as is.
            if (fiToBuild.TaxType == "LocalW2" || fiToBuild.TaxType == "LocalOther")
            {
                subTypeSpecifier = fiToBuild.SubType;
                if (subTypeSpecifier.ToLower().Contains("quarterly"))
                {
                    subTypeSpecifier = "Quarterly";
                }
                if (subTypeSpecifier.ToLower().Contains("monthly"))
                {
                    subTypeSpecifier = "Monthly";
                }
            }
            int atlasID = EFPCore.GetAtlasID(SubmissionType.Filing, atlasJurisdiction, atlasType, subTypeSpecifier);

            Logger.WriteToLog(string.Format("Atlas Information:...{0}...{1}...{2}...{3}...", atlasJurisdiction, atlasType, subTypeSpecifier, atlasID));

            sendItBack(1, 5);
            // Only IDs below -1 abort here; -1 and higher continue into the build.
            if (atlasID < -1)
            {
                var exceptionMessage = string.Format("When attempting to build a file using the EFPCreator (the new one) we " +
                "were unable to retrieve an AtlasID passing ({0}, {1}).  Build will fail.", atlasJurisdiction, atlasType);
                Logger.WriteToLog(exceptionMessage);
                throw new Exception(exceptionMessage);
            }

            List<SearchParameter> searchParameters = new List<SearchParameter>();
            // Codes longer than five characters are locals such as "US-PA-...", which give a
            // LocalCode plus State "PA" from the two characters at index 3. Five-character codes
            // such as "US-OH" or "CA-QC" give only a State.
            if (atlasJurisdiction.Length > 5)
            {
                searchParameters.Add(new SearchParameter("LocalCode", atlasJurisdiction));
                searchParameters.Add(new SearchParameter("State", atlasJurisdiction.Substring(3, 2)));
            }
            else if(atlasJurisdiction.Length == 5)
            {
                searchParameters.Add(new SearchParameter("State", atlasJurisdiction.Substring(3, 2)));
            }

            byte[] inputXMLFile = File.ReadAllBytes(fiToBuild.InputXML);
            sendItBack(2, 5);
            IDataProvider dataProvider = new XmlDataProvider(inputXMLFile);
            // For local jurisdictions the provider is converted with ConvertOldLocalsToEFPLocals
            // before any editing or validation.
            if (atlasJurisdiction.Length > 5)
            {
                ((XmlDataProvider)dataProvider).ConvertOldLocalsToEFPLocals();
            }
            // Every Pennsylvania local except Philadelphia is adjusted with AlterForPaAct32, after
            // the local conversion above.
            if (atlasJurisdiction.StartsWith("US-PA-") && atlasJurisdiction != "US-PA-Philadelphia")
            {
                ((XmlDataProvider)dataProvider).AlterForPaAct32();
            }
            byte[] changedByAdvancedMode = null;
            bool usedAdvancedEditor = false;
            // This list is empty, so the condition below reduces to AdvancedMode alone. Adding an
            // Atlas type here would keep that type out of the editor.
            List<string> typesToHaveAdvancedEditor = new List<string>();
            if (fiToBuild.AdvancedMode && !typesToHaveAdvancedEditor.Contains(atlasType))
            {
                // edited.out.xml is saved from an earlier accepted edit. If the user reloads it,
                // the provider is rebuilt from that file, and the local conversion and the Act 32
                // adjustment above are not applied again.
                if(File.Exists(Path.Combine(fiToBuild.OutputDirectory, "edited.out.xml")))
                {
                    if(MessageBox.Show("You have previously made edits to this data.  Would you like to reload those edits?", "Load Previous Edits?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        dataProvider = new XmlDataProvider(File.ReadAllBytes(Path.Combine(fiToBuild.OutputDirectory, "edited.out.xml")));
                    }
                }
                try
                {
                    PTSEditForm advEditor = new PTSEditForm("Filing", atlasJurisdiction, atlasType, atlasID, dataProvider, fiToBuild.JurisdictionName, fiToBuild.TaxType, fiToBuild.SubType, true);
                    // Only an OK result keeps the edits. Cancelling leaves dataProvider as it was,
                    // which may be the reloaded edits.
                    if (advEditor.ShowDialog() == DialogResult.OK)
                    {
                        changedByAdvancedMode = DataProviderToXml.GetXmlFile(advEditor.DataProvider, atlasJurisdiction, atlasType);
                        usedAdvancedEditor = true;
                    }
                }
                catch (Exception e)
                {
                    // Any editor failure falls back to the data as it stood before the editor
                    // opened.
                    usedAdvancedEditor = false;
                    MessageBox.Show("Advanced Editor could not be loaded.  Proceeding with unedited data.");
                    Logger.WriteToLog("Advanced Editor failed to load or edit", e);
                }
            }
            sendItBack(3, 5);
            // Accepted edits are saved for the reload prompt on later runs, and they replace the
            // provider used for validation and build.
            if (changedByAdvancedMode != null & usedAdvancedEditor)
            {
                File.WriteAllBytes(Path.Combine(fiToBuild.OutputDirectory, "edited.out.xml"), changedByAdvancedMode);
                dataProvider = new XmlDataProvider(changedByAdvancedMode);
            }

            ValidationResult res = EFPCore.ValidateForSelfSubmit(dataProvider, SubmissionType.Filing, atlasID, today, reportingDate, SourceWorkspaceType.StandAloneAny, -1);

            // Assigned before the early return below, because an out parameter must be set on
            // every exit.
            OutputFile = null;

            sendItBack(4, 5);
            if(res.Errors.Count > 0)
            {
                // Counts Catch-severity errors. Any one of them ends Build without building,
                // though every error is still written to log.tmp.
                int recatched = 0;
                using(StreamWriter wr = new StreamWriter(Path.Combine(fiToBuild.OutputDirectory, "log.tmp")))
                {
                    foreach(var e in res.Errors)
                    {
                        if(e.Severity == EFPErrorSeverity.Catch)
                        {
                            recatched ++;
                        }
                        // The first written line names an employee, a company, or both when both
                        // IDs are set, each using FriendlyWho. With neither ID set, it falls back
                        // to the company form.
                        string whichID = "";
                        if(e.EmployeeID != null)
                        {
                            whichID += string.Format("~Employee[EmployeeName:{0} ,]", e.FriendlyWho);
                        }
                        if(e.CompanyID != null)
                        {
                            whichID += string.Format("~Company[CompanyName:{0} ,]", e.FriendlyWho);
                        }
                        if(whichID.Length == 0)
                        {
                            whichID += string.Format("~Company[CompanyName:{0} ,]", e.FriendlyWho);
                        }
                        wr.WriteLine(whichID);
                        // The line and position in the next line are always 0.
                        wr.WriteLine("{0}~{1}~ {2} ", e.Severity.ToString(), e.DataColumn, e.Message);
                        wr.WriteLine("You can find this issue in the electronic media file at line number: {0}, position: {1}", 0, 0);
                    }
                }
                // Returns with OutputFile null and progress left at step 4. Errors of other
                // severities let the build go ahead.
                if(recatched > 0)
                {
                    return;
                }
            }

            EFPCore.BuildResult buildRes = EFPCore.BuildForSelfSubmit(dataProvider, SubmissionType.Filing, atlasID, today, reportingDate, SourceWorkspaceType.StandAloneAny);
            foreach(var f in buildRes.Files)
            {
                // If several EFile entries come back, each is written and OutputFile ends as the
                // last one's name.
                if(f.FileType == "EFile")
                {
                    OutputFile = f.FileName;
                    File.WriteAllBytes(Path.Combine(fiToBuild.OutputDirectory, f.FileName), f.FileBytes);
                }
                // The detail file is always saved under the fixed name Excel Output.xls, replacing
                // any earlier one.
                if(f.FileType == "DetailFile")
                {
                    try
                    {
                        File.WriteAllBytes(Path.Combine(fiToBuild.OutputDirectory, "Excel Output.xls"), f.FileBytes);
                    }
                    catch(Exception e)
                    {
                        // Only a write error whose message contains "cannot access the file"
                        // starts the retry prompt. Any other error is dropped, and the build
                        // continues without the detail file.
                        if(e.Message.Contains("cannot access the file"))
                        {
                            bool retry = true;
                            // Loops until a retry write succeeds or the dialog returns something
                            // other than OK. A failed retry shows the prompt again.
                            while(retry)
                            {
                                var result = MessageBox.Show("The builder is unable to create the file" +
                                    " details because a previous Microsoft Excel output file is currently open." +
                                    " Please close the file then click 'OK' to continue.", 
                                    "File location locked");
                                if(result == DialogResult.OK)
                                {
                                    try
                                    {
                                        File.WriteAllBytes(Path.Combine(fiToBuild.OutputDirectory, "Excel Output.xls"), f.FileBytes);
                                        retry = false;
                                        continue;
                                    }
                                    catch
                                    {
                                        continue;
                                    }
                                    
                                }
                                retry = false;
                            }
                        }
                    }
                }
            }
            // Writes every built file again under its own name and, when no Catch error exists,
            // the report text files.
            WriteErrorsFilesParametersAndTotals(buildRes, fiToBuild.OutputDirectory);
            WriteTotals(buildRes.Totals.ToArray(), fiToBuild.OutputDirectory, fiToBuild.ActualCompanyName);
            // A service call fetches the agency and friendly name for this Atlas ID, which go into
            // XtraInfo.xml.
            Syvetix.EFP.EFPCommon.EFPWebServiceSpace.FilingInfo fInfo = Syvetix.EFP.EFPCommon.EFPWebService.Client.GetFilingInfo(atlasID);
            WriteXtraInfo(fiToBuild.OutputDirectory, fInfo.Agency, atlasID, atlasJurisdiction, atlasType, "Filing", fInfo.FriendlyName, reportingDate);

            fiToBuild.ErrorCount = buildRes.Errors.Count;
            // Reset to 0, and left there when no total matches one of the four names below.
            fiToBuild.TotalEmployees = 0;
            foreach (EFPTotal t in buildRes.Totals)
            {
                // The first total named as an employee or slip count sets the value. The loop
                // stops there whether the cast or the parse fallback was used.
                if (t.TotalName == "Total Employees" || t.TotalName == "Total T4s" || t.TotalName == "Total T4As" || t.TotalName == "Total RL1s") 
                {
                    try
                    {
                        fiToBuild.TotalEmployees = (int)t.Value;
                        break;
                    }
                    catch (Exception e)
                    {
                        // If the cast throws, FormattedString is parsed instead; if that parse
                        // also fails, TotalEmployees stays 0.
                        Logger.WriteToLog("Error trying to cast value of total employees to int", e);
                        int tryParse;
                        if (int.TryParse(t.FormattedString, out tryParse))
                        {
                            fiToBuild.TotalEmployees = tryParse;
                        }
                        break;
                    }
                    
                }
            }
            sendItBack(5, 5);

        }

        /// <summary>
        /// Writes Errors.txt, one tab-separated row per build error, when there are any. A single
        /// Catch-severity error suppresses every other output. Otherwise each built file is written
        /// under its own name (a DetailFile also as Excel Output.xls) and listed in BuiltFiles.txt,
        /// and SubmissionParameters.txt and Totals.txt are written.
        /// </summary>
        private void WriteErrorsFilesParametersAndTotals(EFPCore.BuildResult buildResult, string outputDirectory)
        {
            bool catchSeverityResponse = false;
            if(buildResult.Errors.Count > 0)
            {
                using(StreamWriter wr = new StreamWriter(Path.Combine(outputDirectory, "Errors.txt")))
                {
                    wr.WriteLine("Severity\tErrorType\tErrorID\tMessage\tCompanyID\tEmployeeID\tDataColumn\tAgencyErrorID");
                    foreach(var e in buildResult.Errors)
                    {
                        if(e.Severity == EFPErrorSeverity.Catch)
                        {
                            catchSeverityResponse = true;
                        }
                        wr.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}", e.Severity, e.ErrorType, e.ErrorID, e.Message, e.CompanyID, e.EmployeeID, e.DataColumn, e.AgencyErrorID);
                    }
                }
            }
            if(!catchSeverityResponse)
            {
                using(StreamWriter wr = new StreamWriter(Path.Combine(outputDirectory, "BuiltFiles.txt")))
                {
                    wr.WriteLine("FileName\tFileType\tSubType\tSpecID\tIsPrimary");
                    foreach(var f in buildResult.Files)
                    {
                        wr.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}", f.FileName, f.FileType, f.SubType, f.SpecID, f.IsPrimary);
                        File.WriteAllBytes(Path.Combine(outputDirectory, f.FileName), f.FileBytes);
                        if(f.FileType == "DetailFile")
                        {
                            File.WriteAllBytes(Path.Combine(outputDirectory, "Excel Output.xls"), f.FileBytes);
                        }
                    }
                }
                using(StreamWriter wr = new StreamWriter(Path.Combine(outputDirectory, "SubmissionParameters.txt")))
                {
                    wr.WriteLine("Name\tValue\tEncryptionKeyType");
                    foreach(var sp in buildResult.SubmissionParameters)
                    {
                        wr.WriteLine("{0}\t{1}\t{2}", sp.Name, sp.Value, sp.EncryptionKeyType);
                    }
                }
                using(StreamWriter wr = new StreamWriter(Path.Combine(outputDirectory, "Totals.txt")))
                {
                    wr.WriteLine("TotalName\tFormattedString\tUnformattedString");
                    foreach(var t in buildResult.Totals)
                    {
                        wr.WriteLine("{0}\t{1}\t{2}", t.TotalName, t.FormattedString, t.UnformattedString);
                    }
                }
            }
        }

        /// <summary>
        /// Saves XtraInfo.xml with one element per argument; LINQ to XML writes the reporting date
        /// in XML date-time form.
        /// </summary>
        private void WriteXtraInfo(string outputDirectory, string agencyName, int atlasEFileID, string jurisdiction, string type, string submissionType, string returnName, DateTime reportingDate)
        {
            var doc = new System.Xml.Linq.XDocument(
                        new System.Xml.Linq.XElement("XtraInfo", 
                            new System.Xml.Linq.XElement("AgencyName", agencyName),
                            new System.Xml.Linq.XElement("AtlasID", atlasEFileID),
                            new System.Xml.Linq.XElement("Jurisdiction", jurisdiction),
                            new System.Xml.Linq.XElement("Type", type),
                            new System.Xml.Linq.XElement("SubmissionType", submissionType),
                            new System.Xml.Linq.XElement("ReturnName", returnName),
                            new System.Xml.Linq.XElement("ReportingDate", reportingDate)
                            )
                        );
            doc.Save(Path.Combine(outputDirectory, "XtraInfo.xml"));
        }

        /// <summary>
        /// Accepts any filing for "CAN" or a listed province, and US filings only for the 1099,
        /// 1042S, 1098 and W2G tax types. Every comparison is exact and case-sensitive.
        /// </summary>
        public bool ClaimResponsibility(FilingInfo fiToBuild)
        {
            bool res = false;

            if (fiToBuild.JurisdictionAbbr == "CAN" || this.canadianProvinceAbbreviations.Contains(fiToBuild.JurisdictionAbbr))
            {
                res = true;
            }

            if (fiToBuild.JurisdictionAbbr == "US")
            {
                if (fiToBuild.TaxType == "1099" || fiToBuild.TaxType == "1042S" || fiToBuild.TaxType == "1098" || fiToBuild.TaxType == "W2G")
                {
                    res = true;
                }
            }
            return res;
        }
    }
}
