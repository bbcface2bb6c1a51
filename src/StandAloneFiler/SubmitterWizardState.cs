/*
 * Carries the values that a submission wizard run passes between pages and submitters. When
 * FilingInfo is set, most path, option, CRM and count properties read from it and ignore their own
 * backing fields, which then apply only while FilingInfo is null. FilePath, SelectedEFileOption
 * and EFileOptions also write through to FilingInfo. The contact properties prefer AtlasEFiling
 * and otherwise use FilingInfo.ContactInfo. A submission-complete event lets a submitter report
 * success or failure to listeners.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Syvetix.GSUtils;
using Syvetix.Registration;
using Syvetix.WizardControl;
using Syvetix.WizardPages;
using System.Web;

namespace Syvetix.StandAloneFiler
{
    public class SubmitterWizardState : WizardState
    {
        /// <summary>
        /// When non-null, it overrides the stored value of every property that checks it.
        /// </summary>
        public FilingInfo FilingInfo;
        public RegistrationInfo RegistrationInfo;
        public const string WebKey = "WEB_KEY_PLACEHOLDER";


        private string _outputDirectory;
        private string _filePath;
        private string _totalsHtmlFilePath;
        private string _errorsHtmlFilePath;
        private string _excelFilePath;
        private string _mediaLablePath;
        private EFileOption _selectedEFileOption;
        private EFileOption[] _eFileOptions;
        private string _crmJurisdiction;
        private string _crmSubType;
        private string _crmMagMediaType;
        /// <summary>
        /// When non-null, the four contact properties read and write it instead of FilingInfo.
        /// </summary>
        public AtlasEFiling AtlasEFiling;
        private int _totalEmployees;
        private List<TransmittalFormInfo> _transmittalFormInfos;

        /// <summary>
        /// Excluded from serialization so attached handlers are not written with the state. After
        /// deserialization it is null, and OnSubmissionComplete does nothing until handlers are
        /// added again.
        /// </summary>
        [NonSerialized]
        private SubmissionCompleteDelegate submissionCompleteEvent;

        public SubmitterWizardState()
        {

        }

        /// <summary>
        /// The setter only updates the field, so while FilingInfo is set, a value written here is
        /// not read back. TotalsHtmlFilePath, ErrorsHtmlFilePath, ExcelFilePath, MediaLabelPath,
        /// the Crm properties and TotalEmployees behave the same way.
        /// </summary>
        public string OutputDirectory
        {
            get
            {
                if (this.FilingInfo != null)
                    return this.FilingInfo.OutputDirectory;
                else
                    return _outputDirectory;
            }
            set
            {
                _outputDirectory = value;
            }
        }

        public string FilePath
        {
            get
            {
                if (this.FilingInfo != null)
                    return this.FilingInfo.OutputFileName;
                else
                    return _filePath;
            }
            set
            {
                // Written to both FilingInfo and the field, so the value still applies if
                // FilingInfo is later null.
                if (this.FilingInfo != null)
                    this.FilingInfo.OutputFileName = value;

                _filePath = value;
            }
        }

        public string TotalsHtmlFilePath
        {
            get
            {
                // Asked from FilingInfo.GetTotalsFile on every read, not cached.
                if (this.FilingInfo != null)
                    return this.FilingInfo.GetTotalsFile();
                else
                    return _totalsHtmlFilePath;
            }
            set
            {
                _totalsHtmlFilePath = value;
            }
        }

        public string ErrorsHtmlFilePath
        {
            get
            {
                if (this.FilingInfo != null)
                    return this.FilingInfo.GetMessagesFile();
                else
                    return _errorsHtmlFilePath;
            }
            set
            {
                _errorsHtmlFilePath = value;
            }
        }

        public string ExcelFilePath
        {
            get
            {
                // Derived, never stored. For example, an output directory of C:\Out gives
                // C:\Out\Excel Output.xls.
                if (this.FilingInfo != null)
                    return System.IO.Path.Combine(this.FilingInfo.OutputDirectory, "Excel Output.xls");
                else
                    return _excelFilePath;
            }
            set
            {
                _excelFilePath = value;
            }
        }

        public string MediaLabelPath
        {
            get
            {
                if (this.FilingInfo != null)
                    return this.FilingInfo.MediaLabelPath;
                else
                    return _mediaLablePath;
            }
            set
            {
                _mediaLablePath = value;
            }
        }

        public EFileOption SelectedEFileOption
        {
            get
            {
                if (this.FilingInfo != null)
                    return this.FilingInfo.SelectedEFileOption;
                else
                    return _selectedEFileOption;
            }
            set
            {
                // Like FilePath, writes through to FilingInfo and also keeps its own copy.
                if (this.FilingInfo != null)
                    this.FilingInfo.SelectedEFileOption = value;

                _selectedEFileOption = value;
            }
        }

        public EFileOption[] EFileOptions
        {
            get
            {
                if (this.FilingInfo != null)
                    return this.FilingInfo.EFileOptions;
                else
                    return _eFileOptions;
            }
            set
            {
                if (this.FilingInfo != null)
                    this.FilingInfo.EFileOptions = value;

                _eFileOptions = value;
            }
        }

        public string CrmJurisdiction
        {
            get
            {
                // Maps to FilingInfo.JurisdictionAbbr, not to the Jurisdiction property below.
                if (this.FilingInfo != null)
                    return this.FilingInfo.JurisdictionAbbr;
                else
                    return _crmJurisdiction;
            }
            set
            {
                _crmJurisdiction = value;
            }
        }

        public string CrmSubType
        {
            get
            {
                if (this.FilingInfo != null)
                    return this.FilingInfo.SubType;
                else
                    return _crmSubType;
            }
            set
            {
                _crmSubType = value;
            }
        }

        public string CrmTaxType
        {
            get
            {
                // Reads FilingInfo.TaxType. The factory fills the field from
                // AtlasEFiling.CrmMagMediaType.
                if (this.FilingInfo != null)
                    return this.FilingInfo.TaxType;
                else
                    return _crmMagMediaType;
            }
            set
            {
                _crmMagMediaType = value;
            }
        }

        /// <summary>
        /// With neither AtlasEFiling nor FilingInfo set, both the getter and the setter throw
        /// NullReferenceException. The other contact properties behave the same way.
        /// </summary>
        public string ContactName
        {
            get
            {
                if (this.AtlasEFiling != null)
                    return this.AtlasEFiling.ContactName;
                else
                    return this.FilingInfo.ContactInfo.Name;
            }
            set
            {
                if (this.AtlasEFiling != null)
                    this.AtlasEFiling.ContactName = value;
                else
                    this.FilingInfo.ContactInfo.Name = value;
            }
        }

        public string ContactPhone
        {
            get
            {
                if (this.AtlasEFiling != null)
                    return this.AtlasEFiling.ContactPhone;
                else
                    return this.FilingInfo.ContactInfo.Phone;
            }
            set
            {
                if (this.AtlasEFiling != null)
                    this.AtlasEFiling.ContactPhone = value;
                else
                    this.FilingInfo.ContactInfo.Phone = value;
            }
        }

        public string ContactPhoneExt
        {
            get
            {
                if (this.AtlasEFiling != null)
                    return this.AtlasEFiling.ContactPhoneExt;
                else
                    return this.FilingInfo.ContactInfo.PhoneExt;
            }
            set
            {
                if (this.AtlasEFiling != null)
                    this.AtlasEFiling.ContactPhoneExt = value;
                else
                    this.FilingInfo.ContactInfo.PhoneExt = value;
            }
        }

        public string ContactEmail
        {
            get
            {
                if (this.AtlasEFiling != null)
                    return this.AtlasEFiling.ContactEmail;
                else
                    return this.FilingInfo.ContactInfo.Email;
            }
            set
            {
                if (this.AtlasEFiling != null)
                    this.AtlasEFiling.ContactEmail = value;
                else
                    this.FilingInfo.ContactInfo.Email = value;
            }
        }

        /// <summary>
        /// These auto-properties never consult FilingInfo. The factory fills them from AtlasEFiling
        /// and copies them onto each submitter's state.
        /// </summary>
        public int AtlasID
        {
            get;
            set;
        }
        public string SubmissionType
        {
            get;
            set;
        }
        public string Jurisdiction
        {
            get;
            set;
        }
        public string Type
        {
            get;
            set;
        }
        public DateTime ReportingPeriodBeginDate
        {
            get;
            set;
        }
        public DateTime ReportingPeriodEndDate
        {
            get;
            set;
        }

        public bool HasSpec
        {
            get;
            set;
        }

        public bool FromStandAloneFiler
        {
            get;
            set;
        }

        public int TotalEmployees
        {
            get
            {
                if (this.FilingInfo != null)
                    return this.FilingInfo.TotalEmployees;
                else
                    return _totalEmployees;
            }
            set
            {
                _totalEmployees = value;
            }
        }

        /// <summary>
        /// With FilingInfo set and no list cached yet, copies FilingInfo's list once and keeps the
        /// copy. Later changes to FilingInfo's list are not seen, and adding to the returned list
        /// does not change FilingInfo. A list given to the setter takes precedence even when
        /// FilingInfo is set.
        /// </summary>
        public List<TransmittalFormInfo> TransmittalFormInfos
        {
            get
            {
                if (this.FilingInfo != null && _transmittalFormInfos == null)
                {
                    _transmittalFormInfos = new List<TransmittalFormInfo>();
                    foreach (TransmittalFormInfo info in this.FilingInfo.TransmittalFormInfos)
                    {
                        _transmittalFormInfos.Add(info);
                    }
                }
                return _transmittalFormInfos;
            }
            set
            {
                _transmittalFormInfos = value;
            }
        }

        /// <summary>
        /// Explicit accessors store handlers in the non-serialized field.
        /// </summary>
        public event SubmissionCompleteDelegate SubmissionCompleteEvent 
        {
            add
            {
                submissionCompleteEvent += value;
            }
            remove
            {
                submissionCompleteEvent -= value;
            }
        }

        /// <summary>
        /// Calls every attached handler with the success flag; with no handlers it does nothing.
        /// </summary>
        public void OnSubmissionComplete(bool success)
        {
            if (submissionCompleteEvent != null)
            {
                submissionCompleteEvent(success);
            }
        }
    }
}
