/*
 * Provides one row of input for a web automation parameter, pairing a label with either a text box
 * or a drop-down list. A display name without "~" gets a text box, with an optional Browse button
 * that fills it from a file dialog. A display name of the form "label~DDL~a;b;c" gets a drop-down
 * list instead. Value returns the typed text, or the selected index as a string.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Syvetix.WebAutomater;
using Syvetix.InternetFilers.com.syvetix.www;
using Syvetix.GSUtils;

namespace Syvetix.StandAloneFiler
{
	public class LoginParameter : System.Windows.Forms.UserControl
	{
		string			parameter;
		private System.Windows.Forms.TextBox tbValue;
		private System.Windows.Forms.Label DisplayLabel;
		private System.Windows.Forms.Button bBrowse;
		private System.Windows.Forms.OpenFileDialog ofdBrowse;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ComboBox cbValue;

		public LoginParameter(string DisplayName, string ParamName, bool needsBrowse)
		{
			InitializeComponent();
			parameter	= ParamName;
			if (DisplayName.IndexOf("~") == -1)
			{
				DisplayLabel.Text = DisplayName;
				bBrowse.Visible	= needsBrowse;
				cbValue.Visible = false;
			}
			else
			{
				tbValue.Visible = false;
				bBrowse.Visible = false;

				// A second "~" is required; without it the Substring length goes negative and
				// throws.
				int firstTilde = DisplayName.IndexOf("~");
				int secondTilde = DisplayName.IndexOf("~", firstTilde+1);

				string DisplayString = DisplayName.Substring(0, firstTilde);
				string ControlName = DisplayName.Substring(firstTilde+1, secondTilde-firstTilde-1);

				if (ControlName == "DDL")
				{
					// With an empty label part, the list moves left and widens to cover the
					// label's space.
					if (DisplayString.Trim() == string.Empty)
					{
						cbValue.Location = new Point(8,4);
						cbValue.Size = new Size(376,21);
					}
					else
					{
						cbValue.Location = new Point(152,4);
						cbValue.Size = new Size(232,21);
						DisplayLabel.Text = DisplayString;
					}

					cbValue.Items.Clear();
					
					// For "State~DDL~Open;Closed", the label is "State", the items are Open and
					// Closed, and Open starts selected, so Value is "0".
					string[] DDLItems = DisplayName.Substring(secondTilde + 1).Split(";".ToCharArray());
					for(int i=0; i<DDLItems.Length; i++)
					{
						cbValue.Items.Add(DDLItems[i]);
					}
					
					cbValue.SelectedItem = cbValue.Items[0];
				}
				else
				{
					// DDL is the only recognised control name.
					throw new UserFriendlyException("Unknown Parameter Type in input list for SUTA web Automater.");
				}

			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.tbValue = new System.Windows.Forms.TextBox();
			this.DisplayLabel = new System.Windows.Forms.Label();
			this.bBrowse = new System.Windows.Forms.Button();
			this.ofdBrowse = new System.Windows.Forms.OpenFileDialog();
			this.cbValue = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// tbValue
			// 
			this.tbValue.Location = new System.Drawing.Point(152, 4);
			this.tbValue.Name = "tbValue";
			this.tbValue.Size = new System.Drawing.Size(232, 20);
			this.tbValue.TabIndex = 0;
			this.tbValue.Text = "";
			// 
			// DisplayLabel
			// 
			this.DisplayLabel.Location = new System.Drawing.Point(4, 1);
			this.DisplayLabel.Name = "DisplayLabel";
			this.DisplayLabel.Size = new System.Drawing.Size(148, 31);
			this.DisplayLabel.TabIndex = 1;
			// 
			// bBrowse
			// 
			this.bBrowse.Location = new System.Drawing.Point(384, 4);
			this.bBrowse.Name = "bBrowse";
			this.bBrowse.TabIndex = 2;
			this.bBrowse.Text = "Browse";
			this.bBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			// 
			// cbValue
			// 
			this.cbValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbValue.Location = new System.Drawing.Point(152, 4);
			this.cbValue.Name = "cbValue";
			this.cbValue.Size = new System.Drawing.Size(232, 21);
			this.cbValue.TabIndex = 3;
			// 
			// LoginParameter
			// 
			this.Controls.Add(this.cbValue);
			this.Controls.Add(this.bBrowse);
			this.Controls.Add(this.DisplayLabel);
			this.Controls.Add(this.tbValue);
			this.Name = "LoginParameter";
			this.Size = new System.Drawing.Size(464, 32);
			this.ResumeLayout(false);

		}

		private void bBrowse_Click(object sender, System.EventArgs e)
		{
			this.ofdBrowse.ShowDialog();
			this.tbValue.Text = this.ofdBrowse.FileName;
		}

		public string Value 
		{
			get {
				if (tbValue.Visible)
					return tbValue.Text;
				// Returns the index, not the item text; "1" means the second item.
				return cbValue.SelectedIndex.ToString();
			}
		}

		public string Parameter 
		{
			get {return parameter;}
		}

	}
}
