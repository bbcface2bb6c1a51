/*
 * Routes 94x e-filings through the wizard. IsSupported accepts tax types starting with "94",
 * GetNext picks the next page from the current page id, and GetState hands out the one
 * Submitter94xWizardState that every page shares.
 */
using System;
using Syvetix.StandAloneFiler;
using Syvetix.WizardControl;
using Syvetix.Submitter.CommonPages;

namespace Syvetix.Submitter.S94x
{
    public class Submitter94x : ISubmitter
    {
        Submitter94xWizardState state = new Submitter94xWizardState();

        public Submitter94x()
        {
        }

        #region ISubmitter Members

        public bool IsSupported(EFileOption efo)
        {
            // A null TaxType counts as unsupported instead of throwing.
            if (efo.TaxType != null && (efo.TaxType.StartsWith("94")))
                return true;
            return false;
        }

        public WizardPage GetNext(string id)
        {
            switch (id)
            {
                case "ViewFilingInfo":
                    // Filings reopened from history that already have an EFileID go to the status
                    // page instead of the submission path.
                    if (state.FilingInfo.FromHistory && state.FilingInfo.EFileID != null)
                        return new Status();
                    else
                        return new NCC();

                case "NCC":
                    return new VerifyContactInfo();
                case "VerifyContactInfo":
                    // An existing output file sends the filing to GenericSubmit; without one,
                    // Submit builds and submits the filing through the web service.
                    if (System.IO.File.Exists(state.FilingInfo.OutputFile))
                        return new GenericSubmit();
                    else
                        return new Submit();

            }

            // Any other id yields null.
            return null;
        }

        public WizardState GetState()
        {
            return state;
        }

        #endregion ISubmitter Members
    }
}
