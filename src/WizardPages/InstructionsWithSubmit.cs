/*
 * Shows the instructions for submitting a filing or payment online or by mail on a wizard page,
 * and records the result when the user leaves the page. The constructor reads BuiltFiles.txt in
 * the state's data directory to find the primary built file, then lays out the instructions panel.
 * WizSetupPage fetches the instructions from GSService, wraps them in HTML, saves them to
 * SubmissionInstructions.html and writes them into the browser control. WizLeavingPage copies the
 * checkbox result onto the wizard state and may append a manual entry to the submission history. A
 * link clicked in the browser or the rich text box opens in an outside process, not inside the
 * page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;

using Syvetix.WizardControl;
using Syvetix.StandAloneFiler;

namespace Syvetix.WizardPages
{
	/// <summary>
	/// Summary description for InstructionsWithSubmit.
	/// </summary>
	public class InstructionsWithSubmit : WizardPage
	{
		#region CalculateButtons
		/// <summary>
		/// The constructor stores the state passed to it here, and WizSetupPage replaces it with
		/// this.State each time the page is shown.
		/// </summary>
		private PTSEngineSubmitterWizardState ptsEngineSubmitterWizardState; 
		#endregion

		/// <summary>
		/// Passed as the first argument to every GSService call in this class.
		/// </summary>
		private const string AuthKey = "SERVICE_AUTH_KEY_PLACEHOLDER";

		private LinkLabel lkDesc;
		private SaveFileDialog sfd;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private WebBrowser wbHtmlInstructions;
		private RichTextBoxEx rtbInstruction;
		private CheckBox chkIHaveSubmitted;
		/// <summary>
		/// saved becomes true only after a copy succeeds in generic_LinkClicked. hasFile controls
		/// both the "Save a Copy" link and the unsaved-file warning in WizLeavingPage.
		/// </summary>
		private bool saved = false;
		private bool hasFile = false;
		private Panel panInstructions;
		GSClientSecurityCommon.GSSecureService.TrackerCollection trackerCollection;
		/// <summary>
		/// Static, so every instance of the page shares this one lock around curentlyLeaving.
		/// </summary>
		static object locker = new Object();
		/// <summary>
		/// Set by the first WizLeavingPage call that gets past the save warning, and nothing in
		/// this class clears it. Later calls on the same instance return false and skip the state
		/// updates and the history write.
		/// </summary>
		bool curentlyLeaving = false;
		/// <summary>
		/// Filled from the first BuiltFiles.txt row whose IsPrimary column is "True". They stay
		/// empty when there is no such file or row, and they give the save dialog its default name
		/// and its source path.
		/// </summary>
		string builtFilePath = string.Empty;
		string builtFileName = string.Empty;

		/// <summary>
		/// Matched against the lower-cased instructions. The leading and trailing characters make
		/// each token match a whole word: "send a cd to" contains " cd ", but "abcd efg" does not.
		/// </summary>
		List<string> mediaIndicatorTokens = new List<string>(new string[]{" cd. "," cd "," cd, ", " cd/dvd ", " cd/dvd. ", " mail. ", " mail "});

		public InstructionsWithSubmit(PTSEngineSubmitterWizardState ws)
			: base()
		{
			this.StateName = "PTSEngineSubmitterWizardState";
			WizLoadState(ws);

			ptsEngineSubmitterWizardState = ws; 

			// This call is required by the Windows Form Designer.
			InitializeComponent();
			// For example, a submissiontype of "FilingAndPayment" becomes "Filing And Payment" and
			// then "filing and payment".
			this.WizDescription = string.Format("Please follow the directions below to submit your electronic {0}.", ptsEngineSubmitterWizardState.submissiontype.Replace("And", " And ").ToLower());

			// Removes the default link that covers the designer text, so the only clickable part
			// is the one added below, if any.
			lkDesc.Links.Clear();
			
			// Determine if the BuiltFiles.txt file is present.  If so, then prime the SaveFile Dialog.
			string builtFilesPath = Path.Combine(ptsEngineSubmitterWizardState.dataDir, "BuiltFiles.txt");
			if (File.Exists(builtFilesPath))
			{
				using (StreamReader reader = new StreamReader(builtFilesPath))
				{
					// The first line is a tab-separated header of column names. Each field in the
					// later rows is found by its column's position in that header.
					List<string> columns = new List<string>(reader.ReadLine().Split('\t'));
					if (columns.Count > 0) // assume there is at least one built file which could be what we want
					{
						while (reader.Peek() >= 0)
						{
							List<string> fields = new List<string>(reader.ReadLine().Split('\t'));
							// The value must equal "True" exactly. The break keeps the first
							// matching row.
							if (columns.IndexOf("IsPrimary") > -1 && fields[columns.IndexOf("IsPrimary")]=="True")
							{
								builtFileName = fields[columns.IndexOf("FileName")];
								builtFilePath = ptsEngineSubmitterWizardState.dataDir + @"\" + builtFileName;
								break;
							}
						}
					}
				}
			}

			this.hasFile = false;
			if (this.hasFile)
			{
				string savelink = "Save a Copy";
				lkDesc.Text = string.Format("Before submitting your return manually via the Internet, you must {0} of your electronic file."
					+ "  After you've saved a copy of your file, please follow the instructions below."
					+ "  Once finished, click Finish to exit the wizard.", savelink);

				// The link covers only the words "Save a Copy" and its LinkData stays null, which
				// generic_LinkClicked treats as a request to save.
				lkDesc.Links.Add(lkDesc.Text.IndexOf(savelink), savelink.Length);
			}
			else
			{
				// Makes the panel fill the page with a 4-pixel margin at the left and top and 36
				// pixels at the bottom; on the 463x266 designer size that gives 455x226. The panel
				// is then anchored on all four sides so it stretches with the page.
				panInstructions.Anchor = AnchorStyles.None;
				panInstructions.Location = new System.Drawing.Point(4, 4);
				panInstructions.Size = new System.Drawing.Size(this.Width - 8, this.Height - 40);
				panInstructions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				lkDesc.Visible = false;

				if (ws != null)
				{
					this.WizTitle = "Online Submission Instructions";
				}
			}


			// Pages opened from the stand-alone filer get the standard buttons plus Finish; all
			// others get only Cancel.
			if (ptsEngineSubmitterWizardState.FromStandAloneFiler)
				this.DisplayButtons = Syvetix.WizardControl.WizardButtonSets.StandardButtonsWithFinish;
			else
				this.DisplayButtons = new WizardButton[] {WizardButton.Cancel};
			
		}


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


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lkDesc = new System.Windows.Forms.LinkLabel();
			this.sfd = new System.Windows.Forms.SaveFileDialog();
			this.wbHtmlInstructions = new System.Windows.Forms.WebBrowser();
			this.chkIHaveSubmitted = new System.Windows.Forms.CheckBox();
			this.panInstructions = new System.Windows.Forms.Panel();
			this.rtbInstruction = new Syvetix.WizardPages.RichTextBoxEx();
			this.panInstructions.SuspendLayout();
			this.SuspendLayout();
			// 
			// lkDesc
			// 
			this.lkDesc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lkDesc.Location = new System.Drawing.Point(8, 8);
			this.lkDesc.Name = "lkDesc";
			this.lkDesc.Size = new System.Drawing.Size(451, 40);
			this.lkDesc.TabIndex = 0;
			this.lkDesc.TabStop = true;
			this.lkDesc.Text = "linkLabel1";
			this.lkDesc.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.generic_LinkClicked);
			// 
			// sfd
			// 
			this.sfd.AddExtension = false;
			this.sfd.Filter = "All Files (*.*) | *.*";
			this.sfd.Title = "Save File";
			// 
			// wbHtmlInstructions
			// 
			this.wbHtmlInstructions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.wbHtmlInstructions.IsWebBrowserContextMenuEnabled = false;
			this.wbHtmlInstructions.Location = new System.Drawing.Point(8, 0);
			this.wbHtmlInstructions.MinimumSize = new System.Drawing.Size(20, 20);
			this.wbHtmlInstructions.Name = "wbHtmlInstructions";
			this.wbHtmlInstructions.Size = new System.Drawing.Size(443, 151);
			this.wbHtmlInstructions.TabIndex = 1;
			this.wbHtmlInstructions.Visible = false;
			this.wbHtmlInstructions.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.wbHtmlInstructions_Navigated);
			this.wbHtmlInstructions.NewWindow += new System.ComponentModel.CancelEventHandler(this.wbHtmlInstructions_NewWindow);
			// 
			// chkIHaveSubmitted
			// 
			this.chkIHaveSubmitted.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkIHaveSubmitted.AutoSize = true;
			this.chkIHaveSubmitted.Checked = true;
			this.chkIHaveSubmitted.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkIHaveSubmitted.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.chkIHaveSubmitted.Location = new System.Drawing.Point(11, 234);
			this.chkIHaveSubmitted.Name = "chkIHaveSubmitted";
			this.chkIHaveSubmitted.Size = new System.Drawing.Size(167, 20);
			this.chkIHaveSubmitted.TabIndex = 3;
			this.chkIHaveSubmitted.Text = "I have successfully filed";
			this.chkIHaveSubmitted.UseVisualStyleBackColor = true;
			// 
			// panInstructions
			// 
			this.panInstructions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panInstructions.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panInstructions.Controls.Add(this.rtbInstruction);
			this.panInstructions.Controls.Add(this.wbHtmlInstructions);
			this.panInstructions.Location = new System.Drawing.Point(3, 60);
			this.panInstructions.Name = "panInstructions";
			this.panInstructions.Size = new System.Drawing.Size(456, 166);
			this.panInstructions.TabIndex = 4;
			// 
			// rtbInstruction
			// 
			this.rtbInstruction.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.rtbInstruction.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.rtbInstruction.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rtbInstruction.BulletNumberStart = 1;
			this.rtbInstruction.BulletStyle = Syvetix.WizardPages.RichTextBoxEx.AdvRichTextBulletStyle.Plain;
			this.rtbInstruction.BulletType = Syvetix.WizardPages.RichTextBoxEx.AdvRichTextBulletType.Normal;
			this.rtbInstruction.Location = new System.Drawing.Point(0, 0);
			this.rtbInstruction.Name = "rtbInstruction";
			this.rtbInstruction.ReadOnly = true;
			this.rtbInstruction.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.rtbInstruction.Size = new System.Drawing.Size(109, 161);
			this.rtbInstruction.TabIndex = 2;
			this.rtbInstruction.Text = "";
			this.rtbInstruction.Visible = false;
			this.rtbInstruction.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rtbInstruction_LinkClicked);
			// 
			// InstructionsWithSubmit
			// 
			this.Controls.Add(this.panInstructions);
			this.Controls.Add(this.chkIHaveSubmitted);
			this.Controls.Add(this.lkDesc);
			this.Name = "InstructionsWithSubmit";
			this.Size = new System.Drawing.Size(463, 266);
			this.WizDescription = "Please follow the directions below to submit your electronic submission.";
			this.WizTitle = "Manual Filing Instructions";
			this.panInstructions.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
         
		}

		/// <summary>
		/// Called when the Help Button is pressed.
		/// </summary>
		/// <returns>The HTML help file to display.</returns>
		public override string WizGetHelp()
		{
			// Display the help
			return "ManualInternet";
		}

		

		/// <summary>
		/// Reads deadlinesettings.xml from the startup directory each time it is read. It is true
		/// only when LastModeUsed equals "NewCalendar".
		/// </summary>
		private bool ShowHomescreenOptionCheckbox
		{
			get 
			{
				Dictionary<string,string> props = 
					GSUtils.GeneralProperties.GetApplicationSettings(Path.Combine(Application.StartupPath,"deadlinesettings.xml"));

				return props.ContainsKey("LastModeUsed") && props["LastModeUsed"]=="NewCalendar";
			}
		}

		/// <summary>
		/// Called when this page is displayed in the Wizard.
		/// </summary>
		/// <param name="nd">How was this page activated? Next or Back?</param>
		public override void WizSetupPage(NavigationDirection nd)
		{
			ptsEngineSubmitterWizardState = (PTSEngineSubmitterWizardState)this.State;
			this.WizButtonsEnableFinish();

			EFP.DeadlineCalculator.TypeJur tj = new EFP.DeadlineCalculator.TypeJur(ptsEngineSubmitterWizardState.type, ptsEngineSubmitterWizardState.jur);

			trackerCollection = new GSClientSecurityCommon.GSSecureService.TrackerCollection();
			trackerCollection.FilingType = ptsEngineSubmitterWizardState.type;
			trackerCollection.FilingJurisdiction = ptsEngineSubmitterWizardState.jur;
					
			// Any submissiontype that contains "filing", in any case, counts as a filing, so
			// "FilingAndPayment" gives "filing".
			string paymentOrFiling = "";
			if (ptsEngineSubmitterWizardState.submissiontype.ToLower().Contains("filing"))
			{
				paymentOrFiling = "filing";
			}
			else
			{
				paymentOrFiling = "payment";
			}

			this.chkIHaveSubmitted.Text = "I have successfully submitted my " + paymentOrFiling + ".  Please update my homescreen calendar.";
			this.chkIHaveSubmitted.Visible = this.ShowHomescreenOptionCheckbox;
			if (! chkIHaveSubmitted.Visible){
				// The panel ends 10 pixels above the page bottom when the checkbox is hidden, and
				// 40 pixels above it when shown so the checkbox still fits.
				panInstructions.Height = this.Height - panInstructions.Location.Y - 10;
			}
			else{
				panInstructions.Height = this.Height - panInstructions.Location.Y - 40;
			}
			this.ParentForm.FormBorderStyle = FormBorderStyle.Sizable;
			// Types containing 1099 or 1098 get a 1000x800 sizable window; other types keep the
			// form's current size.
			if (tj.Type.Contains("1099") || tj.Type.Contains("1098"))
			{
				this.ParentForm.Width = 1000;
				this.ParentForm.Height = 800;
			} 

			List<string> instructs = new List<string>();
			// The result can be null or empty. In that case the gap is reported through
			// LogClientIssue, and any failure of that report goes to the local log so the page
			// still loads.
			string submitInstructions = GSSubmitterUtils.GSService.GetAtlasFilingOrPaymentInstructions(AuthKey,ptsEngineSubmitterWizardState.atlasEFileID,ptsEngineSubmitterWizardState.submissiontype);
		  
			//pointing out clientIssues with instructions
			if ( string.IsNullOrEmpty( submitInstructions ) || submitInstructions.Length == 0 ) 
			{
				try
				{
					string msg = string.Format("Missing submission instructions for AtlasID ({0}), SubType ({1}), Jur ({2}), Type ({3})", ptsEngineSubmitterWizardState.atlasEFileID, ptsEngineSubmitterWizardState.submissiontype, ptsEngineSubmitterWizardState.jur,ptsEngineSubmitterWizardState.type);

					GSSubmitterUtils.GSService.LogClientIssue(AuthKey, GSClientSecurityCommon.GSSecureService.IssueType.MissingSubmissionInstructions, ptsEngineSubmitterWizardState.type, ptsEngineSubmitterWizardState.jur, msg);
				}
				catch(Exception ex)
				{
					GSUtils.Logger.WriteToLog("Error generating email to compliance about having no submission instructions",ex);
				}
			}
			// Chooses the heading in order, with later checks replacing earlier ones. The default
			// heading points to the agency website. Media tokens switch it to wording about
			// following the instructions below. The "1095-C is not currently being accepted" text
			// replaces everything with a heading alone and drops the instructions. A null
			// submitInstructions joins as an empty string.
			string str = string.Format("<P><b>You can submit your {0} {1} using the {2} website.</b></P>", tj.JurisdictionName, ptsEngineSubmitterWizardState.type, ptsEngineSubmitterWizardState.agencyName) + submitInstructions;
			if(DoesItLookLikeMedia(submitInstructions))
			{
				str = string.Format("<P><b>You can submit your {0} {1} {3} to the {2} agency following the instructions below.</b></P>", tj.JurisdictionName, ptsEngineSubmitterWizardState.type, ptsEngineSubmitterWizardState.agencyName, GetReturnOrPaymentString(ptsEngineSubmitterWizardState.submissiontype)) + submitInstructions;
			}	
			if (submitInstructions != null && submitInstructions.Contains("1095-C is not currently being accepted"))
			{
				str = string.Format("<P><b>The {0} {1} is not currently being accepted by the {2} website.</b></P>", tj.JurisdictionName, ptsEngineSubmitterWizardState.type, ptsEngineSubmitterWizardState.agencyName);
			}  
			instructs.Add(str);
			if(instructs.Count == 0 ||  instructs[0].Length == 0)
			{
				instructs.Clear();
				instructs.Add("<P><b>1. Please submit your " + (ptsEngineSubmitterWizardState.submissiontype.ToLower().Contains("filing") ? "Filing" : "Payment") + "</b></P>");
			}
			this.wbHtmlInstructions.Navigate("about:blank");

			StringBuilder sb = new StringBuilder();
			foreach(string instruct in instructs)
			{
				if(!string.IsNullOrWhiteSpace(instruct))
				{
					string inst = instruct;
					// Wraps a block in HTML tags unless its trimmed text already starts with
					// "<HTML>". It also replaces every @@ReportingDate with repDate in the current
					// culture's short date format.
					if(!instruct.Trim().StartsWith("<HTML>"))
					{
						inst = "<HTML>" + instruct + "</HTML>";
					}

					inst = inst.Replace("@@ReportingDate",ptsEngineSubmitterWizardState.repDate.ToShortDateString());
					sb.Append(inst);
				}
			}

			// When the built text begins with an empty HTML element, the gap is reported using
			// FilingInfo's jurisdiction abbreviation and subtype, and a generic one-sentence
			// instruction is added.
			if (sb.ToString().StartsWith("<HTML></HTML>"))
			{
				string jurAbbr = ptsEngineSubmitterWizardState.FilingInfo.JurisdictionAbbr;
				string filingOrPayment = ptsEngineSubmitterWizardState.FilingInfo.SpecGroup.SubType;

				GSSubmitterUtils.GSService.LogClientIssue(AuthKey, GSClientSecurityCommon.GSSecureService.IssueType.MissingSubmissionInstructions, jurAbbr, filingOrPayment,
													string.Format("Need Submission Instructions for the following:\r\n{0} ({1})", jurAbbr, filingOrPayment));
				sb.Append(string.Format("<HTML><P>Submit this file to the {0} website.</P></HTML>", ptsEngineSubmitterWizardState.FilingInfo.JurisdictionName));
			}

			// Overwritten each time the page is shown.
			File.WriteAllText(Path.Combine(ptsEngineSubmitterWizardState.dataDir, "SubmissionInstructions.html"), sb.ToString());
			// Writes into the blank document loaded by the about:blank navigation above. Mono's
			// WebBrowser has none; there the page shows nothing and the file above is the copy to read.
			this.wbHtmlInstructions.Document?.Write(sb.ToString());
			this.wbHtmlInstructions.Visible = true;
			// From here on, every navigation the browser starts, such as a link click, goes to
			// webBrowser_Navigating and is cancelled there.
			this.wbHtmlInstructions.Navigating +=new WebBrowserNavigatingEventHandler(this.webBrowser_Navigating);
			this.wbHtmlInstructions.BringToFront();
			// Handles pending window messages so the browser can draw the written content before
			// the method returns.
			Application.DoEvents();
		}

		/// <summary>
		/// For example, "FilingAndPayment" becomes "Return and Payment". It is returned as object
		/// because it is only used as a format argument.
		/// </summary>
		private object GetReturnOrPaymentString(string submissionType)
		{
			return submissionType.Replace("Filing","Return").Replace("And"," and ");

		}

		/// <summary>
		/// Returns true on the first token found in the lower-cased text, and false for null.
		/// </summary>
		private bool DoesItLookLikeMedia(string instructs)
		{
			if(instructs != null)
			{
				foreach(string s in mediaIndicatorTokens)
				{
					if (instructs.ToLower().Contains(s))
						return true;
				}
			}
			return false;
		}
		public class DisplayLink
		{
			public string DisplayText;
			public string URL;
			public string RawDisplayText;
		}

		//matches for: {.*?} (good as long as we dont have subdocuments inside this document) should be fine. 
		//Outputs: all, display, and url.
		List<DisplayLink> GetInstructionLinks(string instruction)
		{
			// Each brace group that has a url="..." becomes a link; groups without one are
			// skipped. For example, {display="Pay" url="abc"} gives DisplayText "Pay", URL "abc"
			// and RawDisplayText set to the whole brace text. A blank or missing display falls
			// back to the trimmed url.
			List<DisplayLink> links = new List<DisplayLink>();

			MatchCollection colls = Regex.Matches(instruction, @"(?<all>\{.*?\})");

			foreach (Match coll in colls)
			{
				string display = null;
				Match match = Regex.Match(coll.Groups["all"].Value, @"display\s*?=\s*?""(?<display>.*?)""", RegexOptions.IgnoreCase);
				if (match.Success) display = match.Groups["display"].Value;

				string url = null;
				match = Regex.Match(coll.Groups["all"].Value, @"url\s*?=\s*?""(?<url>.*?)""", RegexOptions.IgnoreCase);
				if (match.Success) url = match.Groups["url"].Value;

				if (url != null)
				{
					display = (display == null || display.Trim() == string.Empty) ? url.Trim() : display.Trim();
					links.Add(new DisplayLink {DisplayText = display, URL = url, RawDisplayText = coll.Groups["all"].Value});
				}
			}
			return links;
		}
		/// <summary>
		/// Called when the user moves off of this page.
		/// </summary>
		/// <param name="nd">Where to navigate to?</param>
		/// <returns>True or False</returns>
		public override bool WizLeavingPage(NavigationDirection nd)
		{
			// Warn the user if they haven't saved, and are trying to cancel
			if (this.hasFile && !this.saved)
			{
				// Answering No returns false and keeps the user on this page.
				if (MessageBox.Show("Are you sure you wish to close the wizard without saving a copy of" 
					+ " your electronic file?", "Quit Without Saving?", MessageBoxButtons.YesNo, 
					MessageBoxIcon.Question) == DialogResult.No)

					return false;

			}

			// Only the first call that reaches this point goes on; any later or overlapping call
			// returns false.
			lock (locker)
			{
				if (curentlyLeaving)
				{
					return false;
				}
				else
				{
					curentlyLeaving = true;
				}
			}

			//set the variable on the state so that we know when the
			//wizard is closing if the form was submitted completely or not.
			PTSEngineSubmitterWizardState ws = WizardControl.WizardFactory.GetState() as PTSEngineSubmitterWizardState;
			// The factory's state can be a different object from the field. Both the factory state
			// and the field hear about the checkbox result.
			if (ws != null)
			{
				ws.filingComplete = chkIHaveSubmitted.Checked;
				ws.clickedFinish = true;
			}

			ptsEngineSubmitterWizardState.OnSubmissionComplete(chkIHaveSubmitted.Checked);

			//store a History of the filings
			if (chkIHaveSubmitted.Checked || (!chkIHaveSubmitted.Visible))
			{
				// The history is written when the box is checked, or when it is hidden because the
				// calendar mode is not in use.
				StoreAManualEfileSubmission(ptsEngineSubmitterWizardState.dataDir);
			}
			return true;
		}

		private void StoreAManualEfileSubmission(string outputDirectory)
		{

			// Loads the history from the directory, adds an entry with the local time, an empty
			// ID, Manual mode and the current user name, then writes the whole collection back to
			// the same directory.
			Syvetix.StandAloneFiler.HistoryClasses.EFPSubmissionCollection submissions = Syvetix.StandAloneFiler.HistoryClasses.EFPSubmissionCollection.DeserializeEFPSubmissionCollection(outputDirectory);
			Syvetix.StandAloneFiler.HistoryClasses.SubmissionInfo lastSubmission = new Syvetix.StandAloneFiler.HistoryClasses.SubmissionInfo();
			lastSubmission.SubmissionDate = System.DateTime.Now;
			lastSubmission.SubmissionID = "";
			lastSubmission.SubmissionMode = Syvetix.StandAloneFiler.HistoryClasses.HistoryUtils.SubmissionMode.Manual;
			lastSubmission.UserName = System.Environment.UserName;
			submissions.AddANewSubmission(lastSubmission);
			submissions.SerializeMyself(outputDirectory);
		}

		/// <summary>
		/// A null LinkData means the save link. Any other LinkData is passed to Process.Start as
		/// the target to open.
		/// </summary>
		private void generic_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// This is the instance to save the copied EFile
			if (e.Link.LinkData == null)
			{

				this.sfd.FileName = this.builtFileName;

				bool zip = false;				

				if (this.sfd.ShowDialog() == DialogResult.OK)
				{
					try
					{
						string sourceFile = builtFilePath;
						
						if (zip)
						{

							sourceFile += "_zip";
							GSUtils.Crypto.ZipFile(ptsEngineSubmitterWizardState.FilingInfo.OutputFile,sourceFile);
						}

						
						// Overwrites any existing file at the chosen path. A failure is logged,
						// shown to the user, and leaves saved false.
						File.Copy(sourceFile, sfd.FileName, true); 
						this.saved = true;
					}
					catch (System.Exception ee)
					{
						GSUtils.Logger.WriteToLog(ee, "Error saving electronic file");

						MessageBox.Show("Unable to save a copy of your electronic file due to the following error: "
							+ ee.Message, "Error Saving File", MessageBoxButtons.OK, MessageBoxIcon.Error);

					}
				}  
			}
			else
			{
				try
				{
					// A launch failure is logged and shown to the user; the page stays open.
					Process.Start(e.Link.LinkData.ToString());
				}
				catch(Exception ee)
				{
					GSUtils.Logger.WriteToLog(ee,"Error launching URL");
					MessageBox.Show(string.Format("Unable to open the following link: {0}.",e.Link.LinkData.ToString()), 
									"Error Opening Link", MessageBoxButtons.OK, MessageBoxIcon.Error);
					
				}
			}
		}


		private void wbHtmlInstructions_NewWindow(object sender, CancelEventArgs e)
		{
			sender.ToString();
		}

		private void wbHtmlInstructions_Navigated(object sender, WebBrowserNavigatedEventArgs e)
		{  
			sender.ToString();
		}

		/// <summary>
		/// Opens each target in an outside browser process. Cancelling keeps the written
		/// instructions in this control.
		/// </summary>
		private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			//this line opens the link in IE
			Process.Start("iexplore.exe", e.Url.ToString());

			//this cancels the post from continuing within this webbrowser item
			e.Cancel = true;
		}

		private void rtbInstruction_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			// For example, "abc#xyz" splits into 2 parts and opens "xyz". "a#b#c" opens everything
			// after the first '#', which is "b#c". Text with no '#' opens nothing.
			string[] sp = e.LinkText.Split ('#');
			if (sp.Length == 2) //this is the case where there is no description given ("{url=<the actual url>"}")
				Process.Start("iexplore.exe", sp[1]);
			else if (sp.Length > 2)//description given
				Process.Start ("iexplore.exe", e.LinkText.Substring (e.LinkText.IndexOf ('#') + 1));
		}

	}
}
