/*
 * Lets the user choose automatic or manual RL1 submission; choosing automatic reveals the web
 * access account number and code fields. WizSetupPage disables the automatic button and picks the
 * explanatory text for it. WizLeavingPage copies the choice and both text boxes into RL1State,
 * where RL1Submitter.GetNext reads AutoSubmission to choose the next page and Submit reads the two
 * codes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Syvetix.Submitter.RL1
{
	/// <summary>
	/// Choose Whether to automatically or manually submit data.
	/// </summary>
	public class ManOrAuto : Syvetix.WizardControl.WizardPage
	{
		private System.Windows.Forms.RadioButton radAuto;
		private System.Windows.Forms.Label labAuto;
		private System.Windows.Forms.Label labManual;
		private System.Windows.Forms.RadioButton radManual;
        private TextBox tbxWebAccessAccountNumber;
        private TextBox tbxWebAccessCode;
        private Label lblWebAccessAccountNumber;
        private Label lblWebAccessCode;
        private System.ComponentModel.Container components = null;

        public override string WizGetHelp()
		{
			return "ManAuto";
		}

        public ManOrAuto()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override void WizSetupPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			base.WizSetupPage (nd);

			try
			{
                // Once the button is disabled here, the check below selects the not-yet-activated
                // text for labAuto.
                radAuto.Enabled = false;
			}
			catch(Exception e)
			{
				Syvetix.GSUtils.Logger.WriteToLog("Unable to get whether or not to show the auto submitter for RL1s", e);
			}
			if(!radAuto.Enabled)
			{
				labAuto.Text = "The automatic submitter for this report has not yet been activated.  Please submit manually.";
			}
			else{
                // Brings the extra fields in line with the current choice, because the designer
                // starts them hidden.
                ChangeExtraInfoVisibility(radAuto.Checked);

                labAuto.Text = "Before " + 
					Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.CompanyName + 
					" logs into the submission agency's servers and securely transmit your RL1 information, please provide the information needed below.  Once transmitted, you will receive an EFile Identifier which can later be used to reference your submission.";
			}
		}

		public override bool WizLeavingPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			RL1State ws;
			
			ws = (RL1State) base.State;
			// RL1State defaults AutoSubmission to true, so this overwrite is what routes a manual
			// choice. With radManual checked by the designer, the stored value is false.
			ws.AutoSubmission = radAuto.Checked;
            // The text is saved whether or not the boxes are visible, so values typed before
            // switching to manual are still stored.
            ws.webAccessAccountNumber = tbxWebAccessAccountNumber.Text;
            ws.webAccessCode = tbxWebAccessCode.Text;

            return true;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.radAuto = new System.Windows.Forms.RadioButton();
			this.labAuto = new System.Windows.Forms.Label();
			this.labManual = new System.Windows.Forms.Label();
			this.radManual = new System.Windows.Forms.RadioButton();
            this.tbxWebAccessAccountNumber = new System.Windows.Forms.TextBox();
            this.tbxWebAccessCode = new System.Windows.Forms.TextBox();
            this.lblWebAccessAccountNumber = new System.Windows.Forms.Label();
            this.lblWebAccessCode = new System.Windows.Forms.Label();
            this.SuspendLayout();
			// 
			// radAuto
			// 
            this.radAuto.Enabled = false;
			this.radAuto.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radAuto.Location = new System.Drawing.Point(32, 32);
			this.radAuto.Name = "radAuto";
			this.radAuto.Size = new System.Drawing.Size(200, 24);
			this.radAuto.TabIndex = 0;
			this.radAuto.Text = "Automatic Submission";
            this.radAuto.CheckedChanged += new System.EventHandler(this.radAuto_CheckedChanged);
            // 
            // labAuto
            // 
            this.labAuto.Location = new System.Drawing.Point(48, 52);
			this.labAuto.Name = "labAuto";
			this.labAuto.Size = new System.Drawing.Size(408, 57);
			this.labAuto.TabIndex = 1;
			this.labAuto.Text = "label1";
			// 
			// labManual
			// 
			this.labManual.Location = new System.Drawing.Point(48, 202);
			this.labManual.Name = "labManual";
			this.labManual.Size = new System.Drawing.Size(408, 64);
			this.labManual.TabIndex = 3;
			this.labManual.Text = "You will be given steps that guide you through the manual submission process.  Yo" + 
				"u will submit via the internet and receive confirmation upon completion.";
			// 
			// radManual
			// 
			this.radManual.Checked = true;
			this.radManual.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radManual.Location = new System.Drawing.Point(32, 182);
			this.radManual.Name = "radManual";
			this.radManual.Size = new System.Drawing.Size(200, 24);
			this.radManual.TabIndex = 2;
			this.radManual.TabStop = true;
			this.radManual.Text = "Manual Submission";
            // 
            // tbxWebAccessAccountNumber
            // 
            this.tbxWebAccessAccountNumber.Location = new System.Drawing.Point(188, 124);
            this.tbxWebAccessAccountNumber.Name = "tbxWebAccessAccountNumber";
            this.tbxWebAccessAccountNumber.Size = new System.Drawing.Size(200, 20);
            this.tbxWebAccessAccountNumber.TabIndex = 4;
            this.tbxWebAccessAccountNumber.Visible = false;
            // 
            // tbxWebAccessCode
            // 
            this.tbxWebAccessCode.Location = new System.Drawing.Point(188, 150);
            this.tbxWebAccessCode.Name = "tbxWebAccessCode";
            this.tbxWebAccessCode.Size = new System.Drawing.Size(200, 20);
            this.tbxWebAccessCode.TabIndex = 5;
            this.tbxWebAccessCode.Visible = false;
            // 
            // lblWebAccessAccountNumber
            // 
            this.lblWebAccessAccountNumber.AutoSize = true;
            this.lblWebAccessAccountNumber.Location = new System.Drawing.Point(31, 127);
            this.lblWebAccessAccountNumber.Name = "lblWebAccessAccountNumber";
            this.lblWebAccessAccountNumber.Size = new System.Drawing.Size(151, 13);
            this.lblWebAccessAccountNumber.TabIndex = 6;
            this.lblWebAccessAccountNumber.Text = "Web Access Account Number";
            this.lblWebAccessAccountNumber.Visible = false;
            // 
            // lblWebAccessCode
            // 
            this.lblWebAccessCode.AutoSize = true;
            this.lblWebAccessCode.Location = new System.Drawing.Point(86, 153);
            this.lblWebAccessCode.Name = "lblWebAccessCode";
            this.lblWebAccessCode.Size = new System.Drawing.Size(96, 13);
            this.lblWebAccessCode.TabIndex = 7;
            this.lblWebAccessCode.Text = "Web Access Code";
            this.lblWebAccessCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblWebAccessCode.Visible = false;
            // 
            // ManOrAuto
            // 
            this.Controls.Add(this.lblWebAccessCode);
            this.Controls.Add(this.lblWebAccessAccountNumber);
            this.Controls.Add(this.tbxWebAccessCode);
            this.Controls.Add(this.tbxWebAccessAccountNumber);
			this.Controls.Add(this.labManual);
			this.Controls.Add(this.radManual);
			this.Controls.Add(this.labAuto);
			this.Controls.Add(this.radAuto);
			this.Name = "ManOrAuto";
			this.WizDescription = "Choose how you wish to submit this electronic report.";
			this.WizTitle = "Choose Submission Method";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// CheckedChanged fires on both check and uncheck, so picking manual hides the fields
        /// again.
        /// </summary>
        private void radAuto_CheckedChanged(object sender, EventArgs e)
        {
            ChangeExtraInfoVisibility(radAuto.Checked);
        }

        /// <summary>
        /// Shows or hides the two labels and two text boxes together, so a label never appears
        /// without its box.
        /// </summary>
        private void ChangeExtraInfoVisibility(bool visibility)
        {
            lblWebAccessAccountNumber.Visible = visibility;
            lblWebAccessCode.Visible = visibility;
            tbxWebAccessCode.Visible = visibility;
            tbxWebAccessAccountNumber.Visible = visibility;
        }
    }
}
