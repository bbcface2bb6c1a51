/*
 * Routes the California new hire submission wizard from one page to the next, using the id of the
 * page being left and the shared state. GetNext returns the next page for three known ids and null
 * for any other id. The single state instance is created with the submitter and returned by
 * GetState, so every page reads and writes the same flags, such as AutoSubmission.
 */
using System;
using Syvetix.StandAloneFiler;
using Syvetix.WizardControl;
using Syvetix.Submitter.CommonPages;

namespace Syvetix.Submitter.CaNewhireAuto
{
	/// <summary>
	/// Summary description for CANewHireAutoSubmitter.
	/// </summary>
	public class CANewHireAutoSubmitter : ISubmitter
	{
		CANewHireAutoState state = new CANewHireAutoState();
		
		public CANewHireAutoSubmitter()
		{} 

		public bool IsSupported(EFileOption efo)
		{
			return false;
		}

		public WizardPage GetNext(string id)
		{			
			switch (id)
			{
				// Historical submissions go straight to the status page
				case "ViewFilingInfo":
					// Only a filing loaded from history that already has an EFile ID skips
					// straight to the status page.
					if ((state.FilingInfo.FromHistory) && (state.FilingInfo.EFileID != null))
						return new Status();
					else
					{
						return new VerifyContactInfo();
					}				

				case "VerifyContactInfo":
					return new Submit();
				
				case "ManOrAuto":
					if (state.AutoSubmission)
						return new VerifyContactInfo();
					else
					{						
						EFileOption wantedOption = state.FilingInfo.SelectedEFileOption;
						// The option descriptions are lower-cased before the search, so the match
						// ignores case; if several contain "manual", the last one wins, and if
						// none do, the selected option is kept.
						foreach (EFileOption efo in state.FilingInfo.EFileOptions)
						{
							if (efo.Description.ToLower().IndexOf("manual") != -1)
							{
								wantedOption = efo;
							}
						}
					
						return new Instructions(wantedOption, state.FilingInfo);
					}
			}

			return null;
		}

		public WizardState GetState()
		{
			return state;
		}
	}
	
	public class CANewHireAutoState : CommonSubmitterWizardState
	{
		/// <summary>
		/// Default to transmitting, or manual submission
		/// </summary>
		public bool AutoSubmission = true;

		public CANewHireAutoState()
		{
		}
	}
}
