/*
 * Supplies the pages of a submission wizard and hands each page request to the ISubmitter chosen
 * for the run. Three constructors set up three modes. The FilingInfo one creates an instance of
 * every matching ISubmitter type in the executing assembly. The AtlasEFiling one registers a fixed
 * diskette, FIRE and PTSEngine submitter and fills the shared state. The field-only one sets
 * newSubmitter so a PTSEngineSubmitter is built lazily. When GetNext reaches the selecting page,
 * it picks the submitter, copies the gathered values into that submitter's own state object and
 * registers it with SetState. It then forwards the page id to that submitter. The two status
 * methods read flags that only a PTSEngineSubmitterWizardState carries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using Syvetix.GSUtils;
using Syvetix.Registration;
using Syvetix.Diskette;
using Syvetix.Submitter.FireSubmitter;
using Syvetix.WizardPages;
using Syvetix.WizardControl;
using Syvetix.WizardControl.WizardFactories;

namespace Syvetix.StandAloneFiler
{
	public class SubmitterWizardFactory : DefaultWizardFactory
	{
		/// <summary>
		/// The state currently in use. It starts as the state given to the base constructor and is
		/// replaced by the submitter's own state once one is chosen, so the status methods see the
		/// latest one.
		/// </summary>
		private SubmitterWizardState submitterWizardState;
		/// <summary>
		/// Candidates scanned in list order at VIEWFILINGINFO. Only the first two constructors fill
		/// it; in the third it stays null.
		/// </summary>
		private List<ISubmitter> submitters;
		/// <summary>
		/// These public fields are set only by the third constructor. GetFirst copies them into a
		/// PTSEngineSubmitterWizardState, and GetNext passes them to the PTSEngineSubmitter it
		/// creates.
		/// </summary>
		public string type = "";
		public string jur = "";
		public string datadir = "";
		public bool newSubmitter;
		public RegistrationInfo ri;
		public DateTime repDate; 
		public string submissionType="";
		public int atlasID = -1;
		public string returnName = "";
		public string agencyName = "";

		/// <summary>
		/// Creates one submitter per matching type in the executing assembly using its
		/// parameterless constructor. If any creation fails, the failure is logged with the type
		/// being created and rethrown as a UserFriendlyException, so no partly filled list is used.
		/// </summary>
		public SubmitterWizardFactory(FilingInfo fi,RegistrationInfo ri) : base(new SubmitterWizardState())
		{
			this.submitters = new List<ISubmitter>();

			// we now will dynamically load all known submitter modules into the submitters 
			// list.
			string typeName = string.Empty;
			try
			{

				foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
				{
					typeName = type.FullName;
					// The name test is a substring test on the full name, so a namespace
					// containing Submitter also qualifies. The interface lookup ignores case, and
					// PTSEngine types are left out here.
					if ((type.FullName.IndexOf("Submitter") != -1) &&
						(type.GetInterface(typeof(ISubmitter).FullName, true) != null) &&
						(type.FullName.Contains("PTSEngine") == false))
					{
						// this type supports the ISubmitter interface.
						this.submitters.Add((ISubmitter)Activator.CreateInstance(type));
					}
				}
			}
            // the submitters could not be loaded. Log the error and report it to the user.
            catch (Exception ex)
			{
				string msg = "Error while trying to capture all available submitters.  Failed Creating Instance " + typeName + ".\r\n";
				// Activator.CreateInstance wraps an exception thrown by the created type's
				// constructor as InnerException, which is why its Data entries are what gets
				// logged.
				if (ex.InnerException != null)
				{
					foreach(var key in ex.InnerException.Data.Keys)
	                {
						msg += $"\tError Data Key: {key.ToString()} Value: {ex.InnerException.Data[key].ToString()}\r\n";
	                }
				}
				Logger.WriteToLog(ex, msg);

				throw new UserFriendlyException("The " +GeneralProperties.GlobalThemeInfo.ProductName + " was unable to load any modules capable of submitting your electronic file.  Please contact " + GeneralProperties.GlobalThemeInfo.SupportName + " for assistance.");
			}

			// initialize the submitter wizard state with all of the information that we know from
			// the filing information
			this.submitterWizardState = (SubmitterWizardState)this.GetState();
			this.submitterWizardState.FilingInfo = fi;
			this.submitterWizardState.RegistrationInfo = ri;
		}

		/// <summary>
		/// The three submitters are added in a fixed order. That order matters, because
		/// VIEWFILINGINFO takes the first one whose IsSupported accepts the selected option.
		/// </summary>
		public SubmitterWizardFactory(AtlasEFiling eFiling, RegistrationInfo regInfo, string outputDirectory, string filePath, string totalsHtmlFilePath, string errorsHtmlFilePath, string mediaLabelPath, EFileOption[] eFileOptions, int totalEmployees, List<TransmittalFormInfo> transmittalFormInfos) :base(new SubmitterWizardState())
		{
			this.submitters = new List<ISubmitter>();

			// The Submitters that we need are the Diskette Submitter
			//                                 The Fire Submitter and 
			//                                 The PTSEngine Submitter.

			PTSEngineSubmitter pts = new PTSEngineSubmitter(eFiling.Type, eFiling.Jurisdiction,eFiling.ReportingPeriodEndDate,regInfo, outputDirectory, eFiling.SubmissionType.ToString(), eFiling.AtlasID, eFiling.ReturnName, eFiling.AgencyName);
			this.submitters.Add(new DisketteSubmitter());
			this.submitters.Add(new FireSubmitter());
			this.submitters.Add(pts);
			this.submitterWizardState = (SubmitterWizardState)this.GetState();
			this.submitterWizardState.RegistrationInfo = regInfo;
			this.submitterWizardState.OutputDirectory = outputDirectory;
			this.submitterWizardState.FilePath = filePath;
			this.submitterWizardState.TotalsHtmlFilePath = totalsHtmlFilePath;
			this.submitterWizardState.ErrorsHtmlFilePath = errorsHtmlFilePath;
			// Only a non-empty array is stored, and its first entry becomes the default selection.
			// With null or an empty array, SelectedEFileOption keeps its default.
			if (eFileOptions != null && eFileOptions.Length > 0)
			{
				this.submitterWizardState.SelectedEFileOption = eFileOptions[0];
				this.submitterWizardState.EFileOptions = eFileOptions;
			}
			this.submitterWizardState.MediaLabelPath = mediaLabelPath;
			this.submitterWizardState.CrmJurisdiction = eFiling.CrmJurisdiction;
			this.submitterWizardState.CrmTaxType = eFiling.CrmMagMediaType;
			this.submitterWizardState.CrmSubType = eFiling.CrmSubType;
			this.submitterWizardState.TotalEmployees = totalEmployees;
			this.submitterWizardState.TransmittalFormInfos = transmittalFormInfos;
			this.submitterWizardState.AtlasID = eFiling.AtlasID;
			this.submitterWizardState.SubmissionType = eFiling.SubmissionType.ToString();
			this.submitterWizardState.Jurisdiction = eFiling.Jurisdiction;
			this.submitterWizardState.Type = eFiling.Type;
			this.submitterWizardState.HasSpec = eFiling.HasSpec;
			this.submitterWizardState.AtlasEFiling = eFiling;
		}

		/// <summary>
		/// The submitter chosen for this run. Once set, it is reused for every later page and never
		/// chosen again.
		/// </summary>
		private ISubmitter isub = null;
		/// <summary>
		/// Only records the arguments and sets newSubmitter; no submitter is created here.
		/// </summary>
		public SubmitterWizardFactory(string type, string jur, string datadir, RegistrationInfo ri, DateTime repDate, 
										string submissionType, int atlasID, string returnName, string agencyName) : base(new SubmitterWizardState())
		{
			this.newSubmitter = true;
			this.type = type;
			this.jur = jur;
			this.datadir = datadir;
			this.ri = ri;
			this.repDate = repDate;
			this.submissionType = submissionType;
			this.atlasID = atlasID;
			this.returnName = returnName;
			this.agencyName = agencyName;
		}

		/// <summary>
		/// In the new-submitter mode, builds a fresh PTSEngineSubmitterWizardState from the stored
		/// fields and registers it. atlasID is stored as text, so the default -1 becomes "-1".
		/// Otherwise it starts at ViewFilingInfo, whose id is what makes GetNext choose a
		/// submitter.
		/// </summary>
		public override WizardPage GetFirst()
		{
			if(this.newSubmitter)
			{
				PTSEngineSubmitterWizardState state = new PTSEngineSubmitterWizardState();
				state.type = type;
				state.jur = jur;
				state.dataDir = datadir;
				state.RegistrationInfo = ri;
				state.repDate = repDate;
				state.submissiontype = submissionType;
				state.atlasEFileID = atlasID.ToString();
				state.returnName = returnName;
				state.agencyName = agencyName;
				SetState(state);
				this.submitterWizardState = state;
				return (new InstructionsWithSubmit(state));
			}
			else
			{
				return(new ViewFilingInfo());
			}
		}

		/// <summary>
		/// True only when the current state is a PTSEngineSubmitterWizardState with filingComplete
		/// set; any other kind of state gives false.
		/// </summary>
		public bool GetSubmissionStatus()
		{
			if (this.submitterWizardState is PTSEngineSubmitterWizardState && (this.submitterWizardState as PTSEngineSubmitterWizardState).filingComplete)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Same pattern as GetSubmissionStatus, reading clickedFinish instead.
		/// </summary>
		public bool GetClickedFinishedStatus()
		{
			if (this.submitterWizardState is PTSEngineSubmitterWizardState && (this.submitterWizardState as PTSEngineSubmitterWizardState).clickedFinish)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Every exception inside, including the UserFriendlyException thrown when no submitter is
		/// found, lands in the final catch. There it is logged and shown as a generic message, so
		/// callers receive null, not an exception.
		/// </summary>
		public override WizardPage GetNext(string id)
		{
			try
			{
				// There may someday be some generic pages to use, but for now we just call
				// the GetNext on the relevant Filer.
				if (id == null || id.Trim() == string.Empty)
				{
					// A null or blank id shows an error and returns null.
					MessageBox.Show("Unable to display the next page of the Submission Wizard because a valid PageID was not specified.  The wizard will now exit.","Error Display Next Page",MessageBoxButtons.OK,MessageBoxIcon.Error);
					return null;
				}
				// Ids are compared trimmed and upper-cased, so " instructionsWithSubmit " also
				// matches here and in the switch below.
				if(this.newSubmitter && (id.Trim().ToUpper() == "INSTRUCTIONSWITHSUBMIT"))
				{
					// make sure that we have the ISubmitter before we take its state.
					if(this.isub == null)
					{
						try
						{
                            // A constructor failure is only logged and leaves isub null; the check
                            // below then turns that into a UserFriendlyException.
                            this.isub = new PTSEngineSubmitter(type, jur, repDate, ri, datadir, submissionType, atlasID, returnName, agencyName);
						}
						catch(Exception ex)
						{
							Logger.WriteToLog(ex,"Error checking submitters to see if they support my efileoption.");
						}
						if(this.isub == null)
						{
							throw new UserFriendlyException("The " + GeneralProperties.GlobalThemeInfo.ProductName + " was unable to find a module capable of submitting your electronic file.  Please contact " + GeneralProperties.GlobalThemeInfo.SupportName + " for assistance.");
						}
					}

					// Now that we have the ISubmitter, take the state that our ISubmitter
					// expects and set it.
					
					PTSEngineSubmitterWizardState state = (PTSEngineSubmitterWizardState) this.isub.GetState();
					// Replaces the state GetFirst registered with the submitter's own. If the
					// submitter returns another kind of state, the cast throws and the outer catch
					// handles it.
					SetState(state);
					this.submitterWizardState = state;
				}
				// Only VIEWFILINGINFO and CHECKSTATUS are handled here. Every other id,
				// INSTRUCTIONSWITHSUBMIT included, falls through to the chosen submitter's
				// GetNext.
				switch(id.Trim().ToUpper())
				{
					case "VIEWFILINGINFO":
					{
						// The first submitter whose IsSupported accepts the selected option wins.
						// An exception from IsSupported stops the scan and is logged, and an empty
						// result becomes a UserFriendlyException.
						if(this.isub == null)
						{
							try
							{
								foreach(ISubmitter sub in this.submitters)
								{
									if(sub.IsSupported(this.submitterWizardState.SelectedEFileOption))
									{
										Logger.WriteToLog("Using Special Submitter:" + sub.ToString());
										this.isub  = sub;
										break;
									}
								}
							}
							catch(Exception ex)
							{
								Logger.WriteToLog(ex,"Error checking submitters to see if they support my efileoption.");
							}
							if(this.isub == null)
							{
								throw new UserFriendlyException("The " + GeneralProperties.GlobalThemeInfo.ProductName + " was unable to find a module capable of submitting your electronic file.  Please contact " + GeneralProperties.GlobalThemeInfo.SupportName + " for assistance.");
							}
						}

						// Now that we have the ISubmitter, convert our SubmitterWizardState object
						// to the type of state that our ISubmitter would expect, set the state and
						// return the appropriate wizard page. 
						SubmitterWizardState state = (SubmitterWizardState) this.isub.GetState();
						// copy the values that were passed in.
						state.FilingInfo = this.submitterWizardState.FilingInfo;
						// Copies every gathered value onto the submitter's state. FilingInfo is
						// copied first, so the target's FilingInfo-backed getters already agree;
						// the other copies matter when FilingInfo is null.
						state.AtlasEFiling = this.submitterWizardState.AtlasEFiling;
						state.RegistrationInfo = this.submitterWizardState.RegistrationInfo;
						state.EFileOptions = this.submitterWizardState.EFileOptions;
						state.ErrorsHtmlFilePath = this.submitterWizardState.ErrorsHtmlFilePath;
						state.ExcelFilePath = this.submitterWizardState.ExcelFilePath;
						state.FilePath = this.submitterWizardState.FilePath;
						state.CrmJurisdiction = this.submitterWizardState.CrmJurisdiction;
						state.OutputDirectory = this.submitterWizardState.OutputDirectory;
						state.RegistrationInfo = this.submitterWizardState.RegistrationInfo;
						state.SelectedEFileOption = this.submitterWizardState.SelectedEFileOption;
						state.CrmSubType = this.submitterWizardState.CrmSubType;
						state.CrmTaxType = this.submitterWizardState.CrmTaxType;
						state.TotalEmployees = this.submitterWizardState.TotalEmployees;
						state.TotalsHtmlFilePath = this.submitterWizardState.TotalsHtmlFilePath;
						state.MediaLabelPath = this.submitterWizardState.MediaLabelPath;
						state.TransmittalFormInfos = this.submitterWizardState.TransmittalFormInfos;
						state.AtlasID = this.submitterWizardState.AtlasID;
						state.SubmissionType = this.submitterWizardState.SubmissionType;
						state.Jurisdiction = this.submitterWizardState.Jurisdiction;
						state.Type = this.submitterWizardState.Type;
						state.HasSpec = this.submitterWizardState.HasSpec;
						state.ReportingPeriodBeginDate = this.submitterWizardState.ReportingPeriodBeginDate;
						state.ReportingPeriodEndDate = this.submitterWizardState.ReportingPeriodEndDate;
						// Marks the state as having come through this factory.
						state.FromStandAloneFiler = true;

						// now call set state and return the new state.
						SetState(state);
						// Kept so that later calls and the status methods read the submitter's
						// state.
						this.submitterWizardState = state;
						break;
					}
					// Returns null without consulting the submitter, the same value returned for
					// an invalid id.
					case "CHECKSTATUS":
						return null;
				}
				// now get the next page from the submitter.
				return this.isub.GetNext(id);
			}
			catch(Exception ex)
			{
				// Log the Error and show the message box.
				Logger.WriteToLog(ex,"Error getting next page of Submitter.");
				// The user sees only a generic message with support contact details; the detail
				// goes to the log.
				MessageBox.Show("The Submission Wizard has encountered a problem.  Please, quit the wizard and try again.  If the problem persists contact "+ GeneralProperties.GlobalThemeInfo.SupportName + " at " + GeneralProperties.GlobalThemeInfo.SupportContact,"Error Getting Next Wizard Page",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				return null;
			}
		}
    }
}
