/*
 * A wizard page that advances itself: when the wizard runs its delayed action, it enables Next and
 * clicks it. InitializeComponent builds a top bar of hidden link labels, a hidden splitter, a save
 * dialog and a browser control. WizSetupPage caches the wizard's shared state as a
 * SubmitterWizardState.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Syvetix.StandAloneFiler;
using Syvetix.WizardControl;
using Syvetix.Registration;

namespace Syvetix.WizardPages
{
	public class NewSubmitterWizard : WizardPage
	{
		private SubmitterWizardState ws;
		private Panel panel1;
		private Splitter splitter1;
		private LinkLabel lkDetails;
		private LinkLabel lkPrint;
		private LinkLabel lkSave;
		private SaveFileDialog sfd;
		private LinkLabel lksaveTotals;
		private WebBrowser ie;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public NewSubmitterWizard(string type, string jur, string datadir, RegistrationInfo ri, DateTime repDate, string submissionType, int atlasID, string returnName, string agencyName)
		{
                        //
                        // Required for Windows Form Designer support
                        //
                        InitializeComponent();
		}
		

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only on an explicit Dispose, not when called from a
			// finalizer.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewSubmitterWizard));
			this.lkDetails = new System.Windows.Forms.LinkLabel();
			this.lkPrint = new System.Windows.Forms.LinkLabel();
			this.lkSave = new System.Windows.Forms.LinkLabel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lksaveTotals = new System.Windows.Forms.LinkLabel();
			this.splitter1 = new Splitter();
			this.sfd = new SaveFileDialog();
			this.ie = new System.Windows.Forms.WebBrowser();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lkDetails
			// 
			this.lkDetails.Image = ((System.Drawing.Image)(resources.GetObject("lkDetails.Image")));
			this.lkDetails.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lkDetails.Location = new System.Drawing.Point(8, 8);
			this.lkDetails.Name = "lkDetails";
			this.lkDetails.Size = new System.Drawing.Size(112, 23);
			this.lkDetails.TabIndex = 0;
			this.lkDetails.TabStop = true;
			this.lkDetails.Text = "View Details";
			this.lkDetails.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lkDetails.Visible = false;
			this.lkDetails.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkDetails_LinkClicked);
			// 
			// lkPrint
			// 
			this.lkPrint.Image = ((System.Drawing.Image)(resources.GetObject("lkPrint.Image")));
			this.lkPrint.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lkPrint.Location = new System.Drawing.Point(128, 8);
			this.lkPrint.Name = "lkPrint";
			this.lkPrint.Size = new System.Drawing.Size(104, 23);
			this.lkPrint.TabIndex = 1;
			this.lkPrint.TabStop = true;
			this.lkPrint.Text = "Print Totals";
			this.lkPrint.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lkPrint.Visible = false;
			this.lkPrint.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkPrint_LinkClicked);
			// 
			// lkSave
			// 
			this.lkSave.Image = ((System.Drawing.Image)(resources.GetObject("lkSave.Image")));
			this.lkSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lkSave.Location = new System.Drawing.Point(352, 8);
			this.lkSave.Name = "lkSave";
			this.lkSave.Size = new System.Drawing.Size(100, 23);
			this.lkSave.TabIndex = 2;
			this.lkSave.TabStop = true;
			this.lkSave.Text = "Save E-File";
			this.lkSave.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lkSave.Visible = false;
			this.lkSave.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkSave_LinkClicked);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.lksaveTotals);
			this.panel1.Controls.Add(this.lkSave);
			this.panel1.Controls.Add(this.lkDetails);
			this.panel1.Controls.Add(this.lkPrint);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(500, 32);
			this.panel1.TabIndex = 3;
			// 
			// lksaveTotals
			// 
			this.lksaveTotals.Image = ((System.Drawing.Image)(resources.GetObject("lksaveTotals.Image")));
			this.lksaveTotals.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lksaveTotals.Location = new System.Drawing.Point(240, 8);
			this.lksaveTotals.Name = "lksaveTotals";
			this.lksaveTotals.Size = new System.Drawing.Size(100, 23);
			this.lksaveTotals.TabIndex = 3;
			this.lksaveTotals.TabStop = true;
			this.lksaveTotals.Text = "Save Totals";
			this.lksaveTotals.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lksaveTotals.Visible = false;
			this.lksaveTotals.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lksaveTotals_LinkClicked);
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.Color.Navy;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Enabled = false;
			this.splitter1.Location = new System.Drawing.Point(0, 372);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(500, 3);
			this.splitter1.TabIndex = 4;
			this.splitter1.TabStop = false;
			this.splitter1.Visible = false;
			// 
			// sfd
			// 
			this.sfd.Filter = "All Files (*.*) | *.*";
			this.sfd.Title = "Save File";
			// 
			// ie
			// 
			this.ie.AllowNavigation = false;
			this.ie.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ie.Location = new System.Drawing.Point(0, 35);
			this.ie.MinimumSize = new System.Drawing.Size(20, 20);
			this.ie.Name = "ie";
			this.ie.ScriptErrorsSuppressed = true;
			this.ie.Size = new System.Drawing.Size(497, 331);
			this.ie.TabIndex = 5;
			// 
			// NewSubmitterWizard
			// 
			this.Controls.Add(this.ie);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Name = "NewSubmitterWizard";
			this.Size = new System.Drawing.Size(500, 375);
			this.StateName = "SubmitterWizardState";
			this.WizDescription = "";
			this.WizTitle = "Retrieving Instructions...";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		

		public override string WizGetHelp()
		{
			return "";
		}

		public override void WizSetupPage(NavigationDirection nd)
		{
			// The cast throws InvalidCastException if State holds any other type; StateName is set
			// to "SubmitterWizardState" in InitializeComponent.
			ws = (SubmitterWizardState) this.State;
			
		}

		public override void WizPerformDelayedAction()
		{
			base.WizPerformDelayedAction ();
			// Next is enabled first and then clicked, so the page moves on without waiting for the
			// user.
			WizButtonsEnableNext();
			WizardControl.ClickNextButton();

		}

		public override bool WizLeavingPage(NavigationDirection nd)
		{			
			// Leaving is allowed in every direction, with no checks.
			return true;
		}

		private void lkDetails_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
		}

		private void lkPrint_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
		}

		

		private void lkSave_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
		}

		private void lksaveTotals_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
		}
	}
}
