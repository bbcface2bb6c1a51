using System.IO;
using System.Collections;

using Syvetix.InternetFilers.com.syvetix.www;
using Syvetix.WizardControl;

namespace Syvetix.StandAloneFiler
{
	/// <summary>
	/// InternetSubmitterWizardState is a container class for the internet submitter wizard's shared data.
	/// </summary>
	public class InternetSubmitterWizardState : SubmitterWizardState
	{

		/// <summary>
		/// Set to true is this filing will be uploaded automatically.
		/// </summary>
		public bool PerformAutomaticUpload;

		/// <summary>
		/// Set to true if this filing will be sent as a test file
		/// </summary>
		public bool SendTest;

		public string EFileID;

		public Hashtable NhInputValues; //newHireInputValues.

		public AutoSubURL [] NhURLs;

		public NHInstructions NhInstructions;
		
		public Hashtable WebAutomaterParams;

		/// <summary>
		/// All parameters defined in the XML instructions
		/// </summary>
		public ArrayList waAllParms;

		/// <summary>
		/// All parameters saved in the parameter XML
		/// </summary>
		public ArrayList waXmlParms;

		/// <summary>
		/// Path to parameter XML
		/// </summary>
		public string waParameterXML;

		/// <summary>
		/// Path to instruction XML
		/// </summary>
		public string waInstructionsXML;

	}

}
