/*
 * Routes the wizard for filings handled by the PTS engine, accepting only e-file options whose
 * SpecID is -99. The full constructor copies the filing's type, jurisdiction, dates, registration
 * and return details into a PTSEngineSubmitterWizardState that the pages read. GetNext sends
 * 1095-C filings through BNCC and then either save pages for listed state jurisdictions or contact
 * verification and a generic submit. All other filings go straight to InstructionsWithSubmit.
 */
using Syvetix.GSUtils;
using Syvetix.InternetFilers.com.syvetix.www;
using Syvetix.Registration;
using Syvetix.Submitter.CommonPages;
using Syvetix.WizardControl;
using Syvetix.WizardPages;
using System.Collections.Generic;
using System;
using System.Windows.Forms;

namespace Syvetix.StandAloneFiler
{
	public class PTSEngineSubmitter : System.Windows.Forms.Form, ISubmitter
	{   
		private string type, jur, dataDir;
		private DateTime repDate;
		private RegistrationInfo registrationInfo;
		private PTSEngineSubmitterWizardState wizardState;

		/// <summary>
		/// Jurisdictions for which BNCC leads to saving an e-file rather than submitting; matching
		/// is exact and case-sensitive.
		/// </summary>
		private readonly List<string> state1095s = new List<string>
		                                           {
		                                           	"US-NJ",
		                                           	"US-DC",
		                                           	"US-RI",
		                                           	"US-MA",
		                                           	"US-CA"
		                                           };

		/// <summary>
		/// Type and jurisdiction are stored both in the lowercase fields and in the inherited Type
		/// and Jurisdiction members, because routing reads the latter.
		/// </summary>
		public PTSEngineSubmitter(string type, string jur, System.DateTime repDate, RegistrationInfo registrationInfo, string dataDir, 
			string submissionType, int atlasID, string returnName, string agencyName)
		{
			this.type = type;
			this.jur = jur;
			this.repDate = repDate;
			this.registrationInfo = registrationInfo;
			this.dataDir = dataDir;
			wizardState = new PTSEngineSubmitterWizardState();
			wizardState.type				= type;
			wizardState.jur					= jur;
			wizardState.Type				= type;
			wizardState.Jurisdiction		= jur;
			wizardState.repDate				= repDate;
			wizardState.RegistrationInfo	= registrationInfo;
			wizardState.dataDir				= dataDir;
			wizardState.atlasEFileID		= atlasID.ToString();
			wizardState.submissiontype		= submissionType;
			wizardState.returnName			= returnName;
			wizardState.agencyName			= agencyName;
		}
		/// <summary>
		/// Leaves wizardState null, so GetState returns null and GetNext would throw on any ID that
		/// reads the state.
		/// </summary>
		public PTSEngineSubmitter()
		{
		}

		#region ISubmitter Members

		public WizardState GetState()
		{
			return wizardState;
		}

		public bool IsSupported(EFileOption efo)
		{
			if (efo.SpecID == -99)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Blank IDs show an error and return null; unlisted IDs and NEWSUBMITTERWIZARD also return
		/// null.
		/// </summary>
		public WizardPage GetNext(string id)
		{
			if ( id == null || id.Trim() == string.Empty )
			{
				MessageBox.Show("Unable to display the next page of the Submission Wizard because a valid PageID was not specified.  The wizard will now exit.",
					"Error Display Next Page", 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error);
				return null;
			}

			WizardPage page = null;

			switch ( id.Trim().ToUpper() )
			{
				case "VIEWFILINGINFO":
					if (wizardState.Type == "1095-C")
					{
						return new BNCC();
					}
					return new InstructionsWithSubmit(wizardState);
                case "BNCC":

                    // US-CA needs the manifest variant; the other listed states save a plain
                    // e-file. Both save pages then lead to InstructionsWithSubmit.
                    if (state1095s.Contains(wizardState.Jurisdiction))
                    {
                        if (wizardState.Jurisdiction == "US-CA")
                        {
                            return new SaveEFileWithManifest();
                        }
                        return new SaveEFile();
                    }
                    // Jurisdictions not in the list go to contact verification, whose next page is
                    // GenericSubmit.
                    return new Syvetix.Submitter.CommonPages.VerifyContactInfo();
                case "SAVEEFILE":
                case "SAVEEFILEWITHMANIFEST":
                    return new InstructionsWithSubmit(wizardState);
                case "VERIFYCONTACTINFO":
                    return new GenericSubmit();
                case "NEWSUBMITTERWIZARD":
				default:
					break;
			}
			return page;
		}

		#endregion

		private void InitializeComponent()
		{
			// 
			// ManualInternetSubmitter
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(492, 348);
			this.Name = "ManualInternetSubmitter";

		}
	}
}
