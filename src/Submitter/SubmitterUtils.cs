/*
 * Static helpers for submission. Two FillEInfo overloads turn either a FilingInfo or an
 * AtlasEFiling, plus a RegistrationInfo, into an EFileInfo. The matching CheckRepeatAndPastDue
 * overloads send that EFileInfo to the service to find an earlier submission, then ask the user to
 * confirm a repeat or late filing. DoTestSubmission decides test mode, and the two Store methods
 * load a saved collection, append one record and write it back.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Syvetix.Cosmos;
using Syvetix.GSUtils;
using Syvetix.InternetFilers.com.syvetix.www;
using Syvetix.Registration;
using Syvetix.StandAloneFiler;
using Syvetix.StandAloneFiler.HistoryClasses;
using Newtonsoft.Json;
using TFCCommon;
using System.Security.Cryptography;

namespace Syvetix.Submitter
{
	/// <summary>
	/// Credential handling and other static methods for use by the Submitter.
	/// </summary>
	public class SubmitterUtils
	{
		/// <summary>
		/// Takes a filing info and a registration info.
		/// Combines them to produce an EFileInfo that can be applied to the server.
		/// </summary>
		public static EFileInfo FillEInfo(FilingInfo fi, RegistrationInfo ri)
		{
			EFileInfo ei = new EFileInfo();
			ei.CompanyID = ri.ParentCompanyID;
			// TheirCompanyName wins whenever it is non-null, even if empty.
			ei.CompanyName = ri.TheirCompanyName == null ? ri.CompanyName : ri.TheirCompanyName;
			ei.ContactName = fi.ContactInfo.Name;
			ei.ContactEmail = fi.ContactInfo.Email;
			// The extension is trimmed and appended after an x: phone "555-0100" with extension "
			// 12 " gives "555-0100x12", and a blank or null extension adds nothing.
			ei.ContactPhone = string.Format("{0}{1}",fi.ContactInfo.Phone,
				fi.ContactInfo.PhoneExt == null || fi.ContactInfo.PhoneExt.Trim() == string.Empty ? string.Empty : "x" + fi.ContactInfo.PhoneExt.Trim());
			ei.ReportingPeriod = fi.RepDate;
			ei.TaxType = fi.TaxType;
            ei.SubType = fi.SubType; //needed for 1099/1098/5498 Targeted CPs
			return ei;
		}

		
		/// <summary>
		/// Same mapping for an AtlasEFiling, except TaxType and SubType are derived from its Type
		/// by the helpers below.
		/// </summary>
		public static EFileInfo FillEInfo(AtlasEFiling efile, RegistrationInfo ri)
		{
			EFileInfo ei = new EFileInfo();
			ei.CompanyID = ri.ParentCompanyID;
			ei.CompanyName = ri.TheirCompanyName == null ? ri.CompanyName : ri.TheirCompanyName;
			ei.ContactName = efile.ContactName;
			ei.ContactEmail = efile.ContactEmail;
			ei.ContactPhone = string.Format("{0}{1}", efile.ContactPhone,
				efile.ContactPhoneExt == null || efile.ContactPhoneExt.Trim() == string.Empty ? string.Empty : "x" + efile.ContactPhoneExt.Trim());
			ei.ReportingPeriod = efile.ReportingPeriodEndDate ;
			ei.TaxType = GetTaxType(efile);
            ei.SubType = GetSubType(efile); //needed for 1099/1098/5498 Targeted CPs
			return ei;
		}

        /// <summary>
        /// Type must be non-null. A Type containing 1099 and longer than four characters loses its
        /// first five characters, e.g. "1099-MISC" gives "MISC"; exactly "1098" gives "1098"; a
        /// 1095 Type with a Jurisdiction over two characters gives the Jurisdiction; anything else
        /// gives CrmSubType, or an empty string when that is null.
        /// </summary>
        private static string GetSubType(AtlasEFiling efile)
        {
            //2016 changed to accommodated 1099 targeted CPs, TaxType should just be 1099
            if (efile.Type.Contains("1099") && efile.Type.Length > 4)
            {
                return efile.Type.Substring(5);
            }
            else if (efile.Type.Contains("1098") && efile.Type == "1098")
            {
                return "1098";
            }
            //added for 2020 Stimulus Checks V4
            else if (efile.Type.Contains("1095") && efile.Jurisdiction.Length > 2)
            {
                return efile.Jurisdiction;
            }

               return efile.CrmSubType ?? "";
        }

        /// <summary>
        /// Every Type containing 1098 or 1099 reports TaxType "1099", with the variant carried in
        /// SubType; e.g. "1099-NEC" gives "1099" here and "NEC" there.
        /// </summary>
        private static string GetTaxType(AtlasEFiling efile)
        {
            if (efile.Type.Contains("1099") || efile.Type.Contains("1098")) return "1099";
            return efile.Type;
        }

        /// <summary>
        /// Determines if the has previously filed in this year, and if the user wants
        /// to file past due.
        /// </summary>
        /// <returns></returns>
        public static bool CheckRepeatAndPastDue(EFileInfo einfo, FilingInfo fi, RegistrationInfo ri, DateTime FilingDeadline)
        {
			GSService service = new GSService();
			// stype is the tax type with a non-blank subtype in parentheses, e.g. "1099 (MISC)";
			// it labels the prompts.
			string stype = string.Format("{0}{1}", fi.TaxType,fi.SubType == null || fi.SubType.Trim() == string.Empty ? string.Empty : " (" + fi.SubType + ")");
			Logger.WriteToLog("Formated Type of submission");
			// DateTime.MaxValue means no earlier submission. It stays so when the service call
			// fails and the user chooses Yes, so the repeat prompt below is then skipped.
			DateTime dt = DateTime.MaxValue;
			try
			{
				dt = service.GetLastEFileSubmission("SERVICE_KEY_PLACEHOLDER",einfo);
			}
			catch(Exception ex)
			{
				Logger.WriteToLog(ex,"Determining last submission date.");
				if (MessageBox.Show(string.Format("Syvetix was unable to determine if you have already submitted your {1} return for {2}.  If you are sure you have not already submitted, please click Yes to continue.  Otherwise, click No.  If you need to submit a correction file to a previously submitted return, please contact {3}.",
					                fi.TaxType,stype,ri.CompanyName,GeneralProperties.GlobalThemeInfo.SupportName),
					                "Error Retrieving Last Submitted Date",
					                MessageBoxButtons.YesNo,MessageBoxIcon.Information) == DialogResult.No) return false;
			}
            // Any date whose year is not the maximum year counts as an earlier submission;
            // answering No stops the filing.
            if (dt.Year != DateTime.MaxValue.Year)
            {
                if (MessageBox.Show(string.Format("A {0} return has already been submitted for {1} on {2}.  If your submission was not accepted or if you are attempting to submit information for a different company, click yes to continue.  If your return has already been accepted by the IRS and you are attempting to submit a correction, please click 'No' and contact {3}.",
                                    stype, ri.TheirCompanyName ?? ri.CompanyName,
                                    dt.Date.ToString("MM/dd/yyyy"), GeneralProperties.GlobalThemeInfo.SupportName),
                                    "Continue Submitting?",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No) return false;
            }
			Logger.WriteToLog("User has passed Last Submitted Check");
			// Whole days since the deadline, truncated: 3.5 days late gives 3, and less than a
			// full day late gives 0, so no late prompt appears.
			int days = DateTime.Now.Subtract(FilingDeadline).Days;
			if (days > 0)
				if (MessageBox.Show(string.Format("You are attempting to file your {0} return {1} day(s) past the {2} deadline.  " + GeneralProperties.GlobalThemeInfo.CompanyName + " is not responsible for any penalties or late fees associated with late filings.  To continue with the filing, please click Yes.",
					fi.FullTaxType,days.ToString(),FilingDeadline.ToString("MM/dd/yyyy")),
					"Continue With Late Filing?",MessageBoxButtons.YesNo,MessageBoxIcon.Warning) == DialogResult.No)
					return false;
			Logger.WriteToLog("User has passed Late Submission Check");
			// Reached only when every prompt shown was answered Yes.
			return true;

        }

		/// <summary>
		/// Same flow for an AtlasEFiling, labelling prompts with CrmMagMediaType and CrmSubType;
		/// the late prompt joins them with a bar, e.g. "1099|MISC".
		/// </summary>
		public static bool CheckRepeatAndPastDue(EFileInfo einfo, AtlasEFiling fi, RegistrationInfo ri, DateTime FilingDeadline)
		{
			GSService service = new GSService();
			string stype = string.Format("{0}{1}", fi.CrmMagMediaType, fi.CrmSubType == null || fi.CrmSubType.Trim() == string.Empty ? string.Empty : " (" + fi.CrmSubType + ")");
			Logger.WriteToLog("Formated Type of submission");
			DateTime dt = DateTime.MaxValue;
			try
			{
				dt = service.GetLastEFileSubmission("SERVICE_KEY_PLACEHOLDER", einfo);
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Determining last submission date.");
				if (MessageBox.Show(string.Format("Syvetix was unable to determine if you have already submitted your {1} return for {2}.  If you are sure you have not already submitted, please click Yes to continue.  Otherwise, click No.  If you need to submit a correction file to a previously submitted return, please contact {3}.",
									fi.CrmMagMediaType, stype, ri.CompanyName, GeneralProperties.GlobalThemeInfo.SupportName),
									"Error Retrieving Last Submitted Date",
									MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No) return false;
			}
			if (dt.Year != DateTime.MaxValue.Year)
			{
				if (MessageBox.Show(string.Format("A {0} return has already been submitted for {1} on {2}.  If your submission was not accepted or if you are attempting to submit information for a different company, click yes to continue.  If your return has already been accepted by the IRS and you are attempting to submit a correction, please click 'No' and contact {3}.",
									stype, ri.TheirCompanyName ?? ri.CompanyName,
									dt.Date.ToString("MM/dd/yyyy"), GeneralProperties.GlobalThemeInfo.SupportName),
									"Continue Submitting?",
									MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No) return false;
			}
			Logger.WriteToLog("User has passed Last Submitted Check");
			int days = DateTime.Now.Subtract(FilingDeadline).Days;
			if (days > 0)
				if (MessageBox.Show(string.Format("You are attempting to file your {0} return {1} day(s) past the {2} deadline.  " + GeneralProperties.GlobalThemeInfo.CompanyName + " is not responsible for any penalties or late fees associated with late filings.  To continue with the filing, please click Yes.",
					fi.CrmMagMediaType +"|" + fi.CrmSubType, days.ToString(), FilingDeadline.ToString("MM/dd/yyyy")),
					"Continue With Late Filing?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
					return false;
			Logger.WriteToLog("User has passed Late Submission Check");
			return true;

		}

		/// <summary>
		/// Determines if this should be a test submission.  If we are logged in with an internal
		/// account, or a test account, then yes.
		/// </summary>
		/// <returns></returns>
		public static bool DoTestSubmission(bool atParks, int parentCompanyID, string webKey)
		{
			// Internal users choose for themselves; otherwise the service's IsInHouse check forces
			// test mode with a notice. IsInHouse is only called when atParks is false.
			if (atParks)
				return MessageBox.Show("You appear to be an internal user.  Would you like to submit this file in test mode?","Test Mode",MessageBoxButtons.YesNo) == DialogResult.Yes;
			else if(GSSubmitterUtils.GSService.IsInHouse(webKey,parentCompanyID))
			{
				MessageBox.Show("Your credentials indicate that you are logged in with a test company.  This file will be submitted in test mode.","Test Mode");
				return true;
			}
			return false;
		}

        public static void StoreEFileSubmissionCollection(string outputDirectory, 
            HistoryUtils.SubmissionMode mode, string efileID="")
        {
            Logger.WriteToLog(string.Format("In StoreEFileSubmissionCollection(), about to store for [{0}][{1}][{2}]",
                outputDirectory, mode, efileID));

            // Auto submissions need an ID; other modes may store an empty one.
            if (mode == HistoryUtils.SubmissionMode.Auto && string.IsNullOrEmpty(efileID))
            {
                throw new Exception("Can't store an auto submission without a submission ID.");
            }

            // Read-modify-write: the collection saved in outputDirectory is loaded, one record
            // added, and the whole collection written back to the same directory.
            EFPSubmissionCollection efpSubs = EFPSubmissionCollection.DeserializeEFPSubmissionCollection(outputDirectory);

            // The record's UserName holds the machine name, and its date is the local time of
            // storing.
            efpSubs.AddANewSubmission(
                new SubmissionInfo
                {
                    SubmissionDate = DateTime.Now,
                    SubmissionID = efileID,
                    SubmissionMode = mode,
                    UserName = Environment.MachineName
                });
            efpSubs.SerializeMyself(outputDirectory);
        }

        public static void StoreADataPasswordForASubmission(string subid, string dataPassword)
        {
            Logger.WriteToLog(string.Format("In StoreADataPasswordForASubmission(), about to store for [{0}]", subid));

            // Same load, append and save pattern on the data-password key store, one entry per
            // submission ID.
            TFCDataPasswordSecretKeyStore dataPass = 
                TFCDataPasswordSecretKeyStore.DeserializeEFPSubmissionCollection();

            dataPass.AddANewSubmission(new EFileDataPasswordInfo(subid, dataPassword));
            dataPass.SerializeMyself();
        }
    }
}
