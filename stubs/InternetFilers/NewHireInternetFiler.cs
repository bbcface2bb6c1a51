// Stand-in for the state new hire site upload client, which cannot be reached here (it would fill
// in the agency's web pages): the upload is stored under StandInServiceFolder like every agency
// upload (see InternetFiler), with the names of the inputs it was given (not their values, which
// hold the site's password).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Syvetix.InternetFilers.com.syvetix.www;

namespace Syvetix.InternetFilers
{
    /// <summary>
    /// Uploads a new hire file through a state's web site.
    /// </summary>
    public class NewHireInternetFiler : InternetFiler
    {
        private readonly Hashtable inputValues;
        private readonly AutoSubURL[] urls;
        private readonly NHInstructions instructions;

        public NewHireInternetFiler(DateTime reportingDate, Label lbCurrent, ProgressBar pbCurrent, ProgressBar pbTotal,
            Hashtable inputValues, AutoSubURL[] urls, NHInstructions instructions)
            : base(reportingDate, lbCurrent, pbCurrent, pbTotal)
        {
            this.inputValues = inputValues;
            this.urls = urls;
            this.instructions = instructions;
        }

        protected override string Agency
        {
            get { return "NewHire"; }
        }

        protected override string TaxType
        {
            get { return "NEWHIRE"; }
        }

        protected override string Jurisdiction
        {
            get { return ""; }
        }

        /// <summary>
        /// The pages, the input names and the instruction that came with the upload.
        /// </summary>
        protected override string Details
        {
            get
            {
                List<string> names = new List<string>();
                if (this.inputValues != null)
                {
                    foreach (object key in this.inputValues.Keys)
                    {
                        AutoSubURLinput input = key as AutoSubURLinput;
                        names.Add(input != null ? input.inputName : Convert.ToString(key));
                    }
                }
                return string.Format("pages: {0}; inputs: {1}; instruction: {2}",
                    this.urls == null ? 0 : this.urls.Length, string.Join(", ", names.ToArray()),
                    this.instructions == null ? "" : this.instructions.ID.ToString());
            }
        }
    }
}
