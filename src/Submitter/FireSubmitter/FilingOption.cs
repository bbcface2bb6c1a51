/*
 * Builds one radio button and one description label for each distinct non-blank e-file format in
 * the shared filing info, and stores the checked button's option back into that state when the
 * page is left. WizSetupPage casts the wizard state, rebuilds the controls and pre-checks a
 * button. WizLeavingPage reads the Tag of the checked button. WizSetupPage must run first, because
 * it is the only place that assigns ws.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.StandAloneFiler;
using Syvetix.GSUtils;

namespace Syvetix.Submitter.FireSubmitter
{
	/// <summary>
	/// Summary description for FilingOption.
	/// </summary>
	public class FilingOption : Syvetix.WizardControl.WizardPage
	{
		private FireSubmitterState ws;
		private System.ComponentModel.IContainer components = null;
		
		public FilingOption()
		{
			InitializeComponent();
		}
		public override string WizGetHelp()
		{
			return "ManAuto";
		}
		public override void WizSetupPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			ws = (FireSubmitterState) base.State;
			// Back shows this page again, so the buttons and labels of the last setup go first.
			Controls.Clear();
			int spot = 10;
			int gap = 10;
			int mySpot = gap;
			// Works as a set of formats already shown; the values are never read. If a later
			// option repeats a format, it gets no button and cannot be chosen.
			System.Collections.Generic.Dictionary<string, string> formats = new System.Collections.Generic.Dictionary<string, string>();
			foreach(EFileOption efo in ws.FilingInfo.EFileOptions)
			{
				string format = efo.Format;
				string desc = efo.Description;

				if(format != null && format.Trim().Length > 0)
				{
					if(!formats.ContainsKey(format))
					{
						formats.Add(format, null);
						// The dictionary key is the original format, because format is only
						// replaced after Add. The "AUTO" test is a case-insensitive substring
						// match. The relabelled button still carries the same EFileOption in its
						// Tag, so choosing it stores the same option as the automatic one.
						if(efo != null && efo.Format.ToUpper().IndexOf("AUTO") != -1  && ws.FilingInfo.FromHistory &&
							ws.FilingInfo.EFileID != null && ws.FilingInfo.EFileID.Trim().Length > 0)
						{
							format = "Check E-File Status";
							desc = "Choose this option if you previously selected Automatic Internet " + 
								"Submission to have Syvetix E-File your data and you wich to check the status of that submission.";
						}
						RadioButton rb = new RadioButton();
						// Each entry takes 24 + 40 + 10 = 74 pixels. Starting at 10, the first
						// button sits at y 10 and its label at 34, and the next button starts at
						// 84. After two entries mySpot is 158 and the page height is 168.
						rb.Location = new System.Drawing.Point(spot, mySpot);
						rb.Size = new System.Drawing.Size(Width - (spot * 2), 24);
						mySpot += rb.Size.Height;
						rb.Text = format;
						rb.Tag = efo;
						rb.FlatStyle = FlatStyle.System;
						this.Controls.Add(rb);

						Label lb = new System.Windows.Forms.Label();
						lb.Location = new System.Drawing.Point(spot * 3, mySpot);
						lb.Size = new System.Drawing.Size(Width - (spot * 4), 40);
						lb.Text = desc;
						Controls.Add(lb);
						mySpot += lb.Size.Height;
						
						mySpot += gap;
						this.Size = new System.Drawing.Size(this.Size.Width, mySpot + gap);
					}
				}
			}

			foreach(Control c in Controls)
			{
				RadioButton rb = c as RadioButton;
				if(rb != null)
				{
					// With nothing selected yet, the first button in Controls order wins, which is
					// the first distinct format. If a selection exists but matches no Tag, no
					// button is checked.
					if(ws.FilingInfo.SelectedEFileOption == null || ws.FilingInfo.SelectedEFileOption == (EFileOption) rb.Tag)
					{
						rb.Checked = true;
						break;
					}
				}
			}
		}
		public override bool WizLeavingPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			foreach(Control c in Controls)
			{
				RadioButton rb = c as RadioButton;
				if(rb != null)
				{
					if(rb.Checked)
					{
						// This runs for Back as well as Next. If no button is checked, the earlier
						// selection is kept, and the method always returns true so navigation is
						// never blocked.
						ws.FilingInfo.SelectedEFileOption = (EFileOption) rb.Tag;
						break;
					}
				}
			}
			return true;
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
			this.SuspendLayout();
			// 
			// FilingOption
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "FilingOption";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
