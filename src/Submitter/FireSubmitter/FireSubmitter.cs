/*
 * Routes the FIRE wizard for US 8027, 1042S, 1098 and 1099 filings through two routing tables,
 * chosen by whether state.AtlasEFiling is set. In both, GetNext maps the finished page id to the
 * next page. Ids that break out of the switch fall through to choosing Ten99SubmissionOptions, a
 * FilingOption page or instructions. Manual paths build a PTSEngineSubmitterWizardState from the
 * shared FireSubmitterState and fill it from an extra-info file in the output directory before
 * showing InstructionsWithSubmit. Automatic paths go to contact verification and then a generic
 * submit page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GSClientSecurityCommon.GSSecureService;
using Syvetix.GSUtils;
using Syvetix.StandAloneFiler;
using Syvetix.Submitter.CommonPages;
using Syvetix.WizardControl;
using Syvetix.WizardPages;

namespace Syvetix.Submitter.FireSubmitter
{
    internal class FireSubmitter : ISubmitter
    {
        #region ISubmitter Members

        private FireSubmitterState state;

        public FireSubmitter()
        {
            state = new FireSubmitterState();
        }

        public bool IsSupported(EFileOption efo)
        {
            // The comparison is case-sensitive. 1098 and 1099 match anywhere in the tax type, so
            // "1099MISC" qualifies, while 8027 and 1042S must match exactly.
            if (efo.JurisdictionAbbr == "US")
            {
                if
                    (
                    efo.TaxType == "8027" ||
                    efo.TaxType == "1042S" ||
                    efo.TaxType.Contains("1098") ||
                    efo.TaxType.Contains("1099")
                    )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Carries the submission fields read from either XtraInfo.xml or AtlasEFiling.xml, so
        /// ApplyXtraInfo can copy them onto the engine state the same way.
        /// </summary>
        private class XtraInfo
        {
            public string AgencyName { get; set; }

            public int AtlasID { get; set; }

            public string Jurisdiction { get; set; }

            public string Type { get; set; }

            public string SubmissionType { get; set; }

            public string ReturnName { get; set; }

            public DateTime ReportingDate { get; set; }
        }

        private XtraInfo ReadXtraInfo(string outputDirectory)
        {
            XtraInfo info = new XtraInfo();
            string path = Path.Combine(outputDirectory, "XtraInfo.xml");
            // Returns null when XtraInfo.xml is absent so callers can fall back. String elements
            // that are missing come back null, while a missing AtlasID or ReportingDate makes the
            // non-nullable casts throw.
            if (!File.Exists(path)) return null;
            XElement e = XDocument.Load(path).Element("XtraInfo");
            info.AgencyName = (string)e.Element("AgencyName");
            info.AtlasID = (int)e.Element("AtlasID");
            info.Jurisdiction = (string)e.Element("Jurisdiction");
            info.Type = (string)e.Element("Type");
            info.SubmissionType = (string)e.Element("SubmissionType");
            info.ReturnName = (string)e.Element("ReturnName");
            info.ReportingDate = (DateTime) e.Element("ReportingDate");
            return info;
        }

        /// <summary>
        /// Unlike ReadXtraInfo, this does not return null: a missing AtlasEFiling.xml throws from
        /// the FileStream constructor.
        /// </summary>
        private XtraInfo ReadEFPEngineXtraInfo(string outputDirectory)
        {
            XtraInfo info = new XtraInfo();
            var ser = new System.Xml.Serialization.XmlSerializer(typeof(AtlasEFiling));

            AtlasEFiling a;

            using (FileStream fileStream = new FileStream(Path.Combine(outputDirectory,
                "AtlasEFiling.xml"), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                a = (AtlasEFiling)ser.Deserialize(fileStream);
            }

            info.AgencyName = a.AgencyName;
            info.AtlasID = a.AtlasID;
            info.Jurisdiction = a.Jurisdiction;
            info.Type = a.Type;
            info.SubmissionType = a.SubmissionType.ToString();
            info.ReturnName = a.ReturnName;
            info.ReportingDate = a.ReportingPeriodEndDate;
            return info;
        }

        private static void ApplyXtraInfo(PTSEngineSubmitterWizardState efpState, XtraInfo info)
        {
            efpState.agencyName = info.AgencyName;
            // Concatenating with an empty string turns the integer id into its decimal text, so
            // 12345 becomes "12345".
            efpState.atlasEFileID = "" + info.AtlasID;
            efpState.jur = info.Jurisdiction;
            efpState.repDate = info.ReportingDate;
            efpState.returnName = info.ReturnName;
            efpState.submissiontype = info.SubmissionType;
            efpState.type = info.Type;
        }

        /// <summary>
        /// Used when an AtlasEFiling is present. The engine state takes its data directory from
        /// state.OutputDirectory rather than from FilingInfo.
        /// </summary>
        private WizardPage GetEFPEngineSubmitPage()
        {
            PTSEngineSubmitterWizardState efpState = new
                PTSEngineSubmitterWizardState()
            {
                FilingInfo = state.FilingInfo,
                AtlasEFiling = state.AtlasEFiling,
                RegistrationInfo = state.RegistrationInfo,
                FromStandAloneFiler = state.FromStandAloneFiler,
                dataDir = state.OutputDirectory
            };

            var efpInfo = ReadEFPEngineXtraInfo(state.OutputDirectory);

            if (efpInfo != null)
            {
                ApplyXtraInfo(efpState, efpInfo);
            }

            return new InstructionsWithSubmit(efpState);
        }

        /// <summary>
        /// Used without an AtlasEFiling. When XtraInfo.xml exists, its fields are applied. When it
        /// is missing and instructionsWithoutXtraInfo is true, plain Instructions are returned for
        /// the selected option; when it is false, InstructionsWithSubmit is still returned with
        /// only the base fields set.
        /// </summary>
        private WizardPage GetXtraInfoSubmitPage(bool instructionsWithoutXtraInfo)
        {
            PTSEngineSubmitterWizardState efpState = new
                PTSEngineSubmitterWizardState()
            {
                FilingInfo = state.FilingInfo,
                RegistrationInfo = state.RegistrationInfo,
                FromStandAloneFiler = state.FromStandAloneFiler,
                dataDir = state.FilingInfo.OutputDirectory
            };

            XtraInfo info = ReadXtraInfo(state.FilingInfo.OutputDirectory);

            if (info != null)
            {
                ApplyXtraInfo(efpState, info);
            }
            else if (instructionsWithoutXtraInfo)
            {
                return new CommonPages.Instructions(state.FilingInfo.SelectedEFileOption, state.FilingInfo);
            }

            return new InstructionsWithSubmit(efpState);
        }

        private WizardPage GetSelectedFormatPage()
        {
            // Any format containing AUTO, case-insensitive, such as "Auto-Submit", sends the user
            // to contact verification. Every other format gets manual instructions.
            if (state.FilingInfo.SelectedEFileOption.Format.ToUpper().IndexOf("AUTO") != -1)
            {
                return new Syvetix.Submitter.CommonPages.VerifyContactInfo();
            }

            return GetXtraInfoSubmitPage(true);
        }

        public WizardPage GetNext(string id)
        {

            // A non-null AtlasEFiling selects the first routing table, which reads
            // SelectedEFileOption and CrmTaxType from the state itself. Otherwise the
            // FilingInfo-based table below is used.
            if (state.AtlasEFiling != null)
            {
                switch (id)
                {
                    case "ViewFilingInfo":
                        if (!String.IsNullOrEmpty(state.AtlasEFiling.SubmissionID))
                        {
                            return new CommonPages.Status();
                        }
                        break;

                    case "Ten99SubmissionOptions":
                        if (state.SelectedEFileOption.Format.ToUpper().Contains("AUTO"))
                            return new Syvetix.Submitter.CommonPages.VerifyContactInfo();
                        else
                            return GetEFPEngineSubmitPage();

                    case "FilingOption":
                        return null;

                    case "VerifyContactInfo":
                        return new GenericSubmit();

                    default:
                        return null;
                }
                // Reached only from ViewFilingInfo without a SubmissionID. Tax types containing
                // 1099 or 1098 get the options page, and anything else ends the wizard with null.
                if (state.CrmTaxType.Contains("1099") || state.CrmTaxType.Contains("1098"))
                {
                    return new Ten99SubmissionOptions();
                }

                return null;
            }
            

            switch (id)
            {
                case "ViewFilingInfo":
                    if (state.FilingInfo.FromHistory && state.FilingInfo.SelectedEFileOption.Format.ToUpper().IndexOf("AUTO") != -1)
                    {
                        return new CommonPages.Status();
                    }
                    break;

                case "Ten99SubmissionOptions":
                    if (state.FilingInfo.SelectedEFileOption.Format.ToUpper().Contains("AUTO"))
                        return new Syvetix.Submitter.CommonPages.VerifyContactInfo();
                    else
                        return GetXtraInfoSubmitPage(false);

                case "FilingOption":
                    return GetSelectedFormatPage();

                case "VerifyContactInfo":
                    return new CommonPages.GenericSubmit();

                default:
                    return null;
            }

            // Reached only from ViewFilingInfo when the filing is not an automatic history filing.
            // Here the tax type must equal "1099" exactly, unlike the Contains test in the first
            // table.
            if (state.FilingInfo.TaxType == "1099")
            {
                return new Ten99SubmissionOptions();
            }

            // Collapses the options to distinct formats, keeping the first option seen for each,
            // so two options with format "AUTO" count once.
            Dictionary<string, EFileOption> formatList = new Dictionary<string, EFileOption>();
            if (state.FilingInfo.EFileOptions != null)
            {
                foreach (EFileOption efo in state.FilingInfo.EFileOptions)
                {
                    if (!formatList.ContainsKey(efo.Format))
                    {
                        formatList.Add(efo.Format, efo);
                    }
                }
            }

            // More than one format lets the user choose on FilingOption, and exactly one is used
            // directly. No formats, including a null EFileOptions, returns null.
            if (formatList.Count > 1)
            {
                return new FilingOption();
            }
            else if (formatList.Count == 1)
            {
                // The loop body runs once because there is exactly one key. An AUTO-like format is
                // normalized to "AUTO" on the selected option before GetSelectedFormatPage tests
                // it again.
                foreach (string key in formatList.Keys)
                {
                    if (key.ToUpper().IndexOf("AUTO") != -1)
                    {
                        state.FilingInfo.SelectedEFileOption.Format = "AUTO";
                        return GetSelectedFormatPage();
                    }

                    return new CommonPages.Instructions(formatList[key], state.FilingInfo);
                }
            }

            return null;
        }

        public WizardState GetState()
        {
            return state;
        }

        #endregion
    }
}
