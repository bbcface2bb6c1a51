/*
 * Plugs the RL1 pages into the stand-alone filer through ISubmitter. It accepts only options with
 * spec ID 58, maps the id of the page being left to the next page using the shared RL1State, and
 * returns that same state instance, which every page casts from base.State.
 */
using System;
using Syvetix.StandAloneFiler;
using Syvetix.WizardControl;




namespace Syvetix.Submitter.RL1
{
	/// <summary>
	/// Summary description for Submitter.
	/// </summary>
	public class RL1Submitter:Syvetix.StandAloneFiler.ISubmitter
	{
		private RL1State state = new RL1State();

		public RL1Submitter()
		{
		}

		/// <summary>
		/// atlasID is kept as text in state.atlasEFileID.
		/// </summary>
		public RL1Submitter(string type, string jur, DateTime repDate, Syvetix.Registration.RegistrationInfo registrationInfo, string dataDir, string submissionType, int atlasID, string returnName, string agencyName)
		{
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
			if(efo.SpecID == 58)
				return true;
			return false;
		}

		public  WizardPage GetNext(string id)
		{
			switch(id)
			{
				case "ViewFilingInfo":
					// A history filing with any non-null EFileID, even an empty one, goes straight
					// to the status page.
					if(state.FilingInfo.FromHistory && state.FilingInfo.EFileID != null)
						return new Status();
					return new ManOrAuto();
				case "VerifyContactInfo":
					return new Submit();
				case "ManOrAuto":
					// Automatic submission goes through contact verification, whose id then leads
					// to Submit.
					if(state.AutoSubmission)
						return new Syvetix.Submitter.CommonPages.VerifyContactInfo();	
						// Manual submission uses the last option whose description contains
						// "manual" in any case. If there is none, the user's selected option is
						// kept.
						EFileOption efo = state.FilingInfo.SelectedEFileOption;
						foreach(EFileOption efi in state.FilingInfo.EFileOptions)
						{
							if(efi.Description.ToLower().IndexOf("manual") != -1)
								efo = efi;
						}
					return new Syvetix.Submitter.CommonPages.Instructions(efo, state.FilingInfo);
			}
			// Any other page id yields null.
			return null;
		}

		public WizardState GetState()
		{
			return state;
		}
	}
}
