/*
 * Builds an electronic filing for a FilingInfo and records the outcome. Build prepares the temp
 * and output directories and hands the work to the first creator that claims the filing, falling
 * back to intDLLCreator. It then has FilingInfo read log.tmp and parses tot.tmp to set ErrorCount
 * and TotalEmployees, saves the FilingInfo to fi.dat and sends a submission summary to the
 * submitter service. An advanced-mode path merges the input, lets the user edit it in the Editor
 * dialog, then re-totals and extracts it through the InternalDll instance. Paths are joined by
 * plain string concatenation, so OutputDirectory is expected to end with a backslash.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;
//gs assemblies
using GSClientSecurityCommon;
using Syvetix.GSUtils;
using Syvetix.StandAloneFiler;
using Syvetix.StandAloneFiler.ICreators;
using SyveTix;
//not gs
using System.Windows.Forms;

namespace Syvetix.StandAloneFiler
{
	public class FileBuilder
	{
		 //-------------------------------------------------
		 //Constructors
		#region Constructors
		public FileBuilder(FilingInfo fi)
		{
			this.FilingInfo=fi;
			// A single InternalDll instance is shared by the advanced-mode merge, re-total and
			// extract calls, and IntDllFeedback reports its progress.
			this.intdll=new SyveTix.InternalDll();
			return;
		}
		#endregion

		//-------------------------------------------------
		//Fields
		#region Fields
		private FilingInfo fi;
		private SyveTix.InternalDll intdll;
		/// <summary>
		/// Progress callback for the current Build; it stays null until Build runs, which is why
		/// IntDllFeedback checks it first.
		/// </summary>
		private FilingInfoDelegate senditback;
		private string companyname=null;
		private string regkey=null;
		#endregion

		//-------------------------------------------------
		//Properties
		#region Properties
		public string CompanyName { get { return companyname;}  set { companyname=value;}}

		public string RegistrationKey { get { return regkey;}  set { regkey=value;} }
		
		public FilingInfo FilingInfo { get { return fi;}  set{fi=value;} }
		#endregion

		//-------------------------------------------------
		//Methods
		#region Methods
		private void BogusFeedback(int ticks, int total)
		{
			//nothing to see here, move along, move along
			return;
		}

		/// <summary>
		/// Maps a count within one InternalDll phase onto a 0–100 overall bar by giving each named
		/// phase a fixed band: Initializing 0–4, Downloading 4–10, Merging Data 10–40, Performing
		/// Calculations on Data 40–65, Extracting Data 65–95, Cleaning Up 95–100. Phase names must
		/// match exactly; any other phase reports nothing.
		/// </summary>
		private void IntDllFeedback(string phase, long ticks, long total)
		{
			if (this.senditback==null)
				return;

			//phase=Initializing
			//4%
			if (phase=="Initializing")
			{
				this.senditback((int)(4*ticks/total), 100);
				return;
			}

			//phase=Downloading
			//10%
			if (phase=="Downloading")
			{
				this.senditback((int)(4 + 6*ticks/total), 100);
				return;
			}

			//phase=Merging Data
			//40%
			if (phase=="Merging Data")
			{
				// Multiplication happens before division in long arithmetic, so ticks 50 of total
				// 100 gives 10 + 1500/100 = 25.
				this.senditback((int)(10 + 30*ticks/total), 100);
				return;
			}

			//phase=Performing Calculations on Data
			//65%
			if (phase=="Performing Calculations on Data")
			{
				this.senditback((int)(40 + 25*ticks/total), 100);
				return;
			}

			//phase=Extracting Data
			//95%
			if (phase=="Extracting Data")
			{
				this.senditback((int)(65 + 30*ticks/total), 100);
				return;
			}

			//phase=Cleaning Up
			//100%
			if (phase=="Cleaning Up")
			{
				this.senditback((int)(95 + 5*ticks/total), 100);
				return;
			}

			return;
		}

		/// <summary>
		/// Runs the whole build and fills OutputFileName, ErrorCount and TotalEmployees on
		/// FilingInfo. Problems with the input file, tax type or output directory are thrown before
		/// any creator runs.
		/// </summary>
		public void Build(FilingInfoDelegate callback)
		{
			// senditback is never null for the rest of Build, because a null callback is replaced
			// by the no-op BogusFeedback so creators can always invoke it.
			Logger.WriteToLog("Building "+this.FilingInfo.SpecGroup.Name);

			//if they don't care about what we're doing..
			if (callback!=null)
				this.senditback=callback;
			else
				this.senditback=new FilingInfoDelegate(BogusFeedback);

			//go to temp directory
			string tempDir=GeneralProperties.GSCCorePath+"\\GSData\\Temp";
			if (!Directory.Exists(tempDir))
				Directory.CreateDirectory(tempDir);
			// SetCurrentDirectory changes the working directory for the whole process, so relative
			// paths used afterwards resolve under GSData\Temp.
			Directory.SetCurrentDirectory(tempDir);

			//check the FilingInfo object here
			if (!(this.FilingInfo.FromHistory && File.Exists(this.FilingInfo.EditFile)) && !File.Exists(this.FilingInfo.InputXML))
			{
				// Reached only when neither a history build with an existing EditFile nor an
				// existing InputXML is available.
				Logger.WriteToLog("Can not find input XML to build with.  Should have been at "+this.FilingInfo.InputXML);
				throw new FileNotFoundException("Unable to create an electronic file.  No input file was specified.");
			}
			// A null, empty or whitespace-only tax type stops the build.
			if (this.FilingInfo.TaxType==null || this.FilingInfo.TaxType.Trim()==string.Empty)
				throw new Exception("Unable to create an electronic file.  No tax type was specified.");
			
			//check output directory
			if (!Directory.Exists(this.FilingInfo.OutputDirectory))
			{
				// A creation failure is rethrown as UserFriendlyException, with the original error
				// kept as the inner exception.
				try
				{
					Logger.WriteToLog("Creating output directory to hold your files: "+this.FilingInfo.OutputDirectory);
					Directory.CreateDirectory(this.FilingInfo.OutputDirectory);
				}
				catch (Exception err)
				{
					Logger.WriteToLog("Could not create output directory to store your data files.", err);
					throw new UserFriendlyException("Unable to create the directory structure necessary to store your data files.", err);
				}
			}

			//setup list of creators
			List<ICreator> icreators=new List<ICreator>();
			// Order matters: the first creator whose ClaimResponsibility returns true builds the
			// filing, so earlier entries win when several could claim it.
			icreators.Add(new Syvetix.StandAloneFiler.ICreators._94xCreator());
			icreators.Add(new Syvetix.EEO.EEOCCreator());
			icreators.Add(new Syvetix.StandAloneFiler.ICreators.EFP94xCreator());
			icreators.Add(new Syvetix.StandAloneFiler.ICreators.EFPCreator());
			ICreator icreator=null;
			foreach (ICreator ic in icreators)
			{
				if (ic.ClaimResponsibility(this.FilingInfo))
				{
					icreator=ic;
					break;
				}
			}
			// With no claimant, intDLLCreator is the default.
			if (icreator==null)
				icreator=new intDLLCreator();

			//delete the files currently in the output directory
			foreach (string filename in Directory.GetFiles(this.FilingInfo.OutputDirectory))
			{
				try
				{
					// Names ending in "xml" or "gsf" are kept; the test is case-sensitive and has
					// no dot, so "out.xml" and "abc.gsf" both survive. Every other file is
					// deleted, and a failed delete is ignored.
					if (filename.EndsWith("xml"))
						continue;
					if (filename.EndsWith("gsf"))
						continue;
					File.Delete(filename);
				}
				catch {}
			}

			//tell the creater object to have at it
			string outputfilename=null;
			// The creator reports progress through senditback and returns the path of the file it
			// produced.
			icreator.Build(this.FilingInfo, this.senditback, out outputfilename);
			this.FilingInfo.OutputFileName=outputfilename;

			//read any error messages from the file
			try
			{
				// log.tmp holds the creator's messages. A failure to read it aborts Build with a
				// UserFriendlyException before any totals or history are saved.
				this.FilingInfo.ReadLogFile(this.FilingInfo.OutputDirectory+"log.tmp");
			}
			catch (Exception err)
			{
				Logger.WriteToLog(err, "Error reading messages file.");
				throw new UserFriendlyException("An error occurred reading the messages found during the creation of your electronic file.");
			}
			// ErrorCount is the total of all message lists in Errors.Messages, so lists of 2 and 3
			// give 5; it stays 0 when Errors is null.
			this.FilingInfo.ErrorCount=0;
			if (this.FilingInfo.Errors!=null)
			{
				foreach (ArrayList alist in this.FilingInfo.Errors.Messages.Values)
				{
					this.FilingInfo.ErrorCount+=alist.Count;
				}
			}

			//calculate and store the total number of employees for this submission here..blah!
			this.FilingInfo.TotalEmployees=CalculateTotalForPillBox(this.FilingInfo.OutputDirectory+"tot.tmp");

			//save information off for history usage
			try
			{
				// The whole FilingInfo is binary-serialized to fi.dat for history mode; a failure
				// is only logged and the build continues.
				BinaryFormatter bf=new BinaryFormatter();
				using (FileStream fs=new FileStream(this.FilingInfo.OutputDirectory+"fi.dat", FileMode.Create))
				{
					bf.Serialize(fs, this.FilingInfo);
				}
			}
			catch (Exception error)
			{
				Logger.WriteToLog(string.Format("Unable to save history information for: {0}.", this.FilingInfo.OutputDirectory), 
					error);
			}

			//compress the raw xml file for history usage
			if (this.FilingInfo.SaveInputXML && File.Exists(this.FilingInfo.InputXML))
			{
				try
				{
					// Compresses the input XML to xml.tmp in the output directory; a failure is
					// only logged.
					if (this.FilingInfo.SaveInputXML)
						Syvetix.GSUtils.Crypto.Compress(this.FilingInfo.InputXML, this.FilingInfo.OutputDirectory+"xml.tmp");
				}
				catch (Exception err)
				{
					Logger.WriteToLog(err, "Error compressing out.xml file for history mode.");
				}
			}

			// Must run last, since it reads the ErrorCount and TotalEmployees values set above.
			VoyeurThisSubmission();

			return;
		}

        /// <summary>
        /// Reads tot.tmp, an XML file whose elements carry Name and Value attributes, and returns
        /// an employee count. It returns 0 if the file is missing or nothing matches. Names are
        /// compared after getTotalName strips a leading parenthesized prefix, using uppercase
        /// substring tests.
        /// </summary>
        private int CalculateTotalForPillBox(string totalsFile)
		{
			if (!File.Exists(totalsFile))
				return 0;
			
			int employees=0;
			XmlTextReader xtr=new XmlTextReader(totalsFile);
			// With XmlResolver set to null, the reader resolves no external DTDs or entities.
			xtr.XmlResolver=null;

			// For 94X filings only Total Employers rows count; every other tax type uses the rules
			// in the first branch.
			bool sixnineFour=this.FilingInfo.TaxType.ToUpper()=="94X";
			bool hasVendors=false;

			while (xtr.Read())
			{
				if (xtr.NodeType==XmlNodeType.Element)
				{
					string name=xtr.GetAttribute("Name");
					string val=xtr.GetAttribute("Value");
					if (name!=null && val!=null && name.Trim()!=string.Empty && val.Trim()!=string.Empty)
					{
						string colname=getTotalName(name);

						int emps=0;
						if (!sixnineFour)
						{
							// Total Vendors and Total Employees rows are checked first. If the raw
							// Name begins with "(", the value is added and scanning continues;
							// otherwise the value replaces the count and reading stops. For
							// example, "(1) Total Employees"=3 and "(2) Total Employees"=4 give 7,
							// and a later plain "Total Employees"=10 makes it 10.
							if (colname.Trim().ToUpper().IndexOf("TOTAL VENDORS")>-1 || colname.Trim().ToUpper().IndexOf("TOTAL EMPLOYEES")>-1)
							{
								//if we still don't have a count of employees
								try
								{
									// An unparsable value leaves emps at 0 instead of failing.
									emps=int.Parse(val.Trim());
								}
								catch {}
								hasVendors=true;
							
								//if the name starts with a paren, they're additive
								if (name.Trim().StartsWith("("))
								{
									employees+=emps;
									continue;
								}
								employees=emps;
								break;
							}

							//for magneticdllent, and only if we didn't see total vendors
							if (colname.Trim().ToUpper().IndexOf("TOTAL EMPLOYERS")>-1 && !hasVendors)
							{
								//if we still don't have a count of employees
								try
								{
									emps=int.Parse(val.Trim());
								}
								catch {}
								// The first Total Employers row sets the count and ends reading,
								// but only when no vendor or employee total came before it.
								employees=emps;
								break;
							}

							//if efp_t4
							if (colname.Trim().ToUpper().IndexOf("TOTAL T4")>-1)
							{
								try
								{
									emps=int.Parse(val.Trim());
								}
								catch {}
								// A Total T4 row, like a Total RL1 row below, sets the count and
								// ends reading.
								employees=emps;
								break;
							}

							//if efp_rl1
							if (colname.Trim().ToUpper().IndexOf("TOTAL RL1")>-1)
							{
								try
								{
									emps=int.Parse(val.Trim());
								}
								catch {}
								employees=emps;
								break;
							}
						}
						else
						{
							//94x
							if (colname.Trim().ToUpper().IndexOf("TOTAL EMPLOYERS")>-1)
							{
								// For 94X every Total Employers row overwrites the count, so the
								// last one wins and reading never stops early. A non-numeric value
								// here throws a FormatException out of Build.
								employees=int.Parse(val.Trim());
							}
						}
					}
				}
			}
			// Close also runs after a break, since break only leaves the read loop.
			xtr.Close();

			return employees;
		}

        /// <summary>
        /// Gathers a summary of the finished submission into VoyeurInformation and sends it with
        /// FederalConfiguration3. The summary covers success, employee total, spec, registration
        /// data, OS version, RAM, and the .NET and program versions. Errors in either step are only
        /// logged, so this never fails the build; if gathering throws part way, whatever was filled
        /// in is still sent.
        /// </summary>
        private void VoyeurThisSubmission()
		{
			GSClientSecurityCommon.GSSecureService.VoyeurInformation vi=null;
			// dotnet[0] holds the highest .NET policy version name and dotnet[1] the executable's
			// version.
			string[] dotnet=new string[2];
			try
			{
				vi=new GSClientSecurityCommon.GSSecureService.VoyeurInformation();
				
				//success
				vi.Succeeded=(this.FilingInfo.ErrorCount==0);

				//total employees
				vi.TotalEmployees=this.FilingInfo.TotalEmployees;

				//from advanced mode
				vi.FromAdvancedMode=this.FilingInfo.AdvancedMode;

				//is 94x
				vi.Is94x=(this.FilingInfo.TaxType!=null && this.FilingInfo.TaxType.Trim().ToUpper()=="94X");

				//from GSC
				vi.FromGSC=true;

				//online
				vi.Online=true;

				//reporting date
				vi.ReportingDate=this.FilingInfo.RepDate;

				//specid
				vi.SpecID=this.FilingInfo.SelectedEFileOption.SpecID;

				//actual company name
				vi.ActualCompanyName=this.FilingInfo.ActualCompanyName;

				//registration stuff
				if (this.FilingInfo.RegistrationInfo!=null)
				{
					// Registration fields are copied only when RegistrationInfo exists;
					// AccountingPackageID also needs AccountingPackage.
					vi.TheirID=this.FilingInfo.RegistrationInfo.TheirID;
					vi.CompanyName=this.FilingInfo.RegistrationInfo.CompanyName;
					if (this.FilingInfo.RegistrationInfo.AccountingPackage!=null)
					{
						vi.AccountingPackageID=this.FilingInfo.RegistrationInfo.AccountingPackage.ID;
					}
				}

				//client OS
				vi.OperatingSystem=Environment.OSVersion.Version.ToString();

				//client RAM
				MemoryStatus memorystatus=new MemoryStatus();
				// The Win32 call fills the struct. totalPhys is then divided by 1,024,000, so
				// 2,048,000,000 bytes reports as 2000.
				GlobalMemoryStatus(ref memorystatus);
				vi.TotalRAM=(int) (memorystatus.totalPhys/1024000);

				//is from merged
				vi.FromMerged=(this.FilingInfo.EditFile!=null && File.Exists(this.FilingInfo.EditFile));

				//.net framework
				dotnet[0]="";
				// Picks the greatest subkey name starting with "v" by string comparison, so v1.1
				// and v2.0 give v2.0. It stays empty if the key or such subkeys are absent.
				Microsoft.Win32.RegistryKey regkey=Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\.NETFramework\\Policy");
				if (regkey!=null)
				{
					foreach (string name in regkey.GetSubKeyNames())
					{
						if (name.Length>0 && name[0]=='v' && dotnet[0].CompareTo(name)==-1)
							dotnet[0]=name;
					}
				}

				//fall back to the registration key from the registration info
				if (string.IsNullOrEmpty(vi.RegistrationKey))
				{
					// Fills RegistrationKey from RegistrationInfo when the summary has none yet.
					vi.RegistrationKey=this.FilingInfo.RegistrationInfo.RegistrationKey;
				}

				//current GSC version
				FileVersionInfo currentver=FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
				// Major.minor.build of the running executable, for example 3.2.145.
				dotnet[1]=currentver.FileMajorPart.ToString()+"."+currentver.FileMinorPart.ToString()+"."+currentver.FileBuildPart.ToString();
			}
			catch (Exception err)
			{
				Logger.WriteToLog(err, "Error getting information for Federal Configuration.");
			}
			//try real hard to tell them about the submission
			try
			{
                // Sent even when gathering failed above; a failure here is logged and swallowed.
                GSSubmitterUtils.GSService.FederalConfiguration3("SERVICE_KEY_PLACEHOLDER", vi, dotnet);
			}
			catch (Exception err)
			{
				Logger.WriteToLog(err, "Unable to store Federal Configuration information.");
			}

			return;
		}

		/// <summary>
		/// Gets a merged data file, lets the user edit it in the modal Editor, then re-totals and
		/// extracts it into log.tmp and returns the Extract result. With useEditFile the existing
		/// EditFile is edited directly; otherwise the input XML is first merged into merged.mgd in
		/// the output directory. Every failure is logged and rethrown wrapped in an Exception.
		/// </summary>
		private string produceFromAdvancedMode(bool useEditFile)
		{
			string infile=useEditFile ? this.FilingInfo.EditFile : this.FilingInfo.OutputDirectory+"merged.mgd";
			Editor editor=null;
			if (!useEditFile)
			{
				//merge the data
				try
				{
					// ProduceMerged writes a file of its own naming and reports progress through
					// IntDllFeedback. That file is copied to merged.mgd and then deleted, and a
					// failed delete is ignored. File.Copy does not overwrite, so an existing
					// merged.mgd makes this step fail.
					string mergedfilename=this.intdll.ProduceMerged("LICENSE_KEY_PLACEHOLDER", "Sample Software, Inc.", 
						this.FilingInfo.InputXML, this.FilingInfo.OutputDirectory, this.FilingInfo.SelectedEFileOption.SpecID, 
						new SyveTix.ProgressDelegate(this.IntDllFeedback), null);
					File.Copy(mergedfilename, infile);
					try
					{
						File.Delete(mergedfilename);
					}
					catch { }
				}
				catch (Exception error)
				{
					Logger.WriteToLog(error, "Error writing out merged file for advanced mode.");
					throw new Exception("An error occurred creating the necessary temporary files in order to allow you to edit your data.", error);
				}
			}

			//send it off to advanced mode
			try
			{
				// The editor is given retotalDelegate so it can re-total the file itself.
				editor=new Editor(infile, this.FilingInfo.RegistrationInfo.RegistrationKey, this.FilingInfo.RegistrationInfo.CompanyName,
					new TotalDelegate(this.retotalDelegate), System.Drawing.Color.LemonChiffon, System.Drawing.Color.PowderBlue, 
					System.Drawing.SystemColors.Control, System.Drawing.Color.Black);
				editor.ShowDialog();
			}
			catch (System.Runtime.InteropServices.COMException error)
			{
				//if it is the "not registered" error, try to manually register it
				if (error.Message.ToUpper().IndexOf("NOT REGISTERED")!=-1)
				{
					// A COM "not registered" error is handled by silently registering msflxgrd.ocx
					// with regsvr32 and retrying once. The OCX is taken from the core path if it
					// is there, otherwise from the system directory.
					try
					{
						string location=GeneralProperties.GSCCorePath;
						if (location!=null && !location.Trim().EndsWith("\\"))
							location=location.Trim()+"\\";

						ProcessStartInfo psi=new ProcessStartInfo("regsvr32", "/s msflxgrd.ocx");
						psi.WorkingDirectory=File.Exists(location+"msflxgrd.ocx") ? location : 
							File.Exists(Environment.SystemDirectory+@"\msflxgrd.ocx") ? Environment.SystemDirectory : null;
						// When the OCX is in neither place, the exception thrown here reaches the
						// catch below, which rethrows the original COM error.
						if (psi.WorkingDirectory==null)
							throw new Exception("Unable to register the file msflxgrd.ocx.  The file could not be found.");
						Process.Start(psi).WaitForExit();
					}
					catch (Exception err)
					{
						//giving up, just throw what we got
						Logger.WriteToLog("Could not manually register OCX.", err);
						throw error;
					}

					//if we got this far, try again
					try
					{
						// If the constructor succeeded and only ShowDialog failed, the same editor
						// instance is shown again.
						if (editor==null)
							editor=new Editor(infile, this.FilingInfo.RegistrationInfo.RegistrationKey, this.FilingInfo.RegistrationInfo.CompanyName,
								new TotalDelegate(this.retotalDelegate), System.Drawing.Color.LemonChiffon, System.Drawing.Color.PowderBlue, 
								System.Drawing.SystemColors.Control, System.Drawing.Color.Black);
						editor.ShowDialog();
					}
					catch (Exception error2)
					{
						//giving up, just throw what we got
						Logger.WriteToLog(error2, "Error using the Advanced Mode Editor after registering OCX.");
						throw new Exception("An error occurred while using the Advanced Mode Editor.", error2);
					}
				}
				else
				{
					Logger.WriteToLog(error, "Error using the Advanced Mode Editor.");
					throw new Exception("An error occurred while using the Advanced Mode Editor.", error);
				}
			}
			catch (Exception error)
			{
				// Exceptions thrown inside the COMException handler above are not caught by this
				// sibling clause; it handles only non-COM failures from the editor.
				Logger.WriteToLog(error, "Error using the Advanced Mode Editor.");
				throw new Exception("An error occurred while using the Advanced Mode Editor.", error);
			}
			
			//re-total the edited data
			try
			{
				//decrypt the file
				try
				{
					// Decrypts the edited file to a .retotal copy; a decryption failure is only
					// logged.
					Syvetix.GSUtils.Crypto.Decrypt64(infile, "LICENSE_KEY_PLACEHOLDER", infile+".retotal");
				}
				catch (Exception err) 
				{
					Logger.WriteToLog(err, "Trouble decrypting advanced mode file.");
				}
				//send in the decrypted file
				this.retotalDelegate(infile+".retotal", "Sample Software, Inc.", "LICENSE_KEY_PLACEHOLDER");
				// retotalDelegate has rewritten the .retotal file in place; it is re-encrypted in
				// memory, and Extract writes its messages to log.tmp in the output directory.
				byte[] contents=Crypto.Encrypt64(infile+".retotal", "LICENSE_KEY_PLACEHOLDER");
				string totalslog=((SyveTix.IMagNet)this.intdll).Extract(contents, this.FilingInfo.RegistrationInfo.CompanyName, "LICENSE_KEY_PLACEHOLDER", this.FilingInfo.OutputDirectory,
					"log.tmp", new SyveTix.ProgressDelegate(this.IntDllFeedback));
				return totalslog;
			}
			catch (Exception error)
			{
				Logger.WriteToLog(error, "Error re-totaling data from Advanced Mode.");
				throw new Exception("An error occurred re-totaling edits made using the Advanced Mode Editor.", error);
			}
		}

		/// <summary>
		/// Re-totals a plaintext merged file in place. It reads the whole file into memory and runs
		/// ReTotal with the registered company name, retrying with the passed company and key if
		/// that fails. The result overwrites the file, and each stage wraps its failure in an
		/// Exception with a user-facing message.
		/// </summary>
		private void retotalDelegate(string filename, string company, string regkey)
		{
            byte[] contents = null;
			//read in merged file		//##warn:there are 1.5gig merged files
			try
			{
				using (FileStream fso=new FileStream(filename, FileMode.Open))
				{
					contents=new byte[fso.Length];
					fso.Read(contents, 0, (int)fso.Length);
				}
			}
			catch (Exception error)
			{
				Logger.WriteToLog(error, "Error reading merged file from Advanced Mode.");
				throw new Exception("An error occurred reading the temporary files necessary to allow you to edit your data.", error);
			}

            try
            {
                contents = ((SyveTix.IMagNet)this.intdll).ReTotal(contents, this.FilingInfo.RegistrationInfo.CompanyName, "LICENSE_KEY_PLACEHOLDER", this.FilingInfo.OutputDirectory);
            }
            catch (Exception error)
            {
                Logger.WriteToLog("Advanced mode had a error retotalling; going to try with other company info.", error);

                //try again with company info
                try
                {
                    // The retry uses the same bytes read from disk, with the caller's company and
                    // key instead of the registered company name.
                    contents = ((SyveTix.IMagNet)this.intdll).ReTotal(contents, company, regkey, this.FilingInfo.OutputDirectory);
                }
                catch (Exception error2)
                {
                    Logger.WriteToLog(error2, "Error re-totaling data from Advanced Mode.");
                    throw new Exception("An error occurred re-totaling edits made using the Advanced Mode Editor.", error);
                }
            }

			//write it out
			try
			{
                // FileMode.Create truncates the file, so the re-totaled bytes completely replace
                // the old contents.
                using (FileStream fso = new FileStream(filename, FileMode.Create))
                {
                    fso.Write(contents, 0, contents.Length);
                }
			}
			catch (Exception error)
			{
				Logger.WriteToLog(error, "Error saving updated merged file from the Advanced Mode Editor.");
				throw new Exception("An error occurred saving the current user edits to disk.", error);
			}

            return;
		}

		/// <summary>
		/// Parses transmittal.html beside the output file into TransmittalFormInfos, always
		/// starting from a new empty list, which stays empty if the file is missing. A line
		/// starting "&lt;i&gt;&lt;u&gt;" stores the previous entry and starts a new one, named by
		/// the line with its tags stripped. The next line starting "&lt;br&gt;" becomes that
		/// entry's description, and reading stops at the "&lt;h3&gt;Transmittal Information"
		/// heading.
		/// </summary>
		public static void FillTransmittalInfos(FilingInfo fi)
		{
			string transmittalFormPath=Path.GetDirectoryName(fi.OutputFileName)+"\\transmittal.html";
			fi.TransmittalFormInfos=new ArrayList();
			if (File.Exists(transmittalFormPath))
			{
				using (StreamReader sr = new StreamReader(transmittalFormPath))
				{
					string line = null;
					TransmittalFormInfo transinfo=null;
					while ((line = sr.ReadLine()) != null) 
					{
						line=line.Trim();
						if (line.Trim().StartsWith("<i><u>"))
						{
							if (transinfo!=null)
							{
								fi.TransmittalFormInfos.Add(transinfo);
								transinfo=null;
							}
							transinfo=new TransmittalFormInfo();
							//name
							transinfo.Name=line.Replace("<i>", "").Replace("<u>", "").Replace("</i>", "").Replace("</u>", "").Replace("<br>", "");
						}
						if (transinfo!=null && transinfo.Description==null && line.Trim().StartsWith("<br>"))
						{
							//description
							transinfo.Description=line.Replace("<br>", "");
						}
						// Link is the text inside the first pair of double quotes, and LinkName is
						// the text between the first ">" and the next "<". For example, <a
						// href="w3.pdf">W-3</a> gives Link w3.pdf and LinkName W-3. Further links
						// for the same entry are appended after "~".
						if (transinfo!=null && line.ToLower().IndexOf("<a href")!=-1)
						{
							string link=string.Empty;
							string linkname=string.Empty;
							int link1=line.IndexOf(@"""");
							int length1= link1<0 || link1 == line.Length ? 0 : line.IndexOf(@"""", link1+1)-1-link1;
							int link2=line.IndexOf(">");
							int length2=link2<0 || link2==line.Length ? 0 : line.IndexOf("<", link2+1)-1-link2;
							// Without any ">" on the line, the link text also serves as its name.
							if (link2==-1)
							{
								link=line.Substring(link1+1, length1);
								linkname=link;
							}
							else
							{
								link=line.Substring(link1+1, length1).Trim();
								linkname=line.Substring(link2+1, length2).Trim();
							}
							if (string.IsNullOrEmpty(transinfo.Link))
							{
								transinfo.Link=link;
								transinfo.LinkName=linkname;
							}
							else
							{
								transinfo.Link+="~"+link;
								transinfo.LinkName+="~"+linkname;
							}
						}
						if (line.IndexOf("<h3>Transmittal Information")!=-1)
							break;
					}

					// The last entry is stored after the loop, because no later "<i><u>" line
					// triggers it.
					if (transinfo!=null)
						fi.TransmittalFormInfos.Add(transinfo);
				}
			}

			return;
		}

		public static void FillMediaLabel(FilingInfo fi)
		{
			// Only builds the path to label.tmp beside the output file; it does not check that the
			// file exists.
			fi.MediaLabelPath=Path.GetDirectoryName(fi.OutputFileName)+"\\label.tmp";
			Syvetix.GSUtils.Logger.WriteToLog("OutputFileName:" + fi.OutputFileName);
			return;
		}

		/// <summary>
		/// Strips a leading parenthesized prefix, so "(A)  Total Employees" gives "Total
		/// Employees". Text without a prefix is returned trimmed, and null or blank input gives
		/// null.
		/// </summary>
		private string getTotalName(string text)
		{
			if (text==null || text.Trim()==string.Empty)
				return null;

			Match match=Regex.Match(text.Trim(), @"^\(.*?\)\s*?(?<var>.*?)$", RegexOptions.IgnoreCase);
			if (match.Success)
			{
				return match.Groups["var"].Value.Trim();
			}
			else
				return text.Trim();
		}
		#endregion

		/// <summary>
		/// Win32 GlobalMemoryStatus, which VoyeurThisSubmission uses to read total physical memory.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint="GlobalMemoryStatus")]
		private static extern void GlobalMemoryStatus(ref MemoryStatus status);
	}
}
