// Stand-in for the SUTA web-site upload client, which cannot be reached here (it would run the
// web-automation script against the state's site): the upload is stored under StandInServiceFolder
// like every agency upload (see InternetFiler), with the script's name and the names of the
// parameters it was given (not their values, which hold the site's password).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Syvetix.InternetFilers
{
    /// <summary>
    /// Uploads a SUTA return through a state's web site by a web-automation script.
    /// </summary>
    public class SUTAInternetFiler : InternetFiler
    {
        private readonly Hashtable webAutomaterParams;
        private readonly string scriptPath;

        public SUTAInternetFiler(DateTime reportingDate, Label lbCurrent, ProgressBar pbCurrent, ProgressBar pbTotal,
            Hashtable webAutomaterParams, string scriptPath)
            : base(reportingDate, lbCurrent, pbCurrent, pbTotal)
        {
            this.webAutomaterParams = webAutomaterParams;
            this.scriptPath = scriptPath;
        }

        protected override string Agency
        {
            get { return "SUTA"; }
        }

        protected override string TaxType
        {
            get { return "SUTA"; }
        }

        protected override string Jurisdiction
        {
            get { return ""; }
        }

        /// <summary>
        /// The script and the parameter names that came with the upload.
        /// </summary>
        protected override string Details
        {
            get
            {
                List<string> names = new List<string>();
                if (this.webAutomaterParams != null)
                {
                    foreach (object key in this.webAutomaterParams.Keys)
                        names.Add(Convert.ToString(key));
                }
                names.Sort();
                return string.Format("script: {0}; parameters: {1}", Path.GetFileName(this.scriptPath ?? ""), string.Join(", ", names.ToArray()));
            }
        }
    }
}
