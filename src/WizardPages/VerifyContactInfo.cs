/*
 * Lets the user review and correct the contact name, phone, extension and email for an internet
 * submission. WizSetupPage fills the boxes from the state's FilingInfo.ContactInfo. It then
 * replaces them with the attributes of the first FORMSET element in the input XML when that file
 * exists. WizLeavingPage checks every field, lists all the problems at once in a red label, and
 * copies the trimmed values back into the state only when there are none.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Syvetix.WizardControl;
using Syvetix.StandAloneFiler;

namespace Syvetix.WizardPages
{
	/// <summary>
	/// Summary description for VerifyContactInfo.
	/// </summary>
	public class VerifyContactInfo : WizardPage
	{
		#region Private Fields

		/// <summary>
		/// Set in WizSetupPage, and WizLeavingPage relies on it, so the page must be set up before
		/// it is left.
		/// </summary>
		InternetSubmitterWizardState ws; // shortcut reference to the state

		#endregion

		#region WinForm Fields

		private System.Windows.Forms.TextBox tbPhone;
		private System.Windows.Forms.TextBox tbPhoneExt;
		private System.Windows.Forms.TextBox tbEmail;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lbDesc;
		private System.Windows.Forms.Label lbError;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Constructors

		/// <summary>
		/// Create VerifyContactInfo Page
		/// </summary>
		public VerifyContactInfo()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// Set the Control Appearance
			lbDesc.Text = "Please review the contact information below and make any necessary corrections.  The contact person " +
				"is responsible for the accuracy of the electronic submission and should be able to " +
				"resolve any issues which may arise with the submission.";
		}
		#endregion

		#region Private Methods and Event Handlers

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )  components.Dispose();
			}

			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tbPhone = new System.Windows.Forms.TextBox();
			this.tbPhoneExt = new System.Windows.Forms.TextBox();
			this.tbEmail = new System.Windows.Forms.TextBox();
			this.tbName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lbDesc = new System.Windows.Forms.Label();
			this.lbError = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// tbPhone
			// 
			this.tbPhone.Location = new System.Drawing.Point(72, 96);
			this.tbPhone.MaxLength = 14;
			this.tbPhone.Name = "tbPhone";
			this.tbPhone.Size = new System.Drawing.Size(100, 20);
			this.tbPhone.TabIndex = 5;
			// 
			// tbPhoneExt
			// 
			this.tbPhoneExt.Location = new System.Drawing.Point(208, 96);
			this.tbPhoneExt.MaxLength = 6;
			this.tbPhoneExt.Name = "tbPhoneExt";
			this.tbPhoneExt.Size = new System.Drawing.Size(72, 20);
			this.tbPhoneExt.TabIndex = 10;
			// 
			// tbEmail
			// 
			this.tbEmail.Location = new System.Drawing.Point(72, 128);
			this.tbEmail.Name = "tbEmail";
			this.tbEmail.Size = new System.Drawing.Size(208, 20);
			this.tbEmail.TabIndex = 15;
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(72, 64);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(208, 20);
			this.tbName.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(24, 67);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(35, 13);
			this.label1.TabIndex = 7;
			this.label1.Text = "Name";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(21, 96);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(38, 13);
			this.label2.TabIndex = 8;
			this.label2.Text = "Phone";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(178, 99);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(22, 13);
			this.label3.TabIndex = 9;
			this.label3.Text = "Ext";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(27, 131);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(32, 13);
			this.label4.TabIndex = 10;
			this.label4.Text = "Email";
			// 
			// lbDesc
			// 
			this.lbDesc.Location = new System.Drawing.Point(8, 8);
			this.lbDesc.Name = "lbDesc";
			this.lbDesc.Size = new System.Drawing.Size(488, 40);
			this.lbDesc.TabIndex = 11;
			this.lbDesc.Text = "label5";
			// 
			// lbError
			// 
			this.lbError.ForeColor = System.Drawing.Color.Red;
			this.lbError.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.lbError.Location = new System.Drawing.Point(24, 160);
			this.lbError.Name = "lbError";
			this.lbError.Size = new System.Drawing.Size(472, 56);
			this.lbError.TabIndex = 12;
			this.lbError.Text = "Error Text";
			// 
			// VerifyContactInfo
			// 
			this.AutoSize = true;
			this.Controls.Add(this.lbError);
			this.Controls.Add(this.lbDesc);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbName);
			this.Controls.Add(this.tbEmail);
			this.Controls.Add(this.tbPhoneExt);
			this.Controls.Add(this.tbPhone);
			this.Name = "VerifyContactInfo";
			this.Size = new System.Drawing.Size(500, 375);
			this.StateName = "InternetSubmitterWizardState";
			this.WizDescription = "Is the contact information below correct?";
			this.WizTitle = "Verify Contact Information";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Overridden Methods - WizardControl.WizardPages

		/// <summary>
		/// Called when the Help Button is pressed.
		/// </summary>
		/// <returns>The HTML help file to display.</returns>
		public override string WizGetHelp()
		{
			// Display the help on the main screen
			return "VerifyContactInfo";
		}


		/// <summary>
		/// Called when this page is displayed in the Wizard.
		/// </summary>
		/// <param name="nd">How was this page activated? Next or Back?</param>
		public override void WizSetupPage(NavigationDirection nd)
		{
			this.ws = (InternetSubmitterWizardState)this.State;

			// Hide the Error Label
			lbError.Visible = false;

			// These state values show only when the input XML is missing or has no FORMSET
			// element; otherwise loadContactInfo replaces them.
			tbEmail.Text  = this.ws.FilingInfo.ContactInfo.Email;
			tbName.Text   = this.ws.FilingInfo.ContactInfo.Name;
			tbPhone.Text  = this.ws.FilingInfo.ContactInfo.Phone;
			tbPhoneExt.Text = this.ws.FilingInfo.ContactInfo.PhoneExt;

			loadContactInfo();

		}
			

		/// <summary>
		/// Called when the user moves off of this page.
		/// </summary>
		/// <param name="nd">Where to navigate to?</param>
		/// <returns>True or False</returns>
		public override bool WizLeavingPage(NavigationDirection nd)
		{
			// Clear the error label
			lbError.Text = string.Empty;

			if ( tbName.Text.Trim() == string.Empty)
				lbError.Text += "* The name is a required field.\r\n";

			// Accepts ten digits with an optional area code in parentheses and at most one space,
			// dot or dash between groups. For example, "(555) 123-4567", "555.123.4567" and
			// "5551234567" pass, but "555-1234" fails.
			const string PHONER = @"^((\(\d{3}\))|\d{3})[ .-]?\d{3}[ .-]?\d{4}$";
			Match match1 = Regex.Match(tbPhone.Text.Trim(), PHONER);
			if ( !match1.Success )
			{
				if ( tbPhone.Text.Trim() == string.Empty )
					lbError.Text += "* The phone number is a required field.\r\n";
				else
					lbError.Text += "* Please specify a valid phone number.\r\n";
			}

			// Up to six letters or digits; an empty extension is allowed.
			Match match2 = Regex.Match(tbPhoneExt.Text.Trim(), @"^[A-Za-z0-9]{0,6}$");
			if ( !match2.Success )
				lbError.Text += "* Please specify a valid extension.\r\n";

			if ( tbEmail.Text == null || tbEmail.Text.Trim() == string.Empty )
				lbError.Text += "* The email address is a required field.\r\n";
			else
			{
				tbEmail.Text = (tbEmail.Text == null) ? string.Empty : tbEmail.Text.Trim();
				int endII = (tbEmail.Text.IndexOf("@") > -1) ? tbEmail.Text.LastIndexOf(".") : -1;
				if(tbEmail.Text.IndexOf("@") < 1 || endII == -1 || endII -1 <= tbEmail.Text.IndexOf("@") || endII == tbEmail.Text.Length-1)
					lbError.Text += "* Please specify a valid email address.\r\n";
			}

			// Problems are added one by one above, so the label shows when any check failed.
			lbError.Visible = (lbError.Text.Trim() != string.Empty);

			// Data is Correct, put it in the state for other parts.
			if (!lbError.Visible)
			{
				ws.FilingInfo.ContactInfo.Name        = tbName.Text.Trim();
				ws.FilingInfo.ContactInfo.Phone       = tbPhone.Text.Trim();
				ws.FilingInfo.ContactInfo.PhoneExt    = tbPhoneExt.Text.Trim();
				ws.FilingInfo.ContactInfo.Email       = tbEmail.Text.Trim();
			}
			return !lbError.Visible;
		}
		#endregion

		void loadContactInfo()
		{
			// Elements are matched when their upper-cased name contains FORMSET, and the first
			// match wins. A missing attribute gives null, which clears that box. XmlResolver is
			// set to null so external resources are not fetched.
			if(!System.IO.File.Exists(ws.FilingInfo.InputXML))
				return;

			System.Xml.XmlTextReader xmfInput = new System.Xml.XmlTextReader(ws.FilingInfo.InputXML);
			xmfInput.XmlResolver = null;
			while(xmfInput.Read())
			{
				if(xmfInput.NodeType == System.Xml.XmlNodeType.Element && xmfInput.Name.ToUpper().IndexOf("FORMSET") != -1)
				{
					tbName.Text   = xmfInput.GetAttribute("ContactName");
					tbPhone.Text  = xmfInput.GetAttribute("ContactPhone");
					tbPhoneExt.Text  = xmfInput.GetAttribute("ContactPhoneExt");
					tbEmail.Text  = xmfInput.GetAttribute("ContactEmail");
					break;
				}
			}

			xmfInput.Close();

		}
	}
}
