/*
 * Lets the user pick a test or live submission: WizSetupPage shows the state's SendTest flag in
 * the radio buttons, and WizLeavingPage stores whether rbTest is checked back into it.
 */
using System.Windows.Forms;
using Syvetix.WizardControl;
using Syvetix.StandAloneFiler;

namespace Syvetix.WizardPages
{
	public partial class TestFile : WizardPage
	{
        /// <summary>
        /// Set in WizSetupPage; WizLeavingPage reads it without a null check, so it relies on
        /// WizSetupPage having run first.
        /// </summary>
        private InternetSubmitterWizardState ws = null;
		private System.Windows.Forms.RadioButton rbTest;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RadioButton rbLive;

		public TestFile()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override string WizGetHelp()
		{
            return "SubmitTestFile";
		}

		public override void WizSetupPage(NavigationDirection nd)
		{
			this.ws = (InternetSubmitterWizardState)this.State;

			if (this.ws.SendTest)
				this.rbTest.Checked = true;
			else
				this.rbLive.Checked = true;
		}

		public override bool WizLeavingPage(NavigationDirection nd)
		{
			this.ws.SendTest = this.rbTest.Checked;

			return true;
		}
	}
}
