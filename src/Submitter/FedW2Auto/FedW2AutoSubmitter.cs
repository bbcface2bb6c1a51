/*
 * Routes the W2 wizard: GetNext maps the id of the page just finished to the next page, reading
 * the shared FedW2AutoState that ManOrAuto writes its choice into. From the filing view it goes to
 * Status for a history filing with an EFile ID, and otherwise to ManOrAuto. An automatic choice
 * continues to contact verification and then Submit; a manual choice goes to instructions.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.WizardControl;
using GSUtils = Syvetix.GSUtils;
using Syvetix.StandAloneFiler;

namespace Syvetix.Submitter.FedW2Auto
{
	public class FedW2AutoSubmitter : ISubmitter
	{
        FedW2AutoState state = new FedW2AutoState();

        public FedW2AutoSubmitter()
        {
        
        }

        #region ISubmitter Members

        public bool IsSupported(EFileOption efo)
        {
            if (efo.SpecID == 1 || efo.SpecID == 356)
                return true;

            return false;
        }

        public WizardPage GetNext(string id)
        {
            
			switch(id)
			{
                case "ViewFilingInfo":
                    if (state.FilingInfo.FromHistory && state.FilingInfo.EFileID != null)
                        return new Status();
                    break;
				case "VerifyContactInfo":
					return new Submit();
                case "ManOrAuto":
                    if (state.AutoSubmission)
                        return new Submitter.CommonPages.VerifyContactInfo();

                    EFileOption efo = state.FilingInfo.SelectedEFileOption;
                    foreach (EFileOption option in state.FilingInfo.EFileOptions)
                    {
                        // Last match wins: with several options whose description contains
                        // "manual", the final one is used. With none, the selected option stays.
                        if (option.Description.ToLower().IndexOf("manual") != -1)
                        {
                            efo = option;
                        }
                    }

                    return new Submitter.CommonPages.Instructions(efo, state.FilingInfo);

                default:
                    return null;
					
			}

            // Reached only when ViewFilingInfo breaks, that is, for anything other than a history
            // filing with an EFile ID.
            return new ManOrAuto();
        }

        public WizardState GetState()
        {
            return state;
        }

        #endregion
    }

}
