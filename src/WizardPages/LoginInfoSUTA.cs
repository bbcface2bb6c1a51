using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.GSUtils;
using Syvetix.StandAloneFiler;
using Syvetix.WizardControl;

namespace Syvetix.WizardPages
{
	/// <summary>
	/// Summary description for LoginInfoSUTA.
	/// </summary>
	public class LoginInfoSUTA : WizardPage
	{
		private System.ComponentModel.Container components;
		ArrayList paramControls;

		public LoginInfoSUTA()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScroll = true;
			this.Name = "LoginInfoSUTA";
			this.Size = new System.Drawing.Size(496, 232);
			this.WizDescription = "To automatically upload your file we need to collect some information from you th" +
				"at will be needed to upload your file.";
			this.WizTitle = "Automatic Upload Information";
		}
		#endregion

		#region Wizard Page Code

		public override void WizSetupPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			InternetSubmitterWizardState state=(InternetSubmitterWizardState)(this.State);

			// The page is shown again after Back and Next: its rows, with what was typed, stay.
			if(paramControls!=null)
			{
				base.WizSetupPage (nd);
				return;
			}

			//add inputs that we need from the user but we don't already have
			paramControls=new ArrayList(state.waAllParms.Count);

			SuspendLayout();
			// The file name and parameters already read from the XML get no row. displayed counts
			// only the rows added, so the rows stack without gaps.
			for(int i=0, displayed=0; i<state.waAllParms.Count; i++)
			{
				WebAutomater.Parameter param=(WebAutomater.Parameter)state.waAllParms[i];
				
				//if this is the filname parameter or one we already know about, skip it
				if(param.Variable!="@Filename" &&
					state.waXmlParms.IndexOf(param)==-1)    
				{
					LoginParameter lp=new LoginParameter(param.Description,param.Variable,false);
					paramControls.Add(lp);

					// With a row height of 24, rows sit at y 20, 52, 84. AutoScroll lets rows past
					// the page height scroll.
					lp.Location=new Point(8,20+(8+lp.Size.Height)*displayed);

					Controls.Add(lp);
					displayed++;
				}
			}
			ResumeLayout();

			// Base setup runs only after the rows are added.
			base.WizSetupPage (nd);
		}


		public override bool WizLeavingPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			// Any failure, including a state that is not an InternetSubmitterWizardState, is
			// rethrown as UserFriendlyException with the original inside.
			try
			{
				InternetSubmitterWizardState state=(InternetSubmitterWizardState)(this.State);

				//be sure the user filled in all the information in
				int filledCount=0;
				// Every value is written to WebAutomaterParams before the check, so a refused
				// leave still keeps the filled values stored.
				for(int i=0; i<paramControls.Count;i++)
				{
					LoginParameter lp=(LoginParameter)paramControls[i];
					// Null and empty both count as unfilled.
					if(lp.Value!=null && lp.Value!=String.Empty)
					{
						filledCount++;
					}

					//store in state 
					state.WebAutomaterParams[lp.Parameter]=lp.Value;
				}

				if(filledCount<paramControls.Count)
				{
					MessageBox.Show("You must fill in all information on this page before continuing.", 
                        "Missing Login Information",MessageBoxButtons.OK,MessageBoxIcon.Error);
					return false;
				}
				return base.WizLeavingPage (nd);
			}
			catch (Exception e)
			{
				throw new UserFriendlyException("An error has occured in the wizard.  If the problem persists contact Support.", e);
			}
		}


		#endregion
	}
}
