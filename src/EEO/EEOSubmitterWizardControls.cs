/*
 * Holds the data an EEO filing wizard collects and sends the finished report. LocationInformation
 * describes one work location and says whether its required fields are filled. AddressKey wraps
 * one so that locations with the same EIN and address, ignoring letter case, share a dictionary
 * key. EEOState keeps the wizard's running data and checks three identifier lengths before storing
 * them in a serializable EEOInfo. EEOSubmitter gives the wizard its state and pages, and
 * EEOSubmitPage reads the output file and passes its bytes to a remote service, enabling Finish
 * only when that call returns without throwing.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Syvetix.GSUtils;
using Syvetix.GSUtils.IO;
using Syvetix.StandAloneFiler;
using Syvetix.WizardControl;

namespace Syvetix.EEO {

	/// <summary>
	/// Dictionary key for a location, built from its EIN and address. The address parts are copied
	/// when the key is made, but the EIN is read from the wrapped location on every hash and
	/// compare, so that EIN must stay unchanged while the key sits in a dictionary. Null parts join
	/// as empty text, and parts join with no separator, so Address1 "12 A" with an empty Address2
	/// gives the same key as Address1 "12" with Address2 " A".
	/// </summary>
	public class AddressKey {
		string add1, add2, city, state, zip;
		LocationInformation li;
		public AddressKey(LocationInformation li)
		{
			this.li = li;
			this.add1 = li.Address1;
			this.add2 = li.Address2;
			this.city = li.City;
			this.state = li.State;
			this.zip = li.Zip;
		}

		public override int GetHashCode()
		{
			// Lowercasing the joined text gives the same hash to keys that differ only in letter
			// case, matching Equals.
			return (li.EIN + add1 + add2 + city + state + zip).ToLower().GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// Two keys are equal exactly when their concatenated, lowercased fields are; equal hash
			// codes alone may come from different addresses.
			AddressKey other = obj as AddressKey;
			return (other != null)&&((li.EIN + add1 + add2 + city + state + zip).ToLower() == (other.li.EIN + other.add1 + other.add2 + other.city + other.state + other.zip).ToLower());
		}
	}

	public class LocationInformation
	{
        string locationID;
	    public string LocationID
	    {
	        get { return locationID; }
            set { locationID = value; }
	    }

		public string EstablishmentName;
	    public string EIN;
	    public string Address1;
	    public string Address2;
		public string City;
		public string State;
	    public string Zip;

		public bool FirstTime;
		public string UnitNumber;
		public string Phone;
	    public string County;

	    public int StatusCode;

		/// <summary>
		/// True when name, Address1, City, State, Zip, Phone and County are all non-empty and,
		/// unless FirstTime is set, UnitNumber is too; Address2 is never checked. Example: a
		/// first-time location with every other field filled and UnitNumber null is complete.
		/// </summary>
		public bool Complete
		{
			get
			{
				if ((this.EstablishmentName != null) &&
				  (this.EstablishmentName.Length > 0) &&
				  (this.Address1 != null) &&
				  (this.Address1.Length > 0) &&
				  (this.City != null) &&
				  (this.City.Length > 0) &&
				  (this.State != null) &&
				  (this.State.Length > 0) &&
				  (this.Zip != null) &&
				  (this.Zip.Length > 0) &&
				  (this.FirstTime || (this.UnitNumber != null && this.UnitNumber.Length > 0)) &&
				  (this.Phone != null) &&
				  (this.Phone.Length > 0) &&
				  (this.County != null) &&
				  (this.County.Length > 0))
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Picks out the one case Complete rejects only for the unit number: every other required
		/// field filled, FirstTime false and UnitNumber null or empty. Whenever this is true,
		/// Complete is false.
		/// </summary>
		public bool CompleteButUnitNumber
		{
			get
			{
				if ((this.EstablishmentName != null) &&
					(this.EstablishmentName.Length > 0) &&
					(this.Address1 != null) &&
					(this.Address1.Length > 0) &&
					(this.City != null) &&
					(this.City.Length > 0) &&
					(this.State != null) &&
					(this.State.Length > 0) &&
					(this.Zip != null) &&
					(this.Zip.Length > 0) &&
					(!this.FirstTime) &&
					(string.IsNullOrEmpty(this.UnitNumber)) &&
					(this.Phone != null) &&
					(this.Phone.Length > 0) &&
					(this.County != null) &&
					(this.County.Length > 0))
				{
					return true;
				}
				return false;
			}
		}

		public LocationInformation(string locationID) {LocationID= locationID;}
		/// <summary>
		/// For debugging
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("{0}: {1} {2} {3} {4} {5}",
				this.LocationID, this.EIN, this.Address1,
				this.Address2, this.City, this.State);
		}

	}

	public class TypicaCompany
	{
		public string Address1;
		public string Address2;
		public string City;
		
		public string CompanyName;
		
		public string Contact;
		public string ContactTitle;
		public string County;

		public string EIN;
		public string Email;
		public DateTime EndDate;
		public string Fax;

		public string Phone;

		public DateTime StartDate;

		public string State;
		public string StateSubmitTo;
		public string StateSUTAid;
		public string Zip;

		public string CompanyID;

		/// <summary>
		/// No initializer, so the list is null until a caller assigns it.
		/// </summary>
		public System.Collections.Generic.List<TypicaEmployee> IncludedEmployees;

       

	}

	public class TypicaEmployee
	{
		public string Address1;

		public string Address2;

		public DateTime BirthDate;

		public string City;

		public string EmployeeID;

		public EthnicOrigin Ethnicity;

		public string FirstName;

		public Gender Gender;

		public DateTime HireDate;

		public string HomePhone;

		public bool Inactive;
		public bool Include;

		public JobClassification JobClass;

		public string LastName;

		public string LocationID;

		public MaritalStatus MaritalStatus;

		public string MiddleName;

		public string Occupation;

		public string RegistrationID;

		public DateTime RehireDate;

		public string SSN;

		public string State;

		public string StateEmployed;

		public DateTime TerminationDate;

		public string WorkPhone;

		public string WorkPhoneExt;


		public string Zip;

		public string ZipExtension;

        public PayBand PayBand;
        public string HoursPerYear;
        public string EEOHours;
        public string EEOWages;
        public string Worked;
        public string HourlySalary;
        public string Salary;

		public string FirstAndLastName
		{
			get
			{

				// Null names join as empty text, so a record with neither name gives a single
				// space.
				return FirstName + " " + LastName;
			}
		}

      

	}

	/// <summary>
	/// Running data for the EEO wizard. The three checked properties store into a private EEOInfo
	/// created by the constructor, so their getters never see a null info object.
	/// </summary>
	public class EEOState
	{
		public string CompanyNumber
		{
			get
			{
				return info.CompanyNumber;
			}
			set
			{
				// Only null and length are tested, not the characters: "123456" throws, while any
				// seven characters are stored.
				if ((value == null)||(value.Length != 7)) {
					throw new UserFriendlyException("Your Company Number must be 7 digits.");
				}
				info.CompanyNumber = value;
			}
		}

		public string UserID
		{
			get
			{
				return info.UserID;
			}
			set
			{
				if ((value == null) || (value.Length != 8)) 
				{
					throw new UserFriendlyException("Your User ID must be 8 characters long.");
				}
				info.UserID = value;
			}
		}

		public string NAICS
		{
			get
			{
				return info.NAICSCode;
			}
			set
			{
				if ((value == null) || (value.Length != 6))
				{
					throw new UserFriendlyException("You must provide a valid 6 digit NAICS Code.");
				}
				info.NAICSCode = value;
			}
		}

		public TypicaCompany CompanyInformation;
		public int FiledCount;

		private EEOInfo info;

	    public string PrimaryLocation = "PRIMARY";

	    /// <summary>
	    /// Unlike the two dictionaries below, this one starts null and must be assigned before use.
	    /// </summary>
	    public System.Collections.Generic.Dictionary<string, LocationInformation> WorkLocationIDsToLocationInfoDict;
        public System.Collections.Generic.Dictionary<string, string> ShouldRemapThisLocationID = new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// Keys compare through AddressKey, so two locations with the same EIN and address in
        /// different letter case share one entry.
        /// </summary>
        public System.Collections.Generic.Dictionary<AddressKey, string> SeenAddresses = new System.Collections.Generic.Dictionary<AddressKey, string>();


		public bool MultiSiteEmployer;
		public bool q11a, q11b, q11c;

		public DateTime EEOStart, EEOEnd;

		public EEOState() { info = new EEOInfo(); }
	}

	[Serializable]
	public class EEOInfo
	{
		public string CompanyNumber;
		public string NAICSCode;
		public string MainUnitNumber;
		public string UserID;
	}

	public class EEOSubmitPage : WizardPage
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button bSubmit;
		private System.Windows.Forms.Label labCongrats;

		public EEOSubmitPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}
		public override void WizSetupPage(NavigationDirection nd)
		{
			// The button set includes Finish; the click handler calls WizButtonsEnableFinish only
			// after a successful send.
			DisplayButtons = WizardButtonSets.StandardButtonsWithFinish;
		}

		/// <summary>
		/// Reads the whole output file into memory and passes it to the remote service, together
		/// with the parent company ID, company name, and contact name and email. On success it
		/// shows the congratulation label and enables Finish. Any exception leaves Finish untouched
		/// and turns Submit back on for another try, and the cursor is restored in every case.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			EEOSubmitterState state = (EEOSubmitterState)this.State;

			Logger.WriteToLog("EEO Report created successfully-- here comes the E-File.");
			
			try
			{
				// Disabled first so the file cannot be sent twice while the call is running.
				bSubmit.Enabled = false;
				Cursor = Cursors.WaitCursor;

				byte[] emailContent = null;
				using (FileStream fileStream = new FileStream(state.FilingInfo.OutputFileName, FileMode.Open))
				{
					emailContent = new byte[fileStream.Length];
					fileStream.Read(emailContent, 0, emailContent.Length);
				}
			    GSSubmitterUtils.GSService.EmailEEOFile("YOUR_SERVICE_KEY",
			        state.FilingInfo.RegistrationInfo.ParentCompanyID, state.FilingInfo.ActualCompanyName,
			        state.FilingInfo.ContactInfo.Name, state.FilingInfo.ContactInfo.Email, emailContent);

				labCongrats.Visible = true;

				WizButtonsEnableFinish();
			}
			catch (Exception ex)
			{
				Logger.WriteToLog("Error while uploading EEO File", ex);                
				// UserFriendlyException messages are shown to the user as written; any other error
				// shows only a generic notice, and its details go only to the log.
				if (ex is UserFriendlyException) {
					VisualUtils.ShowError( ex.Message , "Transmit Error");
				}
				else
				{
					VisualUtils.ShowError(GeneralProperties.GlobalThemeInfo.CompanyName + " experienced an error while actually transmitting your file to the EEO Commission.", "Transmit Error");
				}
				bSubmit.Enabled = true;
			}
			finally
			{
				Cursor = Cursors.Default;
			}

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
			this.label1 = new System.Windows.Forms.Label();
			this.bSubmit = new System.Windows.Forms.Button();
			this.labCongrats = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(22, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(339, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "When you are ready to submit your file, click the \'Submit\' button below.";
			// 
			// bSubmit
			// 
			this.bSubmit.Location = new System.Drawing.Point(25, 73);
			this.bSubmit.Name = "bSubmit";
			this.bSubmit.Size = new System.Drawing.Size(75, 23);
			this.bSubmit.TabIndex = 1;
			this.bSubmit.Text = "Submit";
			this.bSubmit.UseVisualStyleBackColor = true;
			this.bSubmit.Click += new System.EventHandler(this.button1_Click);
			// 
			// labCongrats
			// 
			this.labCongrats.Location = new System.Drawing.Point(22, 164);
			this.labCongrats.Name = "labCongrats";
			this.labCongrats.Size = new System.Drawing.Size(468, 52);
			this.labCongrats.TabIndex = 2;
			this.labCongrats.Text = "Congratulations, you have successfully E-Filed your EEO Report to the U.S. Equal" +
				" Employment Opportunity Commission.";
			this.labCongrats.Visible = false;
			// 
			// EEOSubmitPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.labCongrats);
			this.Controls.Add(this.bSubmit);
			this.Controls.Add(this.label1);
			this.Name = "EEOSubmitPage";
			this.Size = new System.Drawing.Size(532, 304);
			this.WizDescription = "We are now ready to E-File your report";
			this.WizTitle = "Submit EEO Survey";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}

	[Serializable]
	public class EEOSubmitter : ISubmitter
	{
        public EEOSubmitter()
		{
			ess = new EEOSubmitterState();
		}

		public WizardState GetState() { return ess; }

  

        public bool IsSupported(EFileOption efo)
        {
            return false;
        }

        /// <summary>
        /// Ends the page sequence after the submit page: "EEOSubmitPage" gives null, and any other
        /// id, null included, gives a new EEOSubmitPage, a fresh one on each call.
        /// </summary>
        public WizardPage GetNext(string id)
		{
			if (id == "EEOSubmitPage")
			{
				return null;
			}
			return new EEOSubmitPage();
		}

		private EEOSubmitterState ess;
	}

	/// <summary>
	/// Adds nothing to SubmitterWizardState; EEOSubmitPage casts the wizard state to this type, so
	/// the state must be created as one.
	/// </summary>
	public class EEOSubmitterState : SubmitterWizardState
	{
		public EEOSubmitterState() : base() { }
	}

}
