// Stand-in for the SSA Business Services Online (W-2) upload client, which cannot be reached here:
// uploads are stored under StandInServiceFolder like every agency upload (see InternetFiler).
using System;
using System.Windows.Forms;

namespace Syvetix.InternetFilers
{
    /// <summary>
    /// Uploads W-2 files to the SSA.
    /// </summary>
    public class BSOInternetFiler : InternetFiler
    {
        public BSOInternetFiler(DateTime reportingDate)
            : base(reportingDate, null, null, null)
        {
        }

        public BSOInternetFiler(DateTime reportingDate, Label lbCurrent, ProgressBar pbCurrent, ProgressBar pbTotal)
            : base(reportingDate, lbCurrent, pbCurrent, pbTotal)
        {
        }

        protected override string Agency
        {
            get { return "BSO"; }
        }

        protected override string TaxType
        {
            get { return "W2"; }
        }
    }
}
