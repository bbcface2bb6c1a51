/*
 * Lets the user save a copy of the prepared e-file before submitting it by hand. WizSetupPage
 * keeps the wizard state, whose FilePath the save link copies to a location picked in a save
 * dialog; leaving the page is never blocked.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Syvetix.WizardControl;
using Syvetix.GSUtils;

namespace Syvetix.WizardPages
{
	public class SaveEFile : WizardPage
	{
		StandAloneFiler.PTSEngineSubmitterWizardState submitterWizardState;
		private LinkLabel lkSave;
		private SaveFileDialog sfd;
		private Label lblDescription;
		private System.ComponentModel.IContainer components;

		public SaveEFile()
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveEFile));
			this.lkSave = new System.Windows.Forms.LinkLabel();
			this.sfd = new System.Windows.Forms.SaveFileDialog();
			this.lblDescription = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lkSave
			// 
			this.lkSave.Image = ((System.Drawing.Image)(resources.GetObject("lkSave.Image")));
			this.lkSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lkSave.Location = new System.Drawing.Point(17, 61);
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
			this.lblDescription.Size = new System.Drawing.Size(327, 33);
			this.lblDescription.TabIndex = 4;
			this.lblDescription.Text = "Click the link to save a copy of your efile to a secure location. When ready, click" +
    " next to proceed to submission instructions.";
			// 
			// SaveEFile
			// 
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.lkSave);
			this.Name = "SaveEFile";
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
			// A missing e-file makes the click do nothing, with no message.
			if (!File.Exists(submitterWizardState.FilePath))
				return;

			sfd.FileName = Path.GetFileName(submitterWizardState.FilePath);
			if (sfd.ShowDialog() == DialogResult.OK)
			{
				try
				{
					// Overwrite is allowed since the user picked the target in the dialog; on
					// failure the message names the source path for a manual copy.
					File.Copy(submitterWizardState.FilePath, sfd.FileName, true);
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(ex, "Error saving electronic file");
					MessageBox.Show("Unable to save a copy of your electronic file.  Please manually copy the file " + submitterWizardState.FilePath + " to the desired location.", "Error Saving File", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
	}
}
