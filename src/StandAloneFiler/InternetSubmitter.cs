/*
 * Encrypts and decrypts strings with a Triple DES key derived from a password, and steers the
 * internet submission wizard. InternetSubmitter decides which e-file options it handles and, given
 * the ID of the page just finished, returns the next wizard page. Pages and routing share one
 * InternetSubmitterWizardState, which holds the filing information and the web automation
 * parameters. For an automatic SUTA filing, GetSelectedOptionPage calls GetSutaParameters, which
 * downloads an automation script and saves it to the output directory. It then merges the script's
 * parameters with previously saved values and reports whether a login page must collect the
 * missing ones.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using Syvetix.GSUtils;
using Syvetix.InternetFilers;
using Syvetix.InternetFilers.com.syvetix.www;
using Syvetix.WizardControl;
using Syvetix.WizardPages;
using Syvetix.WebAutomater;
using System.Windows.Forms;
using System.Linq;

namespace Syvetix.StandAloneFiler
{
	/// <summary>
	/// Static helpers only; the public constructor holds no state.
	/// </summary>
	internal class GoWebUtils
	{	
		
		#region Encryption Methods
		/// <summary>
		/// Returns Base64 text of the UTF-8 message encrypted with 3DES in ECB mode with PKCS7
		/// padding; DecryptMessage reverses it only when given the same password.
		/// </summary>
		public static string EncryptMessage( string message, string password )
		{	
			UTF8Encoding encoding		= new UTF8Encoding( );
			MD5CryptoServiceProvider md5	= new MD5CryptoServiceProvider( );
			byte[] result = md5.ComputeHash( encoding.GetBytes(password) );
			byte[] key		= new byte[24];

			// The MD5 digest is 16 bytes; copying bytes 0-15 and then bytes 0-7 again fills the
			// 24-byte key, so the third DES key equals the first.
			for (int i=0;i<16;i++)
				key[i]		= result[i];
			for (int i=0;i<8;i++)
				key[i+16]	= result[i];

			TripleDESCryptoServiceProvider triple = new TripleDESCryptoServiceProvider();
			triple.KeySize	= 192;
			triple.Key		= key;
			triple.Mode		= CipherMode.ECB;
			triple.Padding	= PaddingMode.PKCS7;
			byte[] bytes	= encoding.GetBytes( message );

			byte[] crypt;
			
			// The finally block clears both crypto objects even when the transform throws.
			try
			{
				crypt		= triple.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length);
			}
			finally
			{
				triple.Clear();
				md5.Clear();
			}

			return Convert.ToBase64String( crypt );
		}
		/// <summary>
		/// Expects the Base64 output of EncryptMessage; a wrong password or altered text makes the
		/// decryptor throw on padding or return garbage.
		/// </summary>
		public static string DecryptMessage( string message, string password )
		{
			// Base64 contains no spaces, so a space can only be a '+' lost in transport, for
			// example through URL form decoding.
			message = message.Replace(' ', '+');
			
			UTF8Encoding encoding		= new UTF8Encoding( );
			MD5CryptoServiceProvider md5	= new MD5CryptoServiceProvider( );
			byte[] result = md5.ComputeHash( encoding.GetBytes(password) );
			byte[] key		= new byte[24];

			for (int i=0;i<16;i++)
				key[i]		= result[i];
			for (int i=0;i<8;i++)
				key[i+16]	= result[i];

			TripleDESCryptoServiceProvider triple = new TripleDESCryptoServiceProvider();
			triple.KeySize	= 192;
			triple.Key		= key;
			triple.Mode		= CipherMode.ECB;
			triple.Padding	= PaddingMode.PKCS7;
			byte[] bytes	= Convert.FromBase64String( message );

			byte[] decrypt;
			
			try
			{
				decrypt = triple.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length);
			}
			finally
			{
				triple.Clear();
				md5.Clear();
			}

			return encoding.GetString( decrypt );
		}
		#endregion

		public GoWebUtils ( )
		{}
	}

	/// <summary>
	/// This class manages the data order of the internet submission wizard.
	/// </summary>
	public class InternetSubmitter : System.Windows.Forms.Form, ISubmitter
	{   
		private InternetSubmitterWizardState wizardState;
		private LoginInformation li;
		private LoginInfoSUTA liSUTA;

		public InternetSubmitter()
		{
			wizardState		= new InternetSubmitterWizardState();
		}
		
		#region ISubmitter Members

		public WizardState GetState()
		{
			return wizardState;
		}

		/// <summary>
		/// The checks run in order and the first match decides, so an EEO tax type or a US-PA
		/// jurisdiction is accepted before any of the exclusions below can reject it.
		/// </summary>
		public bool IsSupported(EFileOption efo)
		{
			if ( efo == null || efo.Format == null)
			{
				return false;
			}
			
			if (efo.TaxType == "EEO")
			{
				return true;
			}
			
			if (efo.JurisdictionAbbr.ToUpper().StartsWith("US-PA"))
			{
				return true;
			}

			// Any tax type containing "94" is rejected, along with the listed spec IDs and the CA
			// and federal cases that follow.
			if ( efo.TaxType != null )
			{
				if ( efo.TaxType.IndexOf("94") != -1 )
				{
					return false;
				}
			}

			if ( efo.SpecID == 1 || efo.SpecID == 356 ) // Disable automatic spec so a website upload page does appear...
			{
				return false;
			}
			if ( efo.SpecID == 836 || efo.SpecID == 837 ) 
			{
				return false;
			}
			if ( efo.SpecID == 58 )
			{
				return false;
			}
			// California SUTA or new-hire options are rejected only when their format mentions
			// automation; the tax type is compared case-insensitively.
			if( efo.JurisdictionAbbr == "CA" && efo.TaxType != null )
			{
				if( efo.TaxType.ToUpper( ) == "SUTA" || efo.TaxType.ToUpper( ) == "NEWHIRE" )
				{
					if( efo.Format.ToUpper( ).IndexOf( "AUTOMAT" ) != -1 )
					{
						return false;
					}
				}
			}

			if( efo.JurisdictionAbbr == "US" ) //federal
			{
				if( efo.TaxType == "1099" || efo.TaxType == "8027" || efo.TaxType == "1042S" )
				{
					return false;
				}
			}


			if (efo.Format.ToUpper().StartsWith("WEBSITE UPLOAD")) //AllFilersOtherThan94x1099
			{
				return true;
			}

			// Trimming and upper-casing make " email " match "EMAIL"; any other format falls
			// through to false.
			string format = efo.Format.ToUpper().Trim();

			// GetNext marks an automatic option "AUTO", and a filing reopened from history comes back so.
			if (format == "WEBSITE UPLOAD" || format == "EMAIL" || format == "EEO EMAIL" || format == "FTP" || format == "AUTO") //94x1099
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Maps the ID of the finished page to the next page. A null or blank ID shows an error and
		/// returns null, and an unlisted ID returns null.
		/// </summary>
		public WizardPage GetNext(string id)
		{
			if ( id == null || id.Trim() == string.Empty )
			{
				MessageBox.Show("Unable to display the next page of the Submission Wizard because a valid PageID was not specified.  The wizard will now exit.",
					"Error Display Next Page", 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error);
				return null;
			}

			WizardPage page = null;


			switch ( id.Trim().ToUpper() )
			{
				case "FILINGOPTION":
					page = GetSelectedOptionPage( );
					break;
					
				case "LOGININFORMATION":
				case "LOGININFOSUTA":
					page = new VerifyContactInfo( );
					break;

				case "VIEWFILINGINFO":
					// The Hashtable is used as a set of distinct formats, so two options sharing
					// one format count once.
					Hashtable formats = new Hashtable();

					if (wizardState.EFileOptions != null)
					{
						foreach (EFileOption eo in wizardState.EFileOptions)
						{
							if (! formats.Contains(eo.Format) )
							{
								formats.Add(eo.Format, null);
							}
						}
					}

					// A filing reopened from history with no edit file and an automatic format
					// skips straight to status checking.
					if( wizardState.FilingInfo.FromHistory && wizardState.FilingInfo.EditFile == string.Empty && wizardState.FilingInfo.SelectedEFileOption.Format.ToUpper().IndexOf( "AUTO" ) != -1 )
					{
						page = new Syvetix.WizardPages.CheckStatus( );
					}
					else if (formats.Count > 1)
					{
						// More than one distinct format means the user must pick one first.
						page = new FilingOption( );
					}
					else
					{
						page = new Instructions( );

						//We need to figure out if this is an Automatic Spec/Upload prior to
						//instantiating the instruction page.
						//If it is, the page needs to do different things.
						foreach (string eoName in formats.Keys)
						{
							if (eoName.ToUpper().IndexOf("AUTO") != -1)
							{
								wizardState.FilingInfo.SelectedEFileOption.Format = "AUTO";
								page = GetSelectedOptionPage( );
								break;
							}
						}
					}
						
					break;

				case "VERIFYCONTACTINFO":
				{

					// A test registration key sends the wizard through TestFile, whose next page
					// is SubmitFile, and then ConfirmationAutomatic.
					if( wizardState.FilingInfo.RegistrationInfo.RegistrationKey == "TEST-REGISTRATION-KEY" )
					{
						page = new Syvetix.WizardPages.TestFile();
						break;
					}

					page = new Syvetix.WizardPages.SubmitFile();
					break;
				}

				case "TESTFILE":
				{
					page = new Syvetix.WizardPages.SubmitFile();
				}
					break;
				
				case "SUBMITFILE":
				{
					page = new Syvetix.WizardPages.ConfirmationAutomatic();
				}
					break;
			}

			return page;
		}

		/// <summary>
		/// Non-automatic options get Instructions. Automatic ones get status checking, a login
		/// page, or contact verification. The SUTA branch calls GetSutaParameters only when the tax
		/// type is "Suta", because &amp;&amp; short-circuits, so its download and file write happen
		/// only then.
		/// </summary>
		private WizardPage GetSelectedOptionPage()
		{
			WizardPage page;

			if( wizardState.FilingInfo.SelectedEFileOption != null && wizardState.FilingInfo.SelectedEFileOption.Format.ToUpper().IndexOf( "AUTO" ) != -1 )
			{
				if( wizardState.FilingInfo.FromHistory && wizardState.FilingInfo.EFileID != null && wizardState.FilingInfo.EFileID.Trim().Length != 0 )
				{
					page = new Syvetix.WizardPages.CheckStatus();
				}
				else if( wizardState.FilingInfo.TaxType == "NewHire" )
				{
					// The login pages are created once and cached in fields, so returning to them
					// shows the same instance.
					if( li == null )
					{
						li = new LoginInformation( );
					}
					page = li;
				}
				//If GetSutaParameters returns false, web site requires no automation-specific login info.
				else if( wizardState.FilingInfo.TaxType == "Suta" && GetSutaParameters( ) )
				{
					//If there is some missing automation-specific infomraiton, show a form asking for it.
					if( liSUTA == null )
					{
						liSUTA = new LoginInfoSUTA( );
					}
					page = liSUTA;
				}
				else
				{
					page = new VerifyContactInfo( );
				}
			}
			else
			{
				page = new Instructions( );
			}

			return page;
		}

		// Get newly converted spec.
		private bool GetSutaParameters()
		{
			InternetSubmitterWizardState isWiz = wizardState;

			// parameter values are sent back in a parameter 
			Byte[] autoSpec = GSSubmitterUtils.GSService.GetSutaAutoSpec( "SERVICE-PASSWORD-PLACEHOLDER", isWiz.FilingInfo.EFileOptions[0].SpecID );
			// The path is a plain concatenation, so OutputDirectory must already end with a
			// directory separator.
			string filePath = isWiz.FilingInfo.OutputDirectory + "WebAutomaterScript.xml";
			FileStream stream;

			try
			{	
				stream = new FileStream( filePath, FileMode.Create );
				stream.Write( autoSpec, 0, autoSpec.Length );
				stream.Close( );
			}
			catch( Exception ex )
			{ 
				// Write failures are wrapped for display; the file is overwritten on each call
				// because of FileMode.Create.
				throw new UserFriendlyException( "Error saving Automation Instructions.", ex );
			}

			// construct parameter XML path
			Parameter[] parmArray	= WebAutomater.WebAutomater.GetParameters( filePath );
			string sParameterXMLPath = isWiz.FilingInfo.OutputDirectory + "WebAutomater.xml"; 
			ArrayList xmlParms		= new ArrayList();
			// Values saved on an earlier run come from the first child element of the root; each
			// of its children supplies Variable and Value attributes.
			if( File.Exists( sParameterXMLPath ) )
			{
				// obtain parameter XML
				XmlDocument xDoc = new XmlDocument();
				stream = new FileStream( sParameterXMLPath, FileMode.Open, FileAccess.Read, FileShare.Read );
				XmlTextReader reader = new XmlTextReader( stream );
				// A null resolver stops the reader from fetching external entities or DTDs.
				reader.XmlResolver = null;
				xDoc.Load( reader );
				XmlNode xn = xDoc.DocumentElement;
				reader.Close();
				stream.Close();

				// Compare values in parameter XML and those in parmArray. If any are in parameter XML (as they should be) provide them as default
				if( xn.ChildNodes.Count > 0 )
				{
					foreach( XmlNode xnCheck in xn.ChildNodes[ 0 ].ChildNodes )
					{
						Parameter newParm	= new Parameter(xnCheck.Attributes["Variable"].Value, "", xnCheck.Attributes["Value"].Value);
						xmlParms.Add( newParm );
					}
				}
			}

			// Stores both lists and both paths in the shared state so later pages can read them.
			isWiz.waAllParms		= new ArrayList(parmArray);
			isWiz.waXmlParms		= xmlParms;
			isWiz.waInstructionsXML	= filePath;
			isWiz.waParameterXML	= sParameterXMLPath;

			// Existing entries are kept, and matching variables are overwritten.
			if (isWiz.WebAutomaterParams == null) 
				isWiz.WebAutomaterParams = new Hashtable();
			// Build parameter Hashtable
			bool settings = true;
			// Matching uses ArrayList.IndexOf, so it relies on Parameter's equality. @Filename is
			// always filled with the output file name, and every other found parameter takes the
			// saved entry's TestValue.
			foreach (Parameter p in isWiz.waAllParms)
			{
				if (isWiz.waXmlParms.IndexOf(p) == -1 && p.Variable != "@Filename" )
				{
					// For example, if the script needs @Filename and @User and the saved XML holds
					// only @User, settings stays true and the method returns false. If @Pass were
					// also needed and not saved, it would return true and the login page would be
					// shown.
					settings= false;
				}
				else if (p.Variable == "@Filename") 
				{
					isWiz.WebAutomaterParams[p.Variable] = isWiz.FilingInfo.OutputFileName;
				}
				else
				{
					// if we have it available, add it to the parameterList.
					isWiz.WebAutomaterParams[p.Variable] = ((Parameter)isWiz.waXmlParms[isWiz.waXmlParms.IndexOf(p)]).TestValue;
				}
			}
			// show this page of conditions are right.
			return !settings;
		}
		#endregion

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// InternetSubmitter
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(492, 348);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "InternetSubmitter";
			this.ResumeLayout(false);

		}
	}
}
