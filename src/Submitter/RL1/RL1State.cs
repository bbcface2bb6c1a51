using System;
using Syvetix.WizardControl;
using Syvetix.Registration;

namespace Syvetix.Submitter.RL1
{
	/// <summary>
	/// Summary description for RL1State.
	/// </summary>
	public class RL1State : CommonSubmitterWizardState
	{
        /// <summary>
        /// ManOrAuto overwrites this from its radio button whenever that page is left.
        /// </summary>
        public bool AutoSubmission = true;
        public string webAccessCode = String.Empty;
        public string webAccessAccountNumber = String.Empty;

        //SPecial Fields from original filer used in submitter code
        public string type = String.Empty;
		public string jur = String.Empty;
		public DateTime repDate = DateTime.MinValue;
		public string atlasEFileID = String.Empty;
		public string returnName = String.Empty;
		public string agencyName = String.Empty;
		/// <summary>
		/// Set from the result of the submit call and used by the Submit page for polling and
		/// cancelling.
		/// </summary>
		public string submissionID = String.Empty;

	}
}
