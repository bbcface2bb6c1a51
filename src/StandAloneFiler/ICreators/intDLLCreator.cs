/*
 * Builds electronic media files through the InternalDll component for every tax type except 94X,
 * Canada wage reporting and Pennsylvania or Ohio local W2s. In normal mode one ProduceMM call
 * turns the input XML into the output file. In advanced mode, produceFromAdvancedMode creates or
 * reuses a merged file, opens the grid editor on it, decrypts it if needed, retotals it through
 * retotalDelegate and extracts the final file. Build stores the filing and the progress delegate
 * in fields that these helpers and IntDllFeedback read, so it must set them first.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

using Syvetix.GSUtils;

using SyveTix;

namespace Syvetix.StandAloneFiler.ICreators
{
    public class intDLLCreator : ICreator
    {
        /// <summary>
        /// The 94X test trims and upper-cases the tax type, so " 94x " is refused too; the other
        /// tests are exact.
        /// </summary>
        public bool ClaimResponsibility(FilingInfo fiToBuild)
        {
            if (fiToBuild.TaxType == "LocalW2")
            {
                if (fiToBuild.JurisdictionAbbr.StartsWith("US-PA-"))
                    return false;
				if (fiToBuild.JurisdictionAbbr.StartsWith("US-OH-"))
					return false;
            }

            if (fiToBuild.TaxType == "CanadaWageReporting")
            {
                return false;
            }

            return (fiToBuild.TaxType.Trim().ToUpper() != "94X");
        }

        FilingInfo fiToBuild;
        FilingInfoDelegate senditback;

        /// <summary>
        /// Static, but every constructor replaces it, so all instances share the component made by
        /// the most recent construction.
        /// </summary>
        static InternalDll intdll;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public intDLLCreator()
            : base()
        {
            intdll = new InternalDll();
        }

        /// <summary>
        /// Called by the system to produce a file.
        /// </summary>
        /// <param name="fi">Filing to build.</param>
        /// <param name="callback">Progress feedback.</param>
        /// <param name="OutputName">File to upload to agency.</param>
        public void Build(FilingInfo fi, FilingInfoDelegate callback, out string OutputName)
        {
            if (callback != null)
            {
                senditback = callback;
            }
            else
            {
                senditback = new FilingInfoDelegate(BogusFeedback);
            }
            fiToBuild = fi;
            // Code to handle producing a file in advanced mode from a history log
            bool useEditFile = fiToBuild.FromHistory && File.Exists(fiToBuild.EditFile);
            OutputName = null;
          
            if (fiToBuild.AdvancedMode)
            {
                try
                {
                    Logger.WriteToLog("Attempting to produce file from advanced mode to " + fiToBuild.OutputDirectory);
                    // produceFromAdvancedMode returns a bare file name, so the output directory is
                    // prefixed here.
                    OutputName = fiToBuild.OutputDirectory + produceFromAdvancedMode(useEditFile);
                }
                catch (Exception e)
                {
                    Logger.WriteToLog(e, "Error running Advanced Mode.");
                    throw new Syvetix.GSUtils.UserFriendlyException("An error occurred building your electronic file from Advanced Mode.", e);
                }
            }
            else
            {
                try
                {
					Logger.WriteToLog("Attempting to have intdll build normal file to " + fiToBuild.OutputDirectory);
					// Normal mode uses the first e-file option's SpecID, whereas advanced mode
					// uses SelectedEFileOption.
					fiToBuild.OutputFile = fiToBuild.OutputDirectory + ((IMagNet)intdll).ProduceMM("<REGISTRATION_KEY>", "FormsLite", fiToBuild.InputXML, fiToBuild.EFileOptions[0].SpecID, fiToBuild.OutputDirectory, "log.tmp", null);
					OutputName = fiToBuild.OutputFileName;
				}
                catch (Exception e)
                {
                    Syvetix.GSUtils.Logger.WriteToLog(e, "Error building magnetic media file for specid #"
                        + fiToBuild.EFileOptions[0].SpecID + ".");
                    throw new Syvetix.GSUtils.UserFriendlyException("An error occurred building your electronic file.", e);
                }
            }
        }

        /// <summary>
        /// Maps each phase's ticks onto its slice of a 0–100 bar: initializing 0–4, downloading
        /// 4–10, merging 10–40, calculations 40–65, extracting 65–95 and cleanup 95–100. Merging
        /// with 50 of 100 ticks reports 10 + 50*30/100 = 25. Unknown phases report nothing, and a
        /// total of zero throws DivideByZeroException from the integer division.
        /// </summary>
        private void IntDllFeedback(string phase, long ticks, long total)
        {
            switch (phase)
            {
                case "Initializing":
                    this.senditback((int)(ticks * 4 / total), 100);
                    break;

                case "Downloading":
                    this.senditback((int)(4 + ticks * 6 / total), 100);
                    break;

                case "Merging Data":
                    this.senditback((int)(10 + ticks * 30 / total), 100);
                    break;

                case "Performing Calculations on Data":
                    this.senditback((int)(40 + ticks * 25 / total), 100);
                    break;

                case "Extracting Data":
                    this.senditback((int)(65 + ticks * 30 / total), 100);
                    break;

                case "Cleaning Up":
                    this.senditback((int)(95 + ticks * 5 / total), 100);
                    break;
            }
        }


        /// <summary>
        /// No-op progress delegate used when Build gets no callback.
        /// </summary>
        private void BogusFeedback(int ticks, int total)
        {
        }
        
        /// <summary>
        /// Handle the mysterious Advanced Mode boogie, since that's how it will always now be referred.
        /// </summary>
        private string produceFromAdvancedMode(bool useEditFile)
        {
            // Without a reusable edit file, the merged data goes to merged.mgd in the output
            // directory.
            string mergedFile = useEditFile ? fiToBuild.EditFile : fiToBuild.OutputDirectory + "merged.mgd";
            if (!useEditFile)
            {
                try
				{
					string outputFileName = intdll.ProduceMerged("<ADVANCED_MODE_KEY>", "Example Vendor LLC", fiToBuild.InputXML, fiToBuild.OutputDirectory, fiToBuild.SelectedEFileOption.SpecID, IntDllFeedback, null);
					// File.Copy does not overwrite, so an existing merged.mgd makes this throw,
					// and the step fails with the wrapped exception below.
					File.Copy(outputFileName, mergedFile);
                    try
                    {
                        // Removes the intermediate file; a failed delete is ignored, since the
                        // copy already exists.
                        File.Delete(outputFileName);
                    }
                    catch
                    {
                    }
                }
                catch (Exception e)
                {

                    Logger.WriteToLog(e, "Error writing out merged file for advanced mode.");
                    throw new Exception("An error occurred creating the necessary temporary files in order to allow you to edit your data.", e);
                }
            }

            // Otherwise, simply don't bother to create a new file to edit.

            Editor edit = null;
            try
            {
                // The editor receives retotalDelegate as its TotalDelegate. ShowDialog blocks
                // until the user closes it.
                edit = new Editor(mergedFile, fiToBuild.RegistrationInfo.RegistrationKey, fiToBuild.RegistrationInfo.CompanyName, new TotalDelegate(retotalDelegate), Color.LemonChiffon, Color.PowderBlue, Color.FromKnownColor(KnownColor.Control), Color.Black);
                edit.ShowDialog();
            }
            catch (COMException e)
            {
                /*  To Handle: A user may be running without the mscomm32, a COM Component that MSFlexgrid uses. Previously the
                    the program did not have a prerequisite to verify that mscomm32.ocx was already installed on the user's computer,
                    which it needed. Now, the installer handles that situation.  
                */
                if (e.Message.ToUpper().IndexOf("NOT REGISTERED") != -1)
                {
                    try
                    {
                        //	Attempt to manually register this OCX to find a missing registration of this OCX.
                        //	To do this, we will ask where COM Object2 (msflxgrd.ocx)is. If not found, we use its registered path.
                        //	If found, we simply register at its current location.
                        string comobj2 = GeneralProperties.GSCCorePath;
                        // Adds a trailing backslash so the file name can be appended directly.
                        if (comobj2 != null && !comobj2.Trim().EndsWith("\\"))
                        {
                            comobj2 = comobj2.Trim() + "\\";
                        }
                        ProcessStartInfo startinfo = new ProcessStartInfo("regsvr32", "/s msflxgrd.ocx");

                        //	Ensure path is there and set it. If not found or null, can't load.
                        startinfo.WorkingDirectory = File.Exists(comobj2 + "msflxgrd.ocx") ? comobj2 : File.Exists(Environment.SystemDirectory + "\\msflxgrd.ocx") ? Environment.SystemDirectory : null;
                        if (startinfo.WorkingDirectory == null)
                        {
                            throw new Exception("Unable to register the file msflxgrd.ocx.  The file could not be found.");
                        }
                        // Waits for regsvr32, so the retry runs once registration has finished.
                        Process.Start(startinfo).WaitForExit();
                    }
                    catch(Exception exe)
                    {
                        Logger.WriteToLog("Could not manually register OCX.", exe);
                        // If registration fails, the original COM exception is rethrown rather
                        // than the registration error.
                        throw e;
                    }

                    try
                    {
                        // edit is still null when the constructor itself threw, so the editor is
                        // built again here.
                        if (edit == null)
                        {
                            edit = new Editor(mergedFile, fiToBuild.RegistrationInfo.RegistrationKey, fiToBuild.RegistrationInfo.CompanyName, new TotalDelegate(retotalDelegate), Color.LemonChiffon, Color.PowderBlue, Color.FromKnownColor(KnownColor.Control), Color.Black);
                        }
                        edit.ShowDialog();
                    }
                    catch (Exception ee)
                    {
                        Logger.WriteToLog(ee, "Error using the Advanced Mode Editor after registering OCX.");
                        throw new Exception("An error occurred while using the Advanced Mode Editor.", ee);
                    }
                }
                else
                {
                    Logger.WriteToLog(e, "Error using the Advanced Mode Editor.");
                    throw new Exception("An error occurred while using the Advanced Mode Editor.", e);
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e, "Error using the Advanced Mode Editor.");
                throw new Exception("An error occurred while using the Advanced Mode Editor.", e);
            }
            try
            {
                byte[] firstTwoBytes = new byte[2];
                using (FileStream fs = new FileStream(mergedFile, FileMode.Open))
                {
                    fs.Read(firstTwoBytes, 0, 2);
                }
                // A file whose first byte is not 0x3C is treated as encrypted: it is renamed with
                // an .enc suffix and decrypted back to the original name, and a decryption failure
                // is only logged. An empty file also leaves 0 in the first byte and takes this
                // path.
                if (firstTwoBytes[0] != 0x3C)
                {
                    File.Move(mergedFile, mergedFile + ".enc");
                    try
                    {
                        Crypto.Decrypt64(mergedFile + ".enc", "<ADVANCED_MODE_KEY>", mergedFile);
                        File.Delete(mergedFile + ".enc");
                    }
                    catch (Exception e)
                    {
                        Logger.WriteToLog(e, "Trouble decrypting advanced mode file.");
                    }
                }

                // Retotals the edited file before extraction, so the totals match the edits.
                retotalDelegate(mergedFile, "Example Vendor LLC", "<ADVANCED_MODE_KEY>");

                // Extract returns the output file name, which Build prefixes with the output
                // directory.
                return intdll.Extract(mergedFile, fiToBuild.RegistrationInfo.CompanyName, "<ADVANCED_MODE_KEY>", fiToBuild.OutputDirectory, "log.tmp", this.IntDllFeedback);
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e, "Error re-totaling data from Advanced Mode.");
                throw new Exception("An error occurred re-totaling edits made using the Advanced Mode Editor.", e);
            }
        }

        /// <summary>
        /// Retotal a potentially edited file.
        /// </summary>
        private void retotalDelegate(string filename, string company, string regkey)
        {

            byte[] data = null;
            try
            {
                using (FileStream fs = new FileStream(filename, FileMode.Open))
                {
                    data = new byte[fs.Length];
                    fs.Read(data, 0, (int)fs.Length);
                }
            }
            catch (Exception e)
            {
                Syvetix.GSUtils.Logger.WriteToLog(e, "Error reading merged file from Advanced Mode.");
                throw new Exception("An error occurred reading the temporary files necessary to allow you to edit your data.", e);
            }
            try
            {
                data = ((IMagNet)intdll).ReTotal(data, fiToBuild.RegistrationInfo.CompanyName, "<ADVANCED_MODE_KEY>", fiToBuild.OutputDirectory);
            }
            catch (Exception e)
            {
                Logger.WriteToLog("Advanced mode had a error retotalling; going to try with other company info.", e);
                try
                {
                    data = ((IMagNet)intdll).ReTotal(data, company, regkey, fiToBuild.OutputDirectory);
                }
                catch (Exception ex)
                {
                    Syvetix.GSUtils.Logger.WriteToLog(ex, "Error re-totaling data from Advanced Mode.");
                    throw new Exception("An error occurred re-totaling edits made using the Advanced Mode Editor.", e);
                }
            }

            try
            {
                using (FileStream fs = new FileStream(filename, FileMode.Create))
                {
                    fs.Write(data, 0, data.Length);
                }
            }
            catch (Exception e)
            {
                Syvetix.GSUtils.Logger.WriteToLog(e, "Error saving updated merged file from the Advanced Mode Editor.");
                throw new Exception("An error occurred saving the current user edits to disk.", e);
            }
        }

    }
}
