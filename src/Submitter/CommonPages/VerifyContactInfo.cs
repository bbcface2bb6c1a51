/*
 * Wizard page that collects and validates the filer's contact name, phone, extension and email
 * before submission. On setup it copies the contact values from the wizard state into the text
 * boxes, and then, unless the user arrived by Back, replaces them with values from the filing's
 * input XML. On leaving it validates the fields and writes the trimmed values back to the state,
 * whether or not they are valid. It returns false on any error. For 1095-C Atlas filings it then
 * asks whether SSNs were verified, posts the answer through a cached registration client, and
 * allows leaving only on Yes or No.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;

using Syvetix.WizardControl;
using Syvetix.StandAloneFiler;
using GSClientSecurityCommon;
using Syvetix.GSUtils;

namespace Syvetix.Submitter.CommonPages
{
	/// <summary>
	/// Summary description for VerifyContactInfo.
	/// </summary>
	public class VerifyContactInfo : Syvetix.WizardControl.WizardPage
	{
		/// <summary>
		/// Assigned in WizSetupPage; loadContactInfo, Voyeur and WizLeavingPage all read it, so
		/// setup must run before them.
		/// </summary>
		private Syvetix.Submitter.CommonSubmitterWizardState ws;
		/// <summary>
		/// The designer limits this box to 14 characters, the length of "(555) 123-4567", which is
		/// the longest form the phone pattern in WizLeavingPage accepts.
		/// </summary>
		private System.Windows.Forms.TextBox tbPhone;
		/// <summary>
		/// The designer limits this box to 6 characters, the same limit the extension pattern
		/// enforces.
		/// </summary>
		private System.Windows.Forms.TextBox tbPhoneExt;
		private System.Windows.Forms.TextBox tbEmail;
		private System.Windows.Forms.TextBox tbName;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label lbDesc;
        private Label lbError;
        private Label lbNextDir;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public VerifyContactInfo()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		public override string WizGetHelp() 
		{
			return "VerifyContactInfo";
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VerifyContactInfo));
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
            this.lbNextDir = new System.Windows.Forms.Label();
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
            this.label1.Location = new System.Drawing.Point(21, 67);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Name";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(18, 99);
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
            this.label4.Location = new System.Drawing.Point(24, 131);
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
            this.lbDesc.Text = resources.GetString("lbDesc.Text");
            // 
            // lbError
            // 
            this.lbError.ForeColor = System.Drawing.Color.Red;
            this.lbError.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lbError.Location = new System.Drawing.Point(24, 160);
            this.lbError.Name = "lbError";
            this.lbError.Size = new System.Drawing.Size(456, 40);
            this.lbError.TabIndex = 12;
            this.lbError.Text = "Error Text";
            // 
            // lbNextDir
            // 
            this.lbNextDir.Location = new System.Drawing.Point(24, 208);
            this.lbNextDir.Name = "lbNextDir";
            this.lbNextDir.Size = new System.Drawing.Size(456, 23);
            this.lbNextDir.TabIndex = 16;
            this.lbNextDir.Text = "Click Next to submit your electronic return.";
            // 
            // VerifyContactInfo
            // 
            this.Controls.Add(this.lbNextDir);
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
/// <summary>
/// Called when a page is shown IF we are moving in the normal direction
/// </summary>
/// <param name="nd"></param>
/// <returns></returns>
		public override void WizSetupPage(NavigationDirection nd)
		{
            // The branch is chosen from the text of the state's FileName, not from its runtime
            // type. Both branches store into ws, so the object must also be a
            // CommonSubmitterWizardState.
            string stateType = State.FileName;
            if (stateType.Contains("PTSEngineSubmitterWizardState"))
            {
                ws = (PTSEngineSubmitterWizardState)State;
            }
            else
            {
                ws = (Syvetix.Submitter.CommonSubmitterWizardState)State;
            }
            // Hides errors left from an earlier visit until the next validation.
            lbError.Visible = false;

			//Let our wizard state be master on contact info.
			tbEmail.Text = ws.ContactEmail;
			tbName.Text = ws.ContactName;
			tbPhone.Text = ws.ContactPhone;
			tbPhoneExt.Text = ws.ContactPhoneExt;

			// Runs after the state values are copied in, so any contact values found in the input
			// file replace them. A listed attribute that is missing clears its box. Coming back
			// with Back keeps what the user entered, which leaving the page saved in the state.
			if (nd != NavigationDirection.Previous)
				loadContactInfo();
            // Reads SubType from the selected e-file option, so that option must be set before
            // this page is shown.
            lbNextDir.Text = "Click 'Next' to submit your " + this.ws.SelectedEFileOption.SubType + " return.";
		}

        /// <summary>
        /// Path of the filing's input XML. An Atlas filing takes precedence over FilingInfo.
        /// </summary>
        private String inputXml
        {
            get
            {
                if (ws.AtlasEFiling != null)
                {
                    return ws.AtlasEFiling.InputXml;
                }
                else
                {
                    return ws.FilingInfo.InputXML;
                }
            }
        }
		private void loadContactInfo()
		{
            // With no file on disk, the boxes keep the values copied from the state.
            if (!System.IO.File.Exists(inputXml)) { return; }
			System.Xml.XmlTextReader reader = new XmlTextReader(inputXml);
            // A null resolver stops the reader from fetching external DTDs or entities named in
            // the file.
            reader.XmlResolver = null;
            while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					// The first element whose name contains "FORMSET", in any letter case,
					// supplies all four values from its attributes and ends the scan.
					if (reader.Name.ToUpper().IndexOf("FORMSET") != -1)
					{
						tbName.Text = reader.GetAttribute("ContactName");
						tbPhone.Text = reader.GetAttribute("ContactPhone");
						tbPhoneExt.Text = reader.GetAttribute("ContactPhoneExt");
						tbEmail.Text = reader.GetAttribute("ContactEmail");
						break;
					}
					else
						if  (reader.Name == "Contact")
					{
						// Reads forward to the Contact end tag. Nodes named ContactName,
						// ContactPhone, ContactPhoneExt or ContactEmail set their box from the
						// Value attribute. The outer loop then resumes, so a later FORMSET or
						// Contact element can overwrite these values.
						while (reader.Read())
						{
							if (reader.NodeType != XmlNodeType.Whitespace && reader.NodeType !=XmlNodeType.Comment)
							{ 
								if (reader.Name=="Contact" && reader.NodeType == XmlNodeType.EndElement)
									break;

								if (reader.Name=="ContactName") tbName.Text = reader.GetAttribute("Value");
								if (reader.Name=="ContactPhone") tbPhone.Text = reader.GetAttribute("Value");
								if (reader.Name=="ContactPhoneExt") tbPhoneExt.Text = reader.GetAttribute("Value");
								if (reader.Name=="ContactEmail") tbEmail.Text = reader.GetAttribute("Value");
							}
						}
					}
				}
			}
			reader.Close();

        }
        static Syvetix.Registration.ServiceStackUtils.Clients.RegistrationServiceClient _regServiceClient;
        static String _regKey;
        /// <summary>
        /// Caches one client for the last key used. A call with a different key replaces it, so
        /// switching back and forth between two keys builds a new client each time.
        /// </summary>
        public static Syvetix.Registration.ServiceStackUtils.Clients.RegistrationServiceClient RegServiceClient(String regKey)
        {
            if (_regServiceClient == null)
            {
                _regServiceClient = new Syvetix.Registration.ServiceStackUtils.Clients.RegistrationServiceClient(regKey);
                _regKey = regKey;
            }
            else if (_regKey != regKey)
            {
                _regServiceClient = new Syvetix.Registration.ServiceStackUtils.Clients.RegistrationServiceClient(regKey);
                _regKey = regKey;
            }

            return _regServiceClient;
        }
        /// <summary>
        /// Makes two posts to the registration service. The first looks up the registration entity
        /// for the filing type and jurisdiction under product "TFC". The second logs a verified or
        /// waived SSN action against that entity, with machine details and filing dates. Any
        /// exception is only logged, so leaving the page continues. It reads ws.AtlasEFiling, which
        /// WizLeavingPage checks is non-null before calling.
        /// </summary>
        private void Voyeur(bool verifiedSSNs)
        {
            try
            {
                var regClient = RegServiceClient(ws.RegistrationInfo.RegistrationKey);

                var reg = regClient.Post(new Registration.ServiceModels.CloudModels.ProductRegistration.JurTypeToEntityRequest
                {
                     EFilingType = ws.AtlasEFiling.Type,
                      Jurisdiction = ws.AtlasEFiling.Jurisdiction,
                       RegProductID = "TFC"
                });

                VoyeurInformation vi = VoyeurUtils.RetrieveVoyeurInformation();
                regClient.Post(new Registration.ServiceModels.CloudModels.ProductRegistration.ProductActionLog
                {
                    AccountingPackageID = ws.RegistrationInfo.AccountingPackage.ID ,
                     Action = verifiedSSNs ? "SSNv1095CUserVerified" :"SSNv1095CUserWaived",
                      CompanyID = ws.RegistrationInfo.ParentCompanyID , 
                      CompanyName = ws.RegistrationInfo.CompanyName,
                       TheirCompanyID = ws.RegistrationInfo.TheirID , 
                        Emps = -2,
                        CPUMhz = vi.CPUMhz,
                        DotNetVersion = vi.DotNetVersion,
                        RegEntityID = reg.RegEntity.RegEntityID,
                        LogUsageOnOverage = true,
                        OS = vi.OperatingSystem,
                        RegProductID = reg.RegEntity.RegProductID,
                         RegProductItemID = reg.RegEntity.RegProductItemID,
                          ProductVersion = vi.ProductVersion,
                           TotalRAM = vi.TotalRAM,
                            Succeeded = true,
                             ReportingPeriodBeginDate = ws.AtlasEFiling.ReportingPeriodBeginDate,
                              ReportingDate = ws.AtlasEFiling.ReportingPeriodEndDate,
                               FromGSC = true,
                               AtlasEfilingID = ws.AtlasEFiling.AtlasID,
                               Jurisdiction = ws.AtlasEFiling.Jurisdiction,
                               EFilingType = ws.AtlasEFiling.Type,
                               ActualCompanyName = base.CompanyName
                });
            }
            catch(Exception ex)
            {
                Logger.WriteToLog("Failed to LogProductAction to Registration Service.", ex);
            }
        }

        public override bool WizLeavingPage(NavigationDirection nd)
        {
            //Validate form fields.
            lbError.Text = String.Empty;

            // Errors build up one line each, so the user sees every problem at once rather than
            // only the first.
            if (tbName.Text.Trim() == string.Empty) { lbError.Text += "* The name is a required field." + "\r\n"; }

            // Accepts ten digits with an optional parenthesised area code and an optional single
            // space, dot or dash between the groups, e.g. "555-123-4567", "(555)123.4567" or
            // "5551234567".
            Regex regExpPhone = new Regex("^((\\(\\d{3}\\))|\\d{3})[ .-]?\\d{3}[ .-]?\\d{4}$");
            if (!regExpPhone.Match(tbPhone.Text.Trim()).Success)
            {
                // An empty box also fails the pattern, so it is reported as required rather than
                // as invalid.
                if (tbPhone.Text.Trim() == string.Empty) { lbError.Text += "* The phone number is a required field." + "\r\n"; }
                else { lbError.Text += "* Please specify a valid phone number." + "\r\n"; }
            }

            // Up to six letters or digits; an empty string matches, so the extension is optional.
            Regex regExpPhoneExt = new Regex("^[A-Za-z0-9]{0,6}$");
            if (!regExpPhoneExt.Match(tbPhoneExt.Text.Trim()).Success)
            {
                lbError.Text += "* Please specify a valid extension." + "\r\n";
            }

            if (tbEmail.Text == null || tbEmail.Text.Trim() == string.Empty)
            {
                lbError.Text += "* The email address is a required field." + "\r\n";
            }
            else {
                //Manually validate email.
                tbEmail.Text = (tbEmail.Text == null ? string.Empty : tbEmail.Text.Trim());
                //Must not be empty, must contain @, then a ., which is not immediately after the @, which is not the last character.
                //There must be at least one character before @, one after, and 2 after that...
                int indexOfAt = tbEmail.Text.IndexOf("@");
                // The last dot is looked for only when an "@" exists; otherwise -1 marks the
                // address invalid.
                int indexOfLastDot = (indexOfAt > -1 ? tbEmail.Text.LastIndexOf(".") : -1);
                if ((indexOfAt < 1) ||
                    indexOfLastDot == -1 ||
                    ((indexOfLastDot - 1) <= indexOfAt) ||
                    indexOfLastDot == tbEmail.Text.Length - 1)
                {
                    lbError.Text += "* Please specify a valid email address." + "\r\n";
                }
            }

            lbError.Visible = (lbError.Text.Trim() != string.Empty) ? true : false;

            //Set param values
            ws.ContactName = tbName.Text.Trim();
            ws.ContactPhone = tbPhone.Text.Trim();
            ws.ContactPhoneExt = tbPhoneExt.Text.Trim();
            ws.ContactEmail = tbEmail.Text.Trim();

            // Returning false keeps the page open; the trimmed values were already stored in the
            // state above, valid or not.
            if (lbError.Visible == true) return false;

              //Voyeur add SSN confirmation
                bool show1095Voyeuring = false;
                // Only Atlas filings of type "1095-C" get the SSN prompt; any other filing skips
                // it.
                if (ws.AtlasEFiling != null)
                {
                    if (ws.AtlasEFiling.Type == "1095-C")
                    {
                        show1095Voyeuring = true;
                    }
                }
                if (show1095Voyeuring)
                {
                    // Yes logs a verified action and No logs a waived one. Cancel, which closing
                    // the box also returns, keeps the user on the page so they can go back.
                    var dr = MessageBox.Show("By clicking 'Yes' you confirm that you have verified your employees' SSNs are correct. By clicking 'No' you confirm that you accept the risk of not verifying your employees' SSNs. If you have not verified SSNs, but would like to, please click 'Cancel,' then click Back to the Employee Identity Verification page.", "Have you verified SSNs?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                    if (dr == System.Windows.Forms.DialogResult.Yes)
                    {
                        Voyeur(true);
                    }
                    else if (dr == System.Windows.Forms.DialogResult.No)
                    {
                        Voyeur(false);
                    }
                    else
                    {
                        return false;
                    }
                }


            // Reached once validation passes and the filing either needed no SSN prompt or the
            // prompt was answered Yes or No.
            return true;

        }

    }
}
