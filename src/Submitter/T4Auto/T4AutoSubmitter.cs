/*
 * Drives the wizard flow for automatic T4 submission. One T4AutoState instance is shared by every
 * page for the whole run. IsSupported picks the e-file specs this submitter handles, and GetNext
 * maps the ID of the page just finished to the next page. The flow branches on history filings, on
 * the choice made in ManOrAuto, and on manual versus automatic submission.
 */
using System;
using Syvetix.Registration;
using Syvetix.WizardControl;
using Syvetix.StandAloneFiler;
using Syvetix.Submitter.CommonPages;

namespace Syvetix.Submitter.T4Auto
{
	public class T4AutoSubmitter : ISubmitter	
	{

		private T4AutoState state = new T4AutoState();

		public T4AutoSubmitter()
		{
			
		}
		
		/// <summary>
		/// The registration info and the other parameters are stored in the shared state; the atlas
		/// ID is kept as a string.
		/// </summary>
		public T4AutoSubmitter (string type, string jur, System.DateTime repDate, RegistrationInfo registrationInfo, string dataDir, string submissionType, int atlasID, string  returnName, string agencyName)
		{
			//pass in command line parameters
			state.type = type;
			state.jur = jur;
			state.repDate = repDate;
			
			state.RegistrationInfo = registrationInfo;
			state.atlasEFileID = atlasID.ToString();

			state.returnName = returnName;
			state.agencyName = agencyName;
		}

		public bool IsSupported (EFileOption efo)
		{
			// Only spec IDs 836 and 837 are supported.
			if(efo.SpecID == 836 ||efo.SpecID == 837)
				return true;
			
			return false;
		}

		public WizardPage GetNext(string id)
		{
			switch(id)
			{
				case "ViewFilingInfo":
					// A history filing that already has an EFileID goes to the status page instead
					// of choosing a method again.
					if(state.FilingInfo.FromHistory && state.FilingInfo.EFileID != null)
						return new Status();
					else
						return new ManOrAuto();
					
				case "ManOrAuto":
					if(state.AutoSubmission)
						return new CommonPages.VerifyContactInfo();
					else
						//skip the verify page and go straight to the instructions page
					{
						//here we need to determine which is the manual submission and give that to the instructions
						EFileOption efo = state.FilingInfo.SelectedEFileOption;
						// Takes the last option whose description contains "manual", compared
						// without case. If none matches, the selected option is kept.
						foreach(EFileOption opt in state.FilingInfo.EFileOptions)
						{
							if(opt.Description.ToLower().IndexOf("manual") != -1)
							{
								efo = opt;
							}
						}
				
						return new CommonPages.Instructions(efo,state.FilingInfo);
					}

				// Automatic submission passes through VerifyContactInfo before reaching Submit.
				case "VerifyContactInfo":
					return new Submit();
				default:
					// Any other page ID returns null.
					return null;
			}
			
		}			

		public WizardState GetState()
		{
			return state;
		}
	}
	
	/// <summary>
	/// the users state through the wizard
	/// </summary>
	public class T4AutoState : CommonSubmitterWizardState
	{
		/// <summary>
		/// Defaults to true until ManOrAuto.WizLeavingPage overwrites it.
		/// </summary>
		public bool AutoSubmission = true;

		public string webAccessCode  = String.Empty;
		public string webAccessAccountNumber = String.Empty;

		public string type = String.Empty;
		public string jur = String.Empty;
		public DateTime repDate = DateTime.MinValue;

		public string atlasEFileID = String.Empty;

		public string returnName = String.Empty;
		
		public string agencyName = String.Empty;

		/// <summary>
		/// Filled in by Submit.SubmitFile and read by its cancel and polling code.
		/// </summary>
		public string submissionID = String.Empty;

		
		public T4AutoState()
		{
			
		}
	}
}
