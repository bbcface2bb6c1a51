using System;
using System.Collections;
using System.IO;
using Syvetix.Registration;
using Syvetix.StandAloneFiler;
using Xunit;

namespace StandAloneFiler.Tests
{
    /// <summary>
    /// Filings as FileBuilder leaves them, for the submitters that SubmitterWizard(fi, ri) finds.
    /// </summary>
    internal static class BuiltFilings
    {
        public static EFileOption Option(string taxType, string jurisdiction, int specID, string format)
        {
            EFileOption option = new EFileOption();
            option.JurisdictionAbbr = jurisdiction;
            option.TaxType = taxType;
            option.SubType = "";
            option.SpecID = specID;
            option.Format = format;
            option.Description = format + " filing of the return.";
            option.AgencyInfo = new AgencyInfo();
            return option;
        }

        /// <summary>
        /// A built filing whose output folder holds the sample's e-file, tot.tmp and log.tmp, and
        /// whose input XML is the sample's input.xml; the first option is the selected one.
        /// </summary>
        public static FilingInfo Make(RegistrationInfo ri, string sample, string efile, string taxType, string jurisdiction, params EFileOption[] options)
        {
            // FilingInfo.OutputDirectory is written with backslashes: under Mono only MONO_IOMAP=all
            // makes it a folder that every reader finds.
            Assert.True(Path.DirectorySeparatorChar == '\\' || Environment.GetEnvironmentVariable("MONO_IOMAP") == "all", "Run the tests with MONO_IOMAP=all, as .ci/run does.");
            string folder = TestFolders.CopySample(sample);
            FilingInfo fi = new FilingInfo();
            fi.RegistrationInfo = ri;
            fi.ActualCompanyName = ri.TheirCompanyName;
            fi.SpecGroup = new SpecGroup(taxType, "", jurisdiction);
            fi.SpecGroup.JurisdictionName = "Agency";
            fi.SpecGroup.InternetOptions = options;
            fi.EFileOptions = options;
            fi.SelectedEFileOption = options[0];
            fi.RepDate = new DateTime(2026, 12, 31);
            fi.InputXML = folder + "input.xml";
            fi.TransmittalFormInfos = new ArrayList();
            Directory.CreateDirectory(fi.OutputDirectory);
            foreach (string name in new[] { efile, "tot.tmp", "log.tmp" })
                File.Copy(folder + name, fi.OutputDirectory + name, true);
            fi.OutputFileName = fi.OutputDirectory + efile;
            return fi;
        }

        public static string SubmissionFolder(string id)
        {
            return Path.Combine(StandIn.StandInFolder.Root, "FilingService", "Submissions", id);
        }
    }
}
