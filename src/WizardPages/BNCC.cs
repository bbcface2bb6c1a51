/*
 * Wizard page where the user enters a business name control code for each company in the
 * submission e-file, prefilled from codes saved on earlier runs. On setup, a reader and writer
 * pair is picked from a kit chosen by ws.AtlasEFiling. The reader turns the e-file XML into input
 * controls in panMultiCompanyNCC, and GetNCCs fills the empty ones from the saved file. On
 * leaving, the writer merges the panel's codes back into the e-file, and only then does StoreNCCs
 * record them per submitter ID and rewrite the saved file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using Syvetix.WizardControl;
using Syvetix.GSUtils;
using Syvetix.StandAloneFiler;
using Syvetix.StandAloneFiler.BNCCUtils;
using Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup;
using Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupReading;
using Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupReading.Readers;
using Syvetix.StandAloneFiler.WizardPages.MultiCompanySetup.MultiCompanySetupWriting;

namespace Syvetix.WizardPages
{
	public class BNCC : WizardPage
	{
		private const string EFP94xWebKey = "YOUR_EFP94X_WEB_KEY";

		PTSEngineSubmitterWizardState ws;
		private LinkLabel lbDesc;
		private Label lbError;
		private System.Windows.Forms.LinkLabel linkNCC;
		private System.Windows.Forms.Panel panMultiCompanyNCC;

		private System.ComponentModel.IContainer components;

		private Hashtable StoredNCCs = new Hashtable();
		private const string oldnccs = "\\nccs.dat";

        private System.Windows.Forms.LinkLabel ll_IRS_Info;
        /// <summary>
        /// Appended to GeneralProperties.GSCDataDirectory by plain concatenation, so the leading
        /// backslash supplies the path separator; the file holds the whole NCCs dictionary.
        /// </summary>
        private const string newNCCsFileName = "\\nccs2.dat";

		//This is the new ShID -> NCCs --> CompanyId -> NCCs
		private Dictionary<string, Dictionary<string, string>> NCCs = new Dictionary<string, Dictionary<string, string>>();

		private string ReoccuringReplacementBNC { get; set; } = string.Empty;

		/// <summary>
		/// Replaced on every WizSetupPage; the reader's concrete type also decides whether the
		/// panel holds BNCInputControl items or panels of tagged text boxes.
		/// </summary>
		private IMultiCompanySetupReader multiCompanySetupReader;
		private IMultiCompanySetupWriter multiCompanySetupWriter;

		public BNCC()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override string WizGetHelp()
		{
			return "BusinessNameControl";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BNCC));
			this.lbDesc = new System.Windows.Forms.LinkLabel();
			this.lbError = new System.Windows.Forms.Label();
			this.linkNCC = new System.Windows.Forms.LinkLabel();
			this.panMultiCompanyNCC = new System.Windows.Forms.Panel();
			this.ll_IRS_Info = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// lbDesc
			// 
			this.lbDesc.LinkArea = new System.Windows.Forms.LinkArea(347, 10);
			this.lbDesc.Location = new System.Drawing.Point(8, 16);
			this.lbDesc.Name = "lbDesc";
			this.lbDesc.Size = new System.Drawing.Size(472, 72);
			this.lbDesc.TabIndex = 11;
			this.lbDesc.TabStop = true;
			this.lbDesc.Text = resources.GetString("lbDesc.Text");
			this.lbDesc.UseCompatibleTextRendering = true;
			this.lbDesc.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkNCC_LinkClicked);
			// 
			// lbError
			// 
			this.lbError.ForeColor = System.Drawing.Color.Red;
			this.lbError.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.lbError.Location = new System.Drawing.Point(16, 201);
			this.lbError.Name = "lbError";
			this.lbError.Size = new System.Drawing.Size(472, 56);
			this.lbError.TabIndex = 12;
			// 
			// linkNCC
			// 
			this.linkNCC.Location = new System.Drawing.Point(330, 53);
			this.linkNCC.Name = "linkNCC";
			this.linkNCC.Size = new System.Drawing.Size(52, 23);
			this.linkNCC.TabIndex = 16;
			this.linkNCC.TabStop = true;
			this.linkNCC.Text = "click here";
			this.linkNCC.Visible = false;
			this.linkNCC.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkNCC_LinkClicked);
			// 
			// panMultiCompanyNCC
			// 
			this.panMultiCompanyNCC.AutoScroll = true;
			this.panMultiCompanyNCC.Location = new System.Drawing.Point(8, 101);
			this.panMultiCompanyNCC.Name = "panMultiCompanyNCC";
			this.panMultiCompanyNCC.Size = new System.Drawing.Size(480, 98);
			this.panMultiCompanyNCC.TabIndex = 17;
			this.panMultiCompanyNCC.Visible = false;
			// 
			// ll_IRS_Info
			// 
			this.ll_IRS_Info.AutoSize = true;
			this.ll_IRS_Info.Location = new System.Drawing.Point(8, 214);
			this.ll_IRS_Info.Name = "ll_IRS_Info";
			this.ll_IRS_Info.Size = new System.Drawing.Size(254, 13);
			this.ll_IRS_Info.TabIndex = 18;
			this.ll_IRS_Info.TabStop = true;
			this.ll_IRS_Info.Text = "Click here for Important Tax Information from the IRS";
			this.ll_IRS_Info.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ll_IRS_Info_LinkClicked);
			// 
			// BNCC
			// 
			this.Controls.Add(this.ll_IRS_Info);
			this.Controls.Add(this.panMultiCompanyNCC);
			this.Controls.Add(this.linkNCC);
			this.Controls.Add(this.lbError);
			this.Controls.Add(this.lbDesc);
			this.Name = "BNCC";
			this.Size = new System.Drawing.Size(500, 375);
			this.StateName = "InternetSubmitterWizardState";
			this.WizDescription = "Provide your IRS-issued Business Name Control(s) below.";
			this.WizTitle = "Provide Business Name Control";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public override void WizSetupPage(NavigationDirection nd)
		{
			ws = (PTSEngineSubmitterWizardState)State;
			lbError.Text = "";
			panMultiCompanyNCC.Visible = false;
			// Setup runs each time the page is shown, so clearing first keeps a revisit from
			// adding a second set of controls.
			panMultiCompanyNCC.Controls.Clear();
			WizButtonsEnableNext();

			// Order matters: the kit must exist before the reader fills the panel, and GetNCCs can
			// only prefill controls already in it.
			ConfigureMultiCompanySetupKit();
			MultiCompanySetup();
			GetNCCs();

			panMultiCompanyNCC.Visible = true;
			this.ll_IRS_Info.Visible = true;
		}

		private void ConfigureMultiCompanySetupKit()
		{
			IMultiCompanySetupKit multiCompanySetupKit = MultiCompanySetupKitFactory.GetMultiCompanySetupKit(ws.AtlasEFiling);
			multiCompanySetupReader = multiCompanySetupKit.MakeReader();
			multiCompanySetupWriter = multiCompanySetupKit.MakeWriter();
		}

		private bool MultiCompanySetup()
		{
			return MultiSetupFromEFile();
		}

		private bool MultiSetupFromEFile()
		{
			// Any failure is logged and gives false, so the page still opens, possibly with an
			// empty panel.
			try
			{
				string xmlData = null;
				using (var reader = new StreamReader(ws.FilePath))
				{
					xmlData = reader.ReadToEnd();
				}

				MultiCompanySetupReaderResult result = multiCompanySetupReader.ReadInputXML(xmlData);
				foreach (Control newControl in result.Controls)
				{
					panMultiCompanyNCC.Controls.Add(newControl);
				}

				return result.NumberOfBusinessNames > 1;
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Error getting companies for BNCC stuff with multi-company.");
			}

			return false;
		}

		private bool InjectNCCs()
		{
			return InjectNCCsIntoEFile();
		}


		/// <summary>
		///     Adds the BNCC text to the XML input.
		/// </summary>
		private bool InjectNCCsIntoEFile()
		{
			// When ErrorCount is nonzero it returns before writing, so the file on disk is
			// unchanged. Exceptions are rethrown as UserFriendlyException, so they reach the
			// wizard instead of yielding false.
			try
			{
				string xmlData = null;
				using (var reader = new StreamReader(ws.FilePath))
				{
					xmlData = reader.ReadToEnd();
				}

				MultiCompanySetupWriterResult result = multiCompanySetupWriter.ProcessXML(panMultiCompanyNCC, xmlData);
				xmlData = result.OutputXML;
				if (!string.IsNullOrEmpty(result.ErrorText))
				{
					lbError.Text = result.ErrorText;
				}
				if (result.ErrorCount != 0)
				{
					return false;
				}

				using (var writer = new StreamWriter(ws.FilePath))
				{
					writer.Write(xmlData);
				}

				return result.ErrorCount == 0;
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Error adding BNCC to 1095-C.xml for submission.");
				throw new UserFriendlyException("Your 1095-C could not be submitted because the " + Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.ProductName + " encountered a problem while finalizing your submission.");
			}
		}

		public override bool WizLeavingPage(NavigationDirection nd)
		{
			// The direction is not checked, so a failed injection also blocks going back; saved
			// codes change only after the e-file was written.
			lbError.Text = string.Empty;

			bool injectedNCCs = InjectNCCs();

			if (injectedNCCs)
			{
				StoreNCCs();
			
				return true;
			}
			return false;
		}

		private void linkNCC_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				Process.Start("iexplore.exe", "http://www.efiling-vendor.example/pub/downloads/documentation/NameControlCode.pdf");
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Error launching NCC pdf.");
			}
		}

		private void GetNCCs()
		{
			try
			{
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				// Any type outside the binder's list throws, lands in the catch below and leaves
				// NCCs as it was, so prefilling just finds nothing.
				binaryFormatter.Binder = new NCCsSerializationBinder();

				if (File.Exists(GeneralProperties.GSCDataDirectory + newNCCsFileName))
				{
					using (FileStream fileStream = new FileStream(GeneralProperties.GSCDataDirectory + newNCCsFileName, FileMode.Open))
					{
						NCCs = (Dictionary<string, Dictionary<string, string>>)binaryFormatter.Deserialize(fileStream);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Error serializing the BNCs");
			}

			// Lookup uses the company key under the current submitter ID first, then the first
			// other submitter holding that key. Only empty controls are filled. Example: NCCs =
			// {"A": {"Co1": "X1"}}, current ID "B": an empty "Co1" control finds no "B" entry,
			// checks "A" and gets "X1".
			if (multiCompanySetupReader is Ten95MultiCompanyReader)
			{
				foreach (BNCInputControl control in panMultiCompanyNCC.Controls)
				{
					string placeHolderShortName = control.BNCCompanyName;

					if (NCCs.ContainsKey(ws.RegistrationInfo.TheirID) && NCCs[ws.RegistrationInfo.TheirID].ContainsKey(placeHolderShortName))
					{
						if (string.IsNullOrEmpty(control.BNCC))
						{
							control.BNCC = NCCs[ws.RegistrationInfo.TheirID][placeHolderShortName];
						}
					}
					else
					{
						foreach (string key in NCCs.Keys)
						{
							if (key != ws.RegistrationInfo.TheirID)
							{
								if (string.IsNullOrEmpty(control.BNCC) && NCCs[key].ContainsKey(placeHolderShortName))
								{
									control.BNCC = NCCs[key][placeHolderShortName];
									break;
								}
							}
						}
					}
				}//end for each
			}
			else
			{
				// for all the user controls for business name codes
				foreach (Panel outerControl in panMultiCompanyNCC.Controls)
				{
					// get the controls in the user control
					foreach (Control innerControl in outerControl.Controls)
					{
						// if its null try to populate it.
						if (innerControl is TextBox && (innerControl as TextBox).Text == "" && (innerControl as TextBox).Tag != null)
						{
							string placeHolderShortName = string.Empty;
							// StoreNCCs derives the key from the Tag the same way, so the two must
							// change together.
							if ((innerControl as TextBox).Tag is GSClientSecurityCommon.Forms94xSecureService.UpdatedBusinessNameControlCode)
							{
								placeHolderShortName = ((innerControl as TextBox).Tag as GSClientSecurityCommon.Forms94xSecureService.UpdatedBusinessNameControlCode).CompanyID;
							}
							else
							{
								placeHolderShortName = (innerControl as TextBox).Tag.ToString();
							}

							if (NCCs.ContainsKey(ws.RegistrationInfo.TheirID) && NCCs[ws.RegistrationInfo.TheirID].ContainsKey(placeHolderShortName))
							{
								(innerControl as TextBox).Text = NCCs[ws.RegistrationInfo.TheirID][placeHolderShortName];
							}
							else
							{
								foreach (string key in NCCs.Keys)
								{
									if (key != ws.RegistrationInfo.TheirID)
									{
										if (NCCs[key].ContainsKey(placeHolderShortName))
										{
											(innerControl as TextBox).Text = NCCs[key][placeHolderShortName];
											break;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Upserts each code under the current submitter ID, then rewrites the file from the
		/// in-memory NCCs, so other submitters' entries survive only if GetNCCs loaded them.
		/// </summary>
		private void StoreNCCs()
		{
			if (multiCompanySetupReader is Ten95MultiCompanyReader)
			{
				foreach (BNCInputControl control in panMultiCompanyNCC.Controls)
				{
					string placeHolderBNC = control.BNCC;
					string placeHolderShortName = control.BNCCompanyName;

					if (!NCCs.ContainsKey(ws.RegistrationInfo.TheirID))
					{
						NCCs.Add(ws.RegistrationInfo.TheirID, new Dictionary<string, string>());
					}

					if (!NCCs[ws.RegistrationInfo.TheirID].ContainsKey(placeHolderShortName))
					{
						NCCs[ws.RegistrationInfo.TheirID].Add(placeHolderShortName, placeHolderBNC);
					}
					else
					{
						NCCs[ws.RegistrationInfo.TheirID][placeHolderShortName] = placeHolderBNC;
					}
				}
			}
			else
			{
				foreach (Panel outerControl in panMultiCompanyNCC.Controls)
				{
					// get the controls in the user control
					foreach (Control innerControl in outerControl.Controls)
					{
						// Unlike GetNCCs, boxes are stored whatever their text, so a cleared box
						// saves an empty code.
						if (innerControl is TextBox && (innerControl as TextBox).Tag != null)
						{
							if (!NCCs.ContainsKey(ws.RegistrationInfo.TheirID))
							{
								NCCs.Add(ws.RegistrationInfo.TheirID, new Dictionary<string, string>());
							}

							string placeHolderShortName = string.Empty;
							if ((innerControl as TextBox).Tag is GSClientSecurityCommon.Forms94xSecureService.UpdatedBusinessNameControlCode)
							{
								placeHolderShortName = ((innerControl as TextBox).Tag as GSClientSecurityCommon.Forms94xSecureService.UpdatedBusinessNameControlCode).CompanyID;
							}
							else
							{
								placeHolderShortName = (innerControl as TextBox).Tag.ToString();
							}

							if (!NCCs[ws.RegistrationInfo.TheirID].ContainsKey(placeHolderShortName))
							{
								NCCs[ws.RegistrationInfo.TheirID].Add(placeHolderShortName, (innerControl as TextBox).Text);
							}
							else
							{
								NCCs[ws.RegistrationInfo.TheirID][placeHolderShortName] = (innerControl as TextBox).Text;
							}
						}
					}
				}
			}

			try
			{
				// Failures are only logged; the e-file is already written, so leaving still
				// succeeds.
				BinaryFormatter binaryFormatter = new BinaryFormatter();

				using (FileStream fileStream = new FileStream(GeneralProperties.GSCDataDirectory + newNCCsFileName, FileMode.Create))
				{
					binaryFormatter.Serialize(fileStream, NCCs);
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Error serializing the BCC");
			}
		}

		private void ll_IRS_Info_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			WebUtils.ShowWebPopup("http://www.efiling-vendor.example/IRS_Compliance/IRSComplianceMessage.htm", "IRS Information");
		}

		/// <summary>
		///     Only lets the stored name control file load the dictionary types it is written with.
		/// </summary>
		private sealed class NCCsSerializationBinder : SerializationBinder
		{
			/// <summary>
			/// Deserializing a Dictionary also needs its comparer type and the KeyValuePair array
			/// holding its entries.
			/// </summary>
			private static readonly Type[] AllowedTypes = new Type[]
			{
				typeof(string),
				typeof(Dictionary<string, string>),
				typeof(Dictionary<string, Dictionary<string, string>>),
				typeof(KeyValuePair<string, string>),
				typeof(KeyValuePair<string, Dictionary<string, string>>),
				typeof(KeyValuePair<string, string>[]),
				typeof(KeyValuePair<string, Dictionary<string, string>>[]),
				EqualityComparer<string>.Default.GetType()
			};

			/// <summary>
			/// Only the full type name is compared; the assembly name is ignored.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				foreach (Type allowedType in AllowedTypes)
				{
					if (allowedType.FullName == typeName)
					{
						return allowedType;
					}
				}

				throw new SerializationException("Unexpected type in the stored name control file: " + typeName);
			}
		}
	}
}
