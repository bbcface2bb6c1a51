/*
 * Collects the login details needed to submit a filing automatically to a jurisdiction's web
 * portal. WizLoadState takes the wizard state and the instructions record with ID 1 from the gs
 * web service. Each WizSetupPage runs Reset, which fetches the e-file URL inputs and either fills
 * an input's value at once through GetInputValue or gives it one of four label and text box rows,
 * recorded in join. WizLeavingPage requires each used row to be filled and stores its value in
 * ws.NhInputValues, keyed by input like the prefilled ones. Errors hide the page's controls and
 * show a red message.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using Syvetix.GSUtils;
using Syvetix.WizardControl;
using Syvetix.StandAloneFiler;
using Syvetix.InternetFilers;
using System.Web;

namespace Syvetix.WizardPages
{
	/// <summary>
	/// Summary description for LoginInformation.
	/// </summary>
	public class LoginInformation : WizardPage
	{
		/// <summary>
		/// Set in WizLoadState and read by every later method, so WizLoadState must run before the
		/// page is set up.
		/// </summary>
		private StandAloneFiler.InternetSubmitterWizardState ws ;
		private System.Windows.Forms.LinkLabel llbInstructions;
		private System.Windows.Forms.Label lbField4;
		private System.Windows.Forms.TextBox tbField4;
		private System.Windows.Forms.Label lbField3;
		private System.Windows.Forms.TextBox tbField3;
		private System.Windows.Forms.Label lbField2;
		private System.Windows.Forms.Label lbField1;
		private System.Windows.Forms.TextBox tbField2;
		private System.Windows.Forms.TextBox tbField1;
		private System.Windows.Forms.RichTextBox rtbError;
		private System.ComponentModel.IContainer components;

		private Syvetix.InternetFilers.com.syvetix.www.GSService gs;
		private Syvetix.InternetFilers.InternetExplorer ie;
		/// <summary>
		/// The last input of type SESSION met in Reset; findSessionFormData matches page elements
		/// against its inputName.
		/// </summary>
		private Syvetix.InternetFilers.com.syvetix.www.AutoSubURLinput SessionID;

		public LoginInformation()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Rows go top to bottom in this order; Reset fills them from index 0, so fieldsUsed
			// counts the rows in use.
			fields=new System.Collections.ArrayList();
			fields.Add(new UserInfo(lbField1,tbField1));
			fields.Add(new UserInfo(lbField2,tbField2));
			fields.Add(new UserInfo(lbField3,tbField3));
			fields.Add(new UserInfo(lbField4,tbField4));

			fieldsUsed=0;

			gs=new Syvetix.InternetFilers.com.syvetix.www.GSService();
			ie=new InternetFilers.InternetExplorer();

			// Maps each used UserInfo row to the web service input it answers.
			join=new System.Collections.Hashtable ();
		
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
			this.llbInstructions = new System.Windows.Forms.LinkLabel();
			this.lbField4 = new System.Windows.Forms.Label();
			this.tbField4 = new System.Windows.Forms.TextBox();
			this.lbField3 = new System.Windows.Forms.Label();
			this.tbField3 = new System.Windows.Forms.TextBox();
			this.lbField2 = new System.Windows.Forms.Label();
			this.lbField1 = new System.Windows.Forms.Label();
			this.tbField2 = new System.Windows.Forms.TextBox();
			this.tbField1 = new System.Windows.Forms.TextBox();
			this.rtbError = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// llbInstructions
			// 
			this.llbInstructions.Location = new System.Drawing.Point(10, 8);
			this.llbInstructions.Name = "llbInstructions";
			this.llbInstructions.Size = new System.Drawing.Size(464, 32);
			this.llbInstructions.TabIndex = 26;
			this.llbInstructions.TabStop = true;
			this.llbInstructions.Text = "linkLabel1";
			this.llbInstructions.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			// 
			// lbField4
			// 
			this.lbField4.Location = new System.Drawing.Point(10, 176);
			this.lbField4.Name = "lbField4";
			this.lbField4.Size = new System.Drawing.Size(160, 23);
			this.lbField4.TabIndex = 25;
			this.lbField4.Text = "Text In Code";
			this.lbField4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbField4
			// 
			this.tbField4.Location = new System.Drawing.Point(178, 176);
			this.tbField4.Name = "tbField4";
			this.tbField4.PasswordChar = '*';
			this.tbField4.Size = new System.Drawing.Size(208, 20);
			this.tbField4.TabIndex = 24;
			this.tbField4.Text = "";
			// 
			// lbField3
			// 
			this.lbField3.Location = new System.Drawing.Point(10, 144);
			this.lbField3.Name = "lbField3";
			this.lbField3.Size = new System.Drawing.Size(160, 23);
			this.lbField3.TabIndex = 23;
			this.lbField3.Text = "Text In Code";
			this.lbField3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbField3
			// 
			this.tbField3.Location = new System.Drawing.Point(178, 144);
			this.tbField3.Name = "tbField3";
			this.tbField3.Size = new System.Drawing.Size(208, 20);
			this.tbField3.TabIndex = 22;
			this.tbField3.Text = "";
			// 
			// lbField2
			// 
			this.lbField2.Location = new System.Drawing.Point(10, 112);
			this.lbField2.Name = "lbField2";
			this.lbField2.Size = new System.Drawing.Size(160, 23);
			this.lbField2.TabIndex = 21;
			this.lbField2.Text = "Text In Code";
			this.lbField2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lbField1
			// 
			this.lbField1.Location = new System.Drawing.Point(10, 80);
			this.lbField1.Name = "lbField1";
			this.lbField1.Size = new System.Drawing.Size(160, 23);
			this.lbField1.TabIndex = 20;
			this.lbField1.Text = "Text In Code";
			this.lbField1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbField2
			// 
			this.tbField2.Location = new System.Drawing.Point(178, 112);
			this.tbField2.Name = "tbField2";
			this.tbField2.PasswordChar = '*';
			this.tbField2.Size = new System.Drawing.Size(208, 20);
			this.tbField2.TabIndex = 19;
			this.tbField2.Text = "";
			// 
			// tbField1
			// 
			this.tbField1.Location = new System.Drawing.Point(178, 80);
			this.tbField1.Name = "tbField1";
			this.tbField1.Size = new System.Drawing.Size(208, 20);
			this.tbField1.TabIndex = 18;
			this.tbField1.Text = "";
			// 
			// rtbError
			// 
			this.rtbError.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rtbError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rtbError.ForeColor = System.Drawing.Color.Red;
			this.rtbError.Location = new System.Drawing.Point(18, 200);
			this.rtbError.Name = "rtbError";
			this.rtbError.ReadOnly = true;
			this.rtbError.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
			this.rtbError.Size = new System.Drawing.Size(448, 56);
			this.rtbError.TabIndex = 17;
			this.rtbError.Text = "Text in Code";
			this.rtbError.Visible = false;
			// 
			// LoginInformation
			// 
			this.Controls.Add(this.llbInstructions);
			this.Controls.Add(this.lbField4);
			this.Controls.Add(this.tbField4);
			this.Controls.Add(this.lbField3);
			this.Controls.Add(this.tbField3);
			this.Controls.Add(this.lbField2);
			this.Controls.Add(this.lbField1);
			this.Controls.Add(this.tbField2);
			this.Controls.Add(this.tbField1);
			this.Controls.Add(this.rtbError);
			this.Name = "LoginInformation";
			this.Size = new System.Drawing.Size(500, 375);
			this.StateName = "SubmitterWizardState";
			this.WizDescription = "Please enter the required login information for your state\'s web portal.";
			this.WizTitle = "Enter Login Information";
			this.ResumeLayout(false);

		}
		#endregion

		#region WizardPage Methods

		/// <summary>
		/// Lets a label and its text box be shown, hidden and read as one row; Visible reads only
		/// the label.
		/// </summary>
		private class UserInfo
		{
			private Label lb;
			private TextBox tb;
			public UserInfo(Label label,TextBox textbox)
			{
				lb=label;
				tb=textbox;
			}
			public bool Visible
			{
				get { return lb.Visible; }
				set { lb.Visible=tb.Visible=value; }
			}
			public string Label
			{
				get{return lb.Text;}
				set{lb.Text=value;}
			}
			public string Value
			{
				get{return tb.Text;}
			}
			public void ProtectText(bool yn)
			{
				if(yn==true)
				{
					tb.PasswordChar='*';
				}
				else
				{
					tb.PasswordChar='\0';
				}
			}
		}

		Hashtable join;
		ArrayList fields;
		int fieldsUsed;
		/// <summary>
		/// Must equal the number of rows added in the constructor, since Reset and ClearError index
		/// fields up to it.
		/// </summary>
		const int maxfields=4;  //maximum afields that can be displayed

		public override void WizLoadState(Syvetix.WizardControl.WizardState state)
		{		
			base.WizLoadState(state);
			ws=(StandAloneFiler.InternetSubmitterWizardState)base.State;

			// Cleared first so that, when no record has ID 1, no earlier record remains; Reset
			// then fails on the null instructions and shows the generic error.
			ws.NhInstructions=null;

			Syvetix.InternetFilers.com.syvetix.www.NHInstructions [] instr=gs.GetNewHireInstructionsFromAbbrev("YOUR_SERVICE_KEY",ws.FilingInfo.JurisdictionAbbr);
			foreach(Syvetix.InternetFilers.com.syvetix.www.NHInstructions i in instr)
			{
				if(i.ID==1)  //we need the first one in the instructions
				{
					ws.NhInstructions=i;
				}
			}
		}

		public override void WizSetupPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			// Made new on each showing, before Reset adds the prefilled values, so values from an
			// earlier showing don't remain.
			ws.NhInputValues=new Hashtable();
			// The page is shown again after Back and Next, so its rows are filled afresh.
			fieldsUsed=0;
			// Reset adds rows to join with Hashtable.Add, which throws on a key already present,
			// so old entries must go first.
			join.Clear();
			Reset();
		}

		/// <summary>
		/// Checks rows in order and stops on the first empty one, keeping the user on the page.
		/// </summary>
		public override bool WizLeavingPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			ClearError();    //get rid of error messages

			//make sure we have a value for each input and store in NhInputValues
			for(int i=0;i<fieldsUsed;i++)
			{
				UserInfo ui=(UserInfo)fields[i];
				if(((UserInfo)fields[i]).Value==String.Empty)
				{
					MessageBox.Show("You have not filled in a value for "+
						((UserInfo)fields[i]).Label+". Please fill in this value before continuing.",
                        "Missing Required Information",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
					this.Cursor=Cursors.Default;
					return false;
				}
				// join maps the row back to its web service input, so the user's values are keyed
				// the same way as the prefilled ones. A password row is sent as GetInputValue
				// gives it.
				Syvetix.InternetFilers.com.syvetix.www.AutoSubURLinput input=(Syvetix.InternetFilers.com.syvetix.www.AutoSubURLinput)join[ui];
				ws.NhInputValues[input]=input.inputType.ToUpper()=="LOGINPW"?GetInputValue(input,ui):ui.Value;
			}


			return true;    //return true to allow user to advance
		}
		#endregion

		public bool ControlError
		{
			get {return rtbError.Visible;}
		}

		public void Reset()
		{
			//prepare the page
			try
			{
			llbInstructions.Text="Before you submit your file automatically you must first register with the State of "+
				ws.FilingInfo.JurisdictionName+
				"'s website.";
			llbInstructions.Links.Clear();
			// Index 75 is where "State of " starts in the text above; the length covers "State of
			// ", the name and "'s website" (9 + 10 = 19 plus the name), so a four-letter name
			// gives a 23-character link without the final period. The link data is the URL
			// linkLabel_LinkClicked opens.
			llbInstructions.Links.Add(75,ws.FilingInfo.JurisdictionName.Length+19,ws.NhInstructions.Instr1);

			Syvetix.InternetFilers.com.syvetix.www.EFileURLinfo [] urls
				=gs.GetEFileURLinfo("YOUR_SERVICE_KEY",ws.FilingInfo.SelectedEFileOption.SpecID);

			ws.NhURLs=urls;
			for(int i=0;i<urls.Length;i++)
			{
				for(int j=0;j<urls[i].inputs.Length;j++)
				{
					// A non-empty value obtained with no row is stored straight away; an empty one
					// means the user must type it.
					if(!AlreadyGotIt(urls[i].inputs[j]))
					{
						// With more than four inputs needing the user, setup stops here and the
						// page shows only the error, with Next disabled.
						if (fieldsUsed<maxfields)
						{					
							((UserInfo)fields[fieldsUsed]).Label=urls[i].inputs[j].NiceName;
							join.Add(fields[fieldsUsed],urls[i].inputs[j]);

							((UserInfo)fields[fieldsUsed]).ProtectText(urls[i].inputs[j].inputType=="LoginPW");
							((UserInfo)fields[fieldsUsed++]).Visible=true;
						}
						else
						{
							Logger.WriteToLog("The number of user inputs for this submission exceeds the number of available controls");
							SetError("Unexpected error.  Contact "+GeneralProperties.GlobalThemeInfo.SupportName+" for help");
							return;
						}
					}
					else
					{
						//set the value to be sent later
						ws.NhInputValues[urls[i].inputs[j]]=GetInputValue(urls[i].inputs[j],null);
					}
					// Checked for every input, prefilled or not, so the last SESSION input wins.
					if(urls[i].inputs[j].inputType.ToUpper()=="SESSION")
                    {
						SessionID=urls[i].inputs[j];
					}


				}
			}

			ClearError();
			}
			catch (ApplicationException appEx)
			{
				// Raised by GetInputValue when the extract gives no company name; its message is
				// shown as is.
				Logger.WriteToLog(appEx,"The user didn't fill in some information on the plugin page.");
				SetError(appEx.Message);
			}
			catch (SystemException se)
			{
				// Covers other failures, such as web service errors, null instructions, a file
				// copy error or a duplicate join key, with a generic message.
				Logger.WriteToLog(se,"Unexpected error while setting up AutoSubmitter page");
				SetError("Unexpected error.  Contact "+GeneralProperties.GlobalThemeInfo.SupportName+" for help");
			}
		}

		/// <summary>
		/// With no row, LOGINID, LOGINPW and unknown types give empty and so always get a row; FEIN
		/// and ZIP get one only when the extract's value is empty.
		/// </summary>
		private bool AlreadyGotIt(Syvetix.InternetFilers.com.syvetix.www.AutoSubURLinput input)
		{
			return !(GetInputValue(input,null)==String.Empty);
		}

		/// <summary>
		/// Chooses the value by the upper-cased input type; ui is null when called from Reset, and
		/// the row when a password is sent from WizLeavingPage.
		/// </summary>
		private string GetInputValue(Syvetix.InternetFilers.com.syvetix.www.AutoSubURLinput input, UserInfo ui)
		{

			//if we don't need to ask this from the user, go get it
			switch (input.inputType.ToUpper())
			{
				// The value is the path of a copy of the output file, named from the company name.
				case "FILE":
					//copy the file
                    string company;
					string destPath;
					string newName;
					string fileName;

					company=getXMLdata("CompanyName",null);
					if(company==String.Empty)
					{
						throw new ApplicationException("No Company Name found in extract file.");
					}

					destPath=ws.FilingInfo.OutputDirectory;
					newName=company.Replace(" ",String.Empty);
					// Keeps at most eight characters: "Acme Widget Co" becomes "AcmeWidgetCo" and
					// then "AcmeWidg", while "Abc" stays "Abc".
					newName=newName.Substring(0,newName.Length<8?newName.Length:8);
					// The directory is joined with no separator added, so it must end with one;
					// Copy overwrites a file of the same name.
					fileName=destPath+newName+DateTime.Now.ToString("yyyyMMdd")+".txt";

					try
					{
						File.Copy(ws.FilingInfo.OutputFileName,fileName,true);
						return fileName;
					}
					catch (Exception e)
					{
						Logger.WriteToLog("Error copying MagMedia File");
						// Passes the error on after logging, so Reset shows the generic message
						// for an IO failure.
						throw e;
					}
				case "FEIN":
					string fein=getXMLdata("EIN",null);
					if(fein==String.Empty)
					{
						return String.Empty;
					}
					return fein;
				
				case "ZIP":
					string zip=getXMLdata("cZip",null);
					if(zip==String.Empty)
					{
						return String.Empty;
					}
					return zip;
				case "ZIPEXT":
					string zipext=getXMLdata("Zip4",null);
					if(zipext==String.Empty)
					{
						// Giving "0000" when the extract has no value keeps this input off the
						// rows.
						return "0000";
					}
					return zipext;
				case "LOGINID":
					if(ui==null)
						return String.Empty;
					return ui.Value;
				case "LOGINPW":
					if(ui==null)
						return String.Empty;
					//need to invert the password because of flawed web site pw convention
					char [] pw=ui.Value.ToCharArray();
					// A password typed as "abc1" is sent as "1cba".
					Array.Reverse(pw);
					return new string(pw);
				case "__VIEWSTATE":
					//go find out what the dang thing is
					string viewstate=ie.GetViewState(false);
					if(viewstate==null)
						return "GARBAGE";   //put in garbage
					return viewstate;
				case "BTN":
					return input.NiceName;
				case "SESSION":
					//need the value available after the first press of the button
					return "GARBAGE";
				// Other types come only from a row, so from Reset they give empty.
				default:
					if(ui==null)
						return String.Empty;
					return ui.Value;
			}
		}


		//****** HELPER METHODS ************
		private string getXMLdata(string nodename, string nodeatrb)
		{
			// Reads the extract forward and returns an attribute of the first node whose name
			// matches, "Value" when nodeatrb is null or empty; a null file name, a missing file or
			// no match gives empty.
			string filename=ws.FilingInfo.InputXML;
            if (filename == null)
            {
                return String.Empty;
            }
            if(!File.Exists(filename))
            {
                return String.Empty;
            }
            XmlTextReader xtr = new XmlTextReader(filename);
            // Stops the reader from resolving external resources such as DTDs.
            xtr.XmlResolver = null;
            while(xtr.Read())
			{
                if(xtr.Name==nodename)
				{
                    if((nodeatrb==null)||(nodeatrb==String.Empty))
                    {
                        return xtr.GetAttribute("Value");
                    }
                    // GetAttribute returns null, not empty, when the node lacks the attribute.
                    return xtr.GetAttribute(nodeatrb);
				}
			}

            return String.Empty;
		}

		private void SetError(string Msg)
		{
			SetError(Msg,false);
		}
		/// <summary>
		/// With showControls true only the message appears; otherwise every control is hidden and
		/// Next disabled.
		/// </summary>
		private void SetError(string Msg,bool showControls)
		{
			rtbError.Text=Msg;

			if(!showControls)    //if this is true leave controls alone
			{
				foreach (Control c in Controls)
				{
					c.Visible=false;		//turn all controls off
				}
				WizButtonsDisableNext();	//the page can't be filled in
			}
			// Must come after the loop, which hides rtbError too.
			rtbError.Visible=true;	//turn error message on
		}

		/// <summary>
		/// Shows all controls, then hides rows past fieldsUsed and the error box, which the first
		/// loop had shown; Next is not enabled here.
		/// </summary>
		private void ClearError()
		{
			foreach (Control c in Controls)		//turn all controls on
			{
				c.Visible=true;
			}

			//turn off controls we haven't used yet
			for (int i = fieldsUsed; i<maxfields; i++)
			{
				((UserInfo)fields[i]).Visible=false;
			}

			rtbError.Visible=false;		//turn error message off
		}

		/// <summary>
		/// The default value of StartMenuInternet names the default browser, whose
		/// shell\open\command value is started with the URL as argument. Any failure, such as a
		/// missing key, shows the error while keeping the page's controls.
		/// </summary>
		private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				LinkLabel ll= (LinkLabel)sender;
				ll.Links[ll.Links.IndexOf(e.Link)].Visited=true; //change link's color
				string url=e.Link.LinkData as string;			//url

			//open the default browser in a new window
				string defProg=Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Clients").OpenSubKey("StartMenuInternet").GetValue("").ToString();
				System.Diagnostics.Process.Start 
					( Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Clients").OpenSubKey("StartMenuInternet").OpenSubKey(defProg).OpenSubKey("Shell").OpenSubKey("Open").OpenSubKey("Command").GetValue("").ToString(), url);
			}
			catch (Exception except)
			{
				SetError("Error Accessing your default browser",true);
				Logger.WriteToLog(except,"Error on link click in Automatic Upload");
			}
		}


		/// <summary>
		/// Walks the ie document's body and returns the value of the first input whose lower-cased
		/// id equals SessionID.inputName, so that name must be lower case to match; empty when none
		/// does. Needs SessionID set by Reset.
		/// </summary>
		private string findSessionFormData()
		{
			dynamic dHtmlElements;

			dHtmlElements = (System.Collections.ICollection)(ie.Document.body.all);

			foreach (dynamic dHtmlElement in dHtmlElements)
			{
				switch (dHtmlElement.tagName.ToLower())
				{
					case "input":

						if (dHtmlElement.id.ToLower() == SessionID.inputName )
						{
							return (string)(dHtmlElement.getAttribute("value"));
						}
						break;
				}
			}
			return String.Empty;
		}
	}
}
