/*
 * Same save page as the plain e-file one, plus a second link that saves the submission's manifest
 * file. Both links go through SaveFile, which copies a source path to a place picked in a save
 * dialog. The manifest's name is looked up in BuiltFiles.txt in the state's OutputDirectory, so
 * WizSetupPage must have stored the state first.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Syvetix.WizardControl;
using Syvetix.GSUtils;

namespace Syvetix.WizardPages
{
	public class SaveEFileWithManifest : WizardPage
	{
		StandAloneFiler.PTSEngineSubmitterWizardState submitterWizardState;
		private LinkLabel lkSave;
		private SaveFileDialog sfd;
		private Label lblDescription;
		private LinkLabel linkLabel1;
		private System.ComponentModel.IContainer components;

		public SaveEFileWithManifest()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public override string WizGetHelp()
		{
			return "SaveEFile";
		}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveEFileWithManifest));
			this.lkSave = new System.Windows.Forms.LinkLabel();
			this.sfd = new System.Windows.Forms.SaveFileDialog();
			this.lblDescription = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// lkSave
			// 
			this.lkSave.Image = ((System.Drawing.Image)(resources.GetObject("lkSave.Image")));
			this.lkSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lkSave.Location = new System.Drawing.Point(17, 88);
			this.lkSave.Name = "lkSave";
			this.lkSave.Size = new System.Drawing.Size(100, 23);
			this.lkSave.TabIndex = 3;
			this.lkSave.TabStop = true;
			this.lkSave.Text = "Save E-File";
			this.lkSave.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lkSave.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkSave_LinkClicked);
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(17, 19);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(377, 69);
			this.lblDescription.TabIndex = 4;
			this.lblDescription.Text = resources.GetString("lblDescription.Text");
			// 
			// linkLabel1
			// 
			this.linkLabel1.Image = ((System.Drawing.Image)(resources.GetObject("linkLabel1.Image")));
			this.linkLabel1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.linkLabel1.Location = new System.Drawing.Point(17, 111);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(115, 23);
			this.linkLabel1.TabIndex = 5;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Save Manifest";
			this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// SaveEFileWithManifest
			// 
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.lkSave);
			this.Name = "SaveEFileWithManifest";
			this.Size = new System.Drawing.Size(417, 281);
			this.StateName = "InternetSubmitterWizardState";
			this.WizDescription = "Save Your E-File to be manually submitted";
			this.WizTitle = "Save E-File";
			this.ResumeLayout(false);

		}



		public override void WizSetupPage(NavigationDirection nd)
		{
			submitterWizardState = (StandAloneFiler.PTSEngineSubmitterWizardState)State;
		}


		public override bool WizLeavingPage(NavigationDirection nd)
		{
			return true;
		}

		private void lkSave_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			if (!File.Exists(submitterWizardState.FilePath))
				return;

			SaveFile(submitterWizardState.FilePath);
		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string manifestFilePath;
			// Catches any failure finding the name, such as a missing BuiltFiles.txt, no or
			// several matching lines, or a line with fewer than five fields. A manifest that is
			// listed but absent is caught later by File.Copy in SaveFile.
			try
			{
				manifestFilePath = GetManifestFilePath();
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Error finding the manifest file");
				MessageBox.Show("Unable to find the manifest file of your electronic file.  Please manually copy the manifest file to the desired location.", "Error Saving File", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			SaveFile(manifestFilePath);
		}

		private void SaveFile(string sourceFilePath)
		{
			sfd.FileName = Path.GetFileName(sourceFilePath);
			if (sfd.ShowDialog() == DialogResult.OK)
			{
				try
				{
					File.Copy(sourceFilePath, sfd.FileName, true);
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(ex, "Error saving electronic file");
					MessageBox.Show("Unable to save a copy of your electronic file.  Please manually copy the file " + sourceFilePath + " to the desired location.", "Error Saving File", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private string GetManifestFilePath()
		{
			string manifestFileName = GetManifestFileName();
			return Path.Combine(submitterWizardState.OutputDirectory, manifestFileName);
		}

		/// <summary>
		/// Picks the single line containing ManifestFile whose fifth tab-separated field is True
		/// and returns its first field. Example: "m.xml\tManifestFile\ta\tb\tTrue" yields "m.xml".
		/// </summary>
		private string GetManifestFileName()
		{
			return File.ReadAllLines(Path.Combine(
				submitterWizardState.OutputDirectory, "BuiltFiles.txt"))
				.Where(line => line.Contains("ManifestFile"))
				.Select(line => line.Split('\t'))
				.Single(fields => fields[4] == "True")
				.First();
		}
	}
}
