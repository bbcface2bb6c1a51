/*
 * Lets the user pick a drive and write the wizard's e-file onto it: a removable drive for diskette
 * or tape, or a recordable CD drive for CD. WizSetupPage must run first, because it reads the
 * shared DisketteSubmitterWizState, sets the media wording and fills the drive list, and for CD it
 * creates the burner that CDSave reuses. bSave_Click disables the wizard and hands off to
 * DisketteSave, which finishes before it returns, or to CDSave, which only starts a burn whose
 * progress and completion arrive through burner events. A successful save sets the flag that
 * WizLeavingPage checks before the user moves on.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Syvetix.WizardControl;

namespace Syvetix.Diskette
{
	public class SaveMedia : Syvetix.WizardControl.WizardPage
	{
		private System.Windows.Forms.Label labInstructions;
		private System.Windows.Forms.ComboBox cbDrives;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button bSave;
		private System.Windows.Forms.ProgressBar pbSaved;

		/// <summary>
		/// Set from State in WizSetupPage and cast again in bSave_Click; every other method reads
		/// it, so none of them can run before the page has been set up.
		/// </summary>
		DisketteSubmitterWizState disketteSubmitterWizardState;
		/// <summary>
		/// Stays true once set, because WizSetupPage does not reset it, so after one successful
		/// save the page can be left without the confirmation prompt.
		/// </summary>
		bool saved=false;

		/// <summary>
		/// Created only in GetAllCDDrives; CDSave and the burn event handlers use this same
		/// instance.
		/// </summary>
		private XPBurn.XPBurnCD burner;
		/// <summary>
		/// Holds the folder that burner_BurnComplete makes the working directory again after CDSave
		/// changed it for the burn.
		/// </summary>
		private string currentDir;

		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		public static extern long GetDriveType(string driveLetter); 

		/// <summary>
		/// The values mirror the Win32 drive-type codes returned by GetDriveType; only REMOVABLE is
		/// compared in this class.
		/// </summary>
		private enum DriveNumbers:int
		{
			CD=5,
			FIXED=3,
			REMOVABLE=2,
			REMOTE=4,
			RAM=6
		}

		public SaveMedia()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Picks a help topic from a case-insensitive substring match on MediaType. DISKETTE and
		/// TAPE are tested before CD, so "Diskette" gives "SaveDiskette" and "CD" gives "BurnCD". A
		/// null or unmatched type falls through to "NoDriveToSave".
		/// </summary>
		public override string WizGetHelp()
		{
			if (disketteSubmitterWizardState.MediaType != null)
			{
				if(disketteSubmitterWizardState.MediaType.ToUpper().IndexOf("DISKETTE") != -1
					|| disketteSubmitterWizardState.MediaType.ToUpper().IndexOf("TAPE") != -1)
				{
					return "SaveDiskette";
				}
				else if (disketteSubmitterWizardState.MediaType.ToUpper().IndexOf("CD") != -1)
				{
					return "BurnCD";
				}
			}
			return "NoDriveToSave";
		}

		public override void WizSetupPage(NavigationDirection nd)
		{
			disketteSubmitterWizardState = (DisketteSubmitterWizState) State;
			// MediaText is the wording shown to the user and defaults to MediaType. Tape is then
			// shown as "Diskette" because tape saves go to a diskette first, and CD is shown as
			// "Recordable CD".
			disketteSubmitterWizardState.MediaText = disketteSubmitterWizardState.MediaType;
			labInstructions.Text="";
			if(disketteSubmitterWizardState.MediaType=="Tape")
			{
				disketteSubmitterWizardState.MediaText="Diskette";
				labInstructions.Text=@"To save your E-File onto tape, you must first save it to diskette and then have it transferred onto a tape drive at a later time.";
			}

			if(disketteSubmitterWizardState.MediaType=="CD")
			{
				disketteSubmitterWizardState.MediaText ="Recordable CD";
			}

			labInstructions.Text+=@"Please select your "+disketteSubmitterWizardState.MediaText+ @" drive from the list of drives below:";

			cbDrives.Items.Clear();

			// CD lists only the burner's recorder drives; every other media type lists the
			// removable logical drives.
			if(disketteSubmitterWizardState.MediaType != "CD")
				GetAllLogicalDrives();
			else
				GetAllCDDrives();

			// With no drives listed, Save stays disabled, so DisketteSave and CDSave never run
			// against an empty selection.
			if(cbDrives.Items.Count==0)
			{
				MessageBox.Show("The "+Syvetix.GSUtils.GeneralProperties.GlobalThemeInfo.ProductName+" was unable to detect any "+disketteSubmitterWizardState.MediaText+" drives in your computer.","No Diskette Drives",MessageBoxButtons.OK,MessageBoxIcon.Information);
				bSave.Enabled=false;
			}
			else
			{
				// Preselecting the first entry gives cbDrives.Text a drive for the save methods to
				// parse.
				cbDrives.SelectedIndex=0;
				bSave.Enabled=true;			
			}
		}

		private void GetAllCDDrives()
		{
			try
			{
				// Any failure here, including in the burner's constructor, is swallowed and leaves
				// the list empty, so WizSetupPage then disables Save.
				burner = new XPBurn.XPBurnCD();
				foreach(string drive in burner.RecorderDrives)
				{
					cbDrives.Items.Add(drive);
				}
			}
			catch(Exception exc)
			{
				exc.ToString();
			}
		}

		private void GetAllLogicalDrives()
		{
			// Entries look like "A:\ Drive"; the save methods remove "Drive" and trim, which gives
			// back "A:\" to use as a path prefix.
			foreach (string drive in Directory.GetLogicalDrives())      
			{
				if((int)GetDriveType(drive)==(int)DriveNumbers.REMOVABLE)
					cbDrives.Items.Add(drive+" Drive");          
			}
		}

		private void bSave_Click(object sender, System.EventArgs e)
		{
            Cursor = Cursors.WaitCursor;
            this.pbSaved.Visible = true;
            // The wizard, Save and the navigation buttons with it, takes no clicks until the save
            // ends: the save lets events run, and a second pass would open the files in use.
            this.WizardControl.Enabled = false;
            // Lets the wait cursor, the progress bar and the disabled wizard paint before the save
            // blocks the thread.
            Application.DoEvents();
            this.disketteSubmitterWizardState = (DisketteSubmitterWizState)this.State;
            if ((this.disketteSubmitterWizardState.MediaType == "Diskette") || (this.disketteSubmitterWizardState.MediaType == "Tape"))
            {
                // DisketteSave returns early on several paths (a declined zip, a cancelled erase,
                // missing media, a failed copy), and the reset below runs after all of them.
                this.DisketteSave();
                this.pbSaved.Visible = false;
                Cursor = Cursors.Default;
                this.WizardControl.Enabled = true;
            }
            else if (this.disketteSubmitterWizardState.MediaType == "CD")
            {
                // The reset is not done here, because CDSave returns as soon as the burn starts;
                // burner_BurnComplete, or CDSave's own catch, re-enables the wizard.
                this.CDSave();
            }
		}

        private void DisketteSave()
        {
            string fileName;

            // FilePath is the e-file's full path. For example, "C:\out\ef.dat" splits into
            // "C:\out\" and "ef.dat".
            string outPath = Path.GetDirectoryName(disketteSubmitterWizardState.FilePath) + @"\";
            fileName = Path.GetFileName(disketteSubmitterWizardState.FilePath);

            // For example, "A:\ Drive" becomes "A:\", so the copy target is "A:\ef.dat".
            string driveLetter = this.cbDrives.Text.Replace("Drive", "").Trim();

            bool needToZip = false;

            // The reader is opened only to get the file's byte length. Anything over 1400000 bytes
            // asks to zip, and answering No ends the save with nothing written.
            using (StreamReader sr = new StreamReader(outPath + fileName))
            {
                if (sr.BaseStream.Length > 1400000)
                {
                    if (DialogResult.No == MessageBox.Show(@"The size of your electronic file is greater than the capacity of a floppy disk.  If you do not zip up this file, you will need to return to the build screen and choose to submit your file through a CD or the internet.  Would you like to zip up this file and save to a diskette?", @"File too large", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    { return; }
                    needToZip = true;
                }
            }

            // Check for the special-case validator states ...
            if (string.Compare(this.disketteSubmitterWizardState.CrmJurisdiction, "GA", true) == 0
                && string.Compare(this.disketteSubmitterWizardState.CrmTaxType, "SUTA", true) == 0)
            { needToZip = true; }

            // For GA or HI with SUTA, compared case-insensitively, the file is zipped whatever its
            // size.
            if (string.Compare(this.disketteSubmitterWizardState.CrmJurisdiction, "HI", true) == 0
                && string.Compare(this.disketteSubmitterWizardState.CrmTaxType, "SUTA", true) == 0)
            { needToZip = true; }

            // The zip is written next to the source, and fileName switches to it, so "ef.dat" is
            // copied as "ef.dat.zip".
            if (needToZip == true)
            {
                Syvetix.GSUtils.Crypto.ZipFile(outPath + fileName, outPath + fileName + ".zip", null);
                fileName += ".zip";
            }

            pbSaved.Value = 0;
            try
            {
                // Listing the drive throws when no readable media is present, and the catch turns
                // that into the "Media Not Found" message. The erase prompt appears only when
                // files exist and MediaText is "Diskette", which covers Tape too.
                if (Directory.GetFiles(driveLetter).Length > 0
                    && this.disketteSubmitterWizardState.MediaText == "Diskette"
                    && DialogResult.Cancel == MessageBox.Show(@"One or more files were found on the " + this.disketteSubmitterWizardState.MediaText + @" in the " + driveLetter + @" drive.  If you choose to continue, all of these files will be erased before your E-File is saved.", @"Files Found on " + this.disketteSubmitterWizardState.MediaText, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
                {
                    return;
                }
            }
            catch (Exception exc)
            {
                exc.ToString();
                MessageBox.Show(@"Syvetix was unable to find a " + this.disketteSubmitterWizardState.MediaText + @" in your drive.  Please ensure that you have placed a properly formatted " + this.disketteSubmitterWizardState.MediaText + @" into your " + driveLetter + @" drive.", @"Media Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Deletion is best-effort: files or folders that fail to delete are skipped silently,
            // and the folders go recursively.
            foreach (string existingFile in Directory.GetFiles(driveLetter))
            {
                try
                {
                    File.Delete(existingFile);
                }
                catch { }
            }

            foreach (string existingDirectory in Directory.GetDirectories(driveLetter))
            {
                try
                {
                    Directory.Delete(existingDirectory, true);
                }
                catch { }
            }

            try
            {
                // A copy failure shows the exception text and returns with saved still false.
                CopyFile(outPath + fileName, driveLetter + fileName);
            }
            catch (Exception exc)
            {
                MessageBox.Show(@"Your E-File could not be saved to the " + this.disketteSubmitterWizardState.MediaText + @" in your " + driveLetter + @" drive.  Please ensure that it is in the drive, not write-protected and not full, and try again.  More information: " + exc.Message, @"Save Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            saved = true;

            MessageBox.Show(@"Your files were successfully saved to Diskette", @"Save Successful", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Copies in 25600-byte chunks until the target is as long as the source and advances the
        /// progress bar by each chunk. A 60000-byte file is read as 25600, 25600 and 8800 bytes,
        /// and the bar moves to 25600, 51200 and 60000.
        /// </summary>
        private void CopyFile(string frompath, string topath)
        {
            pbSaved.Value = 0;
            using (var originalFileStream = System.IO.File.Open(frompath, FileMode.Open))
            {
                using (var newFileStream = System.IO.File.Create(topath))
                {
                    pbSaved.Maximum = (int)originalFileStream.Length;
                    byte[] buffer = new byte[25600];
                    int byteSize = 0;
                    while (newFileStream.Length < originalFileStream.Length)
                    {
                        try
                        {
                            byteSize = originalFileStream.Read(buffer, 0, 25600);
                            newFileStream.Write(buffer, 0, byteSize);
                            pbSaved.Value += byteSize;
                            // Keeps the window painting during the copy; the wizard was disabled
                            // by bSave_Click, so clicks cannot start another save.
                            Application.DoEvents();
                        }
                        catch (Exception exc)
                        {
                            exc.ToString();
                            // A failed read or write ends the copy; DisketteSave reports it.
                            throw;
                        }
                    }
                }
            }
            // Also covers an empty source, where the loop never runs and Maximum is 0.
            pbSaved.Value = pbSaved.Maximum;
        }

        private void CDSave()
        {
            string driveLetter;
            driveLetter = cbDrives.Text.Replace("Drive", "").Trim();

            try
            {
                currentDir = GSUtils.GeneralProperties.GSCDataDirectory;
                // The working directory is set to the e-file's folder, and AddFile is given only
                // the bare file name.
                Directory.SetCurrentDirectory(Path.GetDirectoryName(disketteSubmitterWizardState.FilePath));
                // Media that is not writable is thrown into the catch below, which logs it,
                // reports it and re-enables the wizard.
                if (!burner.MediaInfo.isWritable)
                {
                    throw new Exception(@"Could not find writable media in the CD drive");
                }
                // Clears any file left queued from an earlier attempt on the same burner.
                burner.FilesToBrun.Clear();
                burner.AddFile(Path.GetFileName(disketteSubmitterWizardState.FilePath),Path.GetFileName(disketteSubmitterWizardState.FilePath));
                burner.BurnerDrive = driveLetter;

                // Progress and the result of the burn come only through these two handlers.
                burner.BlockProgress += new XPBurn.NotifyCDProgress(CDProgress);
                burner.BurnComplete	+= new XPBurn.NotifyCompletionStatus(burner_BurnComplete);
                GSUtils.Logger.WriteToLog("Burning data to CD ("+disketteSubmitterWizardState.FilePath+", "+driveLetter+")...");
                burner.RecordDisc(false,true);
            }
            catch (Exception exc)
            {
                GSUtils.Logger.WriteToLog("error writing to burner",exc);
                MessageBox.Show("Your file could not be burned to CD.  An unexpected error occured while copying.  Please ensure that you have a blank, recordable CD-ROM in your drive and try again.  More information: "+exc.Message,"Could not burn CD",MessageBoxButtons.OK,MessageBoxIcon.Error);
                this.WizardControl.Enabled = true;
            }
        }

        /// <summary>
        /// Handles both outcomes of the burn: it shows success or the burner's status code, and
        /// only status 0 sets saved. It then hides the progress bar, re-enables the wizard,
        /// restores currentDir and resets the cursor. Any exception along the way is only logged.
        /// </summary>
        private void burner_BurnComplete(uint status)
        {
            try
            {
                // Status 0 is success; any other is the burner's error.
                if (status == 0)
                {
                    MessageBox.Show("Your files were successfully burned to CD","Burn Successful",MessageBoxButtons.OK,MessageBoxIcon.Information);
                    saved = true;
                }
                else
                    MessageBox.Show("Your file could not be burned to CD.  The burner reported error "+status+".  Please ensure that you have a blank, recordable CD-ROM in your drive and try again.","Could not burn CD",MessageBoxButtons.OK,MessageBoxIcon.Error);
                pbSaved.Visible = false;
                this.WizardControl.Enabled = true;
                Directory.SetCurrentDirectory(currentDir);
                Cursor = Cursors.Default;
            }
            catch (Exception exc)
            {
                GSUtils.Logger.WriteToLog("error getting complete message from burner",exc);
            }
        }

        /// <summary>
        /// Rescales the bar to the burner's totals; block 120 of total 480 fills a quarter. A Value
        /// outside 0..Maximum throws, and that exception is logged rather than passed back to the
        /// burner.
        /// </summary>
        private void CDProgress(int block, int total)
        {
            try
            {
                pbSaved.Visible = true;
                pbSaved.Maximum = total;
                pbSaved.Value = block;
                pbSaved.Refresh();
                Application.DoEvents();
            }
            catch (Exception exc)
            {
                GSUtils.Logger.WriteToLog("error getting cd progress message from burner",exc);
            }
        }

        /// <summary>
        /// Runs for both navigation directions. If nothing was saved, any answer but Yes returns
        /// false and keeps the user on this page.
        /// </summary>
        public override bool WizLeavingPage(NavigationDirection nd)
		{
			if(!saved)
			{
				if (DialogResult.Yes != MessageBox.Show(@"You have not yet saved your file to "+disketteSubmitterWizardState.MediaType+@".  Are you sure you wish to continue?","Confirm Next",MessageBoxButtons.YesNo,MessageBoxIcon.Question))
				{
					return false;
				}
			}
			return true;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.labInstructions = new System.Windows.Forms.Label();
            this.cbDrives = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.bSave = new System.Windows.Forms.Button();
            this.pbSaved = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // labInstructions
            // 
            this.labInstructions.Location = new System.Drawing.Point(8, 8);
            this.labInstructions.Name = "labInstructions";
            this.labInstructions.Size = new System.Drawing.Size(400, 40);
            this.labInstructions.TabIndex = 0;
            this.labInstructions.Text = "Diskette Filing Here";
            // 
            // cbDrives
            // 
            this.cbDrives.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDrives.Location = new System.Drawing.Point(16, 56);
            this.cbDrives.Name = "cbDrives";
            this.cbDrives.Size = new System.Drawing.Size(121, 21);
            this.cbDrives.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 88);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(400, 40);
            this.label1.TabIndex = 2;
            this.label1.Text = "When ready, press \'Save\' to save your E-File to the selected drive.";
            // 
            // bSave
            // 
            this.bSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bSave.Location = new System.Drawing.Point(16, 128);
            this.bSave.Name = "bSave";
            this.bSave.TabIndex = 3;
            this.bSave.Text = "Save";
            this.bSave.Click += new System.EventHandler(this.bSave_Click);
            // 
            // pbSaved
            // 
            this.pbSaved.Location = new System.Drawing.Point(104, 130);
            this.pbSaved.Name = "pbSaved";
            this.pbSaved.Size = new System.Drawing.Size(328, 16);
            this.pbSaved.TabIndex = 4;
            this.pbSaved.Visible = false;
            // 
            // SaveMedia
            // 
            this.Controls.Add(this.pbSaved);
            this.Controls.Add(this.bSave);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbDrives);
            this.Controls.Add(this.labInstructions);
            this.Name = "SaveMedia";
            this.WizDescription = "Now you must actually save your E-File onto electronic media.";
            this.WizTitle = "Save E-File";
            this.ResumeLayout(false);
        }
		#endregion
	}
}
