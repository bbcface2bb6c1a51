/*
 * Picks the wizard page that follows the page whose id is passed in, reading the single
 * CASUTAAutoState that GetState hands out, where ManOrAuto stores AutoSubmission. An unrecognised
 * id returns null.
 */
using System;
using Syvetix.StandAloneFiler;
using Syvetix.WizardControl;
using Syvetix.Submitter.CommonPages;

namespace Syvetix.Submitter.CaSutaAuto
{
	/// <summary>
	/// Summary description for Submitter.
	/// </summary>
	public class CASUTAAutoSubmitter : ISubmitter
	{
		private CASUTAAutoState state = new CASUTAAutoState();

		public Syvetix.WizardControl.WizardPage GetNext(string id)
		{
			switch(id)
			{
				case "ViewFilingInfo"	: 
					// A filing from history that already has an EFileID goes to Status; otherwise
					// the break leads to VerifyContactInfo at the end.
					if (state.FilingInfo.FromHistory && state.FilingInfo.EFileID!=null) return new Status(); 
					break;
				case "VerifyContactInfo": return new Submit();
				case "ManOrAuto"		: 
					if (state.AutoSubmission) return new Syvetix.Submitter.CommonPages.VerifyContactInfo();
					else
					{
						EFileOption efOption = state.FilingInfo.SelectedEFileOption;
						// The last option whose description contains "manual", in any letter case,
						// wins; if none matches, the selected option is kept.
						foreach (EFileOption efo in state.FilingInfo.EFileOptions)
							if (efo.Description.ToLower().IndexOf("manual") != -1) efOption = efo;
						return new Instructions(efOption , state.FilingInfo);
					}

				default					: return null;
			}

			return new Syvetix.Submitter.CommonPages.VerifyContactInfo();
		}


		public bool IsSupported(EFileOption efo)
		{
			return false;
		}

		public Syvetix.WizardControl.WizardState GetState()
		{
			return this.state;
		}

	}
}
