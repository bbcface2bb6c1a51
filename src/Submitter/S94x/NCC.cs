using System;
using System.Windows.Forms;
using Syvetix.WizardControl;

namespace Syvetix.Submitter.S94x
{
	/// <summary>
	/// Asks for the business name control that the IRS keeps for the employer's EIN and puts it
	/// in the state's BNC.
	/// </summary>
	public class NCC : Syvetix.WizardControl.WizardPage
	{
		private Submitter94xWizardState ws;
		private System.Windows.Forms.Label lbDesc;
		private System.Windows.Forms.Label lbNCC;
		private System.Windows.Forms.TextBox tbNCC;
		private System.Windows.Forms.Label lbError;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public NCC()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbDesc = new System.Windows.Forms.Label();
			this.lbNCC = new System.Windows.Forms.Label();
			this.tbNCC = new System.Windows.Forms.TextBox();
			this.lbError = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lbDesc
			// 
			this.lbDesc.Location = new System.Drawing.Point(8, 16);
			this.lbDesc.Name = "lbDesc";
			this.lbDesc.Size = new System.Drawing.Size(472, 72);
			this.lbDesc.TabIndex = 0;
			this.lbDesc.Text = "The IRS matches your return to its records by your EIN and your business name control: " +
				"up to four letters, digits, hyphens or ampersands, usually the first four characters of your business name. " +
				"Enter it as the IRS has it on record; a return whose name control does not match is rejected.";
			// 
			// lbNCC
			// 
			this.lbNCC.Location = new System.Drawing.Point(8, 104);
			this.lbNCC.Name = "lbNCC";
			this.lbNCC.Size = new System.Drawing.Size(160, 20);
			this.lbNCC.TabIndex = 1;
			this.lbNCC.Text = "Business Name Control:";
			this.lbNCC.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbNCC
			// 
			this.tbNCC.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.tbNCC.Location = new System.Drawing.Point(176, 104);
			this.tbNCC.MaxLength = 4;
			this.tbNCC.Name = "tbNCC";
			this.tbNCC.Size = new System.Drawing.Size(80, 20);
			this.tbNCC.TabIndex = 2;
			// 
			// lbError
			// 
			this.lbError.ForeColor = System.Drawing.Color.Red;
			this.lbError.Location = new System.Drawing.Point(8, 144);
			this.lbError.Name = "lbError";
			this.lbError.Size = new System.Drawing.Size(472, 40);
			this.lbError.TabIndex = 3;
			// 
			// NCC
			// 
			this.Controls.Add(this.lbError);
			this.Controls.Add(this.tbNCC);
			this.Controls.Add(this.lbNCC);
			this.Controls.Add(this.lbDesc);
			this.Name = "NCC";
			this.Size = new System.Drawing.Size(500, 272);
			this.StateName = "Submitter94xWizardState";
			this.WizDescription = "Provide your IRS-issued Business Name Control below.";
			this.WizTitle = "Provide Business Name Control";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		public override string WizGetHelp()
		{
			return "BusinessNameControl";
		}

		public override void WizSetupPage(NavigationDirection nd)
		{
			ws = (Submitter94xWizardState)State;
			lbError.Text = "";
			if (ws.BNC != null)
				tbNCC.Text = ws.BNC;
		}

		/// <summary>
		/// The code must be given and hold no spaces; otherwise the page says why and keeps the
		/// wizard on it.
		/// </summary>
		public override bool WizLeavingPage(NavigationDirection nd)
		{
			lbError.Text = "";
			if (tbNCC.Text.Trim().Length == 0)
			{
				lbError.Text = "Please enter your Name Control Code before continuing.";
				return false;
			}
			if (tbNCC.Text.IndexOf(" ") != -1)
			{
				lbError.Text = "Your Name Control Code must not contain any spaces.";
				return false;
			}

			ws.BNC = tbNCC.Text;
			return true;
		}
	}
}
