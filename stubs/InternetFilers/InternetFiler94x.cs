// Stand-in for the 94x upload client, which cannot be reached here: uploads are stored under
// StandInServiceFolder like every agency upload (see InternetFiler).
using System;
using System.Windows.Forms;

namespace Syvetix.InternetFilers
{
    /// <summary>
    /// Uploads 94x returns.
    /// </summary>
    public class InternetFiler94x : InternetFiler
    {
        public InternetFiler94x(DateTime reportingDate)
            : base(reportingDate, null, null, null)
        {
        }

        public InternetFiler94x(DateTime reportingDate, Label lbCurrent, ProgressBar pbCurrent, ProgressBar pbTotal)
            : base(reportingDate, lbCurrent, pbCurrent, pbTotal)
        {
        }

        protected override string Agency
        {
            get { return "94x"; }
        }

        protected override string TaxType
        {
            get { return "94x"; }
        }
    }
}
