/*
 * Shows the filing's error report or, if there are no errors, its totals report in an embedded
 * browser, with links to print or save that report, open a detail spreadsheet and save a copy of
 * the source file. WizSetupPage chooses the mode from the shared SubmitterWizardState and sets
 * isError and the link captions, which later steer the help topic, the print failure message and
 * lksaveTotals_LinkClicked. ShowDetailsLink may delete or create the spreadsheet in the output
 * directory before lkDetails opens it. Next is enabled only in totals mode, and WizLeavingPage can
 * still refuse to leave for one AtlasID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Syvetix.GSUtils;
using Syvetix.GSUtils.IO;
using Syvetix.StandAloneFiler;
using Syvetix.WizardControl;

using Excel = Microsoft.Office.Interop.Excel;

namespace Syvetix.WizardPages
{
	public class ViewFilingInfo : Syvetix.WizardControl.WizardPage
	{
        private bool isError = false;
        private Syvetix.StandAloneFiler.SubmitterWizardState submitterWizardState;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.LinkLabel lkDetails;
        private System.Windows.Forms.LinkLabel lkPrint;
        private System.Windows.Forms.LinkLabel lkSave;
        private System.Windows.Forms.SaveFileDialog sfd;
        private System.Windows.Forms.LinkLabel lksaveTotals;
		private System.Windows.Forms.WebBrowser ie;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

	    /// <summary>
	    /// Jurisdiction codes for which a 1095-C filing hides the Save E-File link; a plain "US"
	    /// jurisdiction is tested before this list and shows it.
	    /// </summary>
	    private readonly List<string> state1095s = new List<string>
	    {
	        "US-NJ", "US-DC", "US-RI", "US-MA", "US-CA"
	    };

		public ViewFilingInfo()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewFilingInfo));
            this.lkDetails = new System.Windows.Forms.LinkLabel();
            this.lkPrint = new System.Windows.Forms.LinkLabel();
            this.lkSave = new System.Windows.Forms.LinkLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lksaveTotals = new System.Windows.Forms.LinkLabel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.sfd = new System.Windows.Forms.SaveFileDialog();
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
            // ViewFilingInfo
            // 
			this.Controls.Add(this.ie);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel1);
            this.Name = "ViewFilingInfo";
            this.Size = new System.Drawing.Size(500, 375);
            this.StateName = "SubmitterWizardState";
            this.WizDescription = "";
            this.WizTitle = "";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// isError is set by WizSetupPage, so before setup runs the details topic is returned.
		/// </summary>
		public override String WizGetHelp()
		{
			if (isError)
			{
				return "ViewErrors";
			}

			return "ViewDetails";
		}


        /// <summary>
        /// Checks run in order and the first match wins: no state gives false; no CRM tax type
        /// gives true; 1095-C for "US" gives true; 1095-C for a listed state gives false; subtype
        /// 941 or 940, or a tax type containing "109", gives false; anything else gives true.
        /// Example: 1095-C for "US-NY" passes both 1095-C tests, then falls to the "109" test and
        /// returns false.
        /// </summary>
        private bool ShowOptionToSaveEFile
        {
            get
            {
                if (submitterWizardState == null)
                {
                    return false;
                }

                if (submitterWizardState.CrmTaxType == null)
                {
                    //not crm
                    return true;
                }
                
                if (submitterWizardState.CrmTaxType == "1095-C" && submitterWizardState.Jurisdiction == "US")
                {
                    return true;
                }
                if (submitterWizardState.CrmTaxType == "1095-C" && state1095s.Contains(submitterWizardState.Jurisdiction))
                {
                    return false;
                }

                if (submitterWizardState.CrmSubType == "941" || submitterWizardState.CrmSubType == "940" || submitterWizardState.CrmTaxType != null && submitterWizardState.CrmTaxType.Contains("109"))
                {
                    return false;
                }
                return true;
            }
        }
		
		/// <summary>
		/// Rebuilds the page on each visit: links and Next start disabled, and the description
		/// starts as the error text. A null ErrorsHtmlFilePath switches to totals mode, which shows
		/// the totals file, enables Next and resets title and description. Otherwise the errors
		/// file is shown and Next stays disabled, keeping the user from moving on.
		/// </summary>
		public override void WizSetupPage(Syvetix.WizardControl.NavigationDirection nd)
		{
            submitterWizardState = (SubmitterWizardState)State;
            Logger.WriteToLog("WIzSetupPage-- about to call getmessagesfile.");

		    lkDetails.Enabled = false;
			lkSave.Enabled = false;

			string url = submitterWizardState.ErrorsHtmlFilePath;

			WizButtonsDisableNext();

			WizDescription = "Please correct the errors listed below prior to submission.";

			if (url == null)
			{
				isError = false;
				url = submitterWizardState.TotalsHtmlFilePath;
				lkPrint.Text = "Print Totals";
				lksaveTotals.Text = "Save Totals";

			    // The short-circuit keeps ShowDetailsLink, which can delete or copy files, from
			    // running when there are no employees.
			    if (submitterWizardState.TotalEmployees > 0 && ShowDetailsLink())
			    {
			        lkDetails.Enabled = true;
			        lkDetails.Visible = true;
			    }
			    else
			    {
			        lkDetails.Visible = false;
			    }

				lkSave.Visible = ShowOptionToSaveEFile;				
				lkSave.Enabled = ShowOptionToSaveEFile;

				WizButtonsEnableNext();
				
				WizTitle = "View Totals";
				WizDescription = "Please check the accuracy of the totals found below.";
			}
			else
			{
				isError = true;
				lkPrint.Text = "Print Errors";
				lksaveTotals.Text = "Save Errors";
				WizTitle = "View Errors";
			}
			ie.Navigate(url);

			NotifyOnBackwards = true;
			// Fixes the parent window to this page's size and stops the user from resizing it.
			ParentForm.Width = 508;
			ParentForm.Height = 387;
			ParentForm.FormBorderStyle = FormBorderStyle.FixedSingle;
		}


        /// <summary>
        /// Returning false keeps the wizard on this page. The direction is not checked, so Back is
        /// refused as well. The remote flag is fetched only for AtlasID 2340 and must read exactly
        /// "True" to let the user leave.
        /// </summary>
        public override bool WizLeavingPage(Syvetix.WizardControl.NavigationDirection nd)
        {
            if (submitterWizardState.AtlasEFiling != null && submitterWizardState.AtlasEFiling.AtlasID==2340 && new GSClientSecurityCommon.GSSecureService.GSService("").GetGsServiceHashValue("YOUR_SERVICE_KEY","IrsAccepting1095Returns") != "True")
            {
                VisualUtils.ShowError(string.Format("{0} is not accepting 1095-C electronic file submissions at this time. The deadline on the 1095-C return is June 30th, 2016. {0} recommends waiting until your employees have had a chance to receive their 1095-C forms, review the information, and report any discrepancies to you for correction before submitting a final return to the government.", GeneralProperties.GlobalThemeInfo.CompanyName), "Submission not accepted at this time");
                return false;
            }
            return true;
        }
		
        //Opens the details spreadsheet in Excel, falling back to the default application for the file
		private void lkDetails_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
            string outputFile = System.IO.Path.Combine(submitterWizardState.OutputDirectory, "Excel Output.xls");

            try
            {
                Cursor = Cursors.WaitCursor;

                var xlApp = new Microsoft.Office.Interop.Excel.Application();
                // OpenText parses the file as delimited text with double-quote qualifiers instead
                // of opening it as a workbook; every setting passed as Type.Missing keeps its
                // default.
                xlApp.Workbooks.OpenText(outputFile, Excel.XlTextParsingType.xlDelimited, Type.Missing, Type.Missing, 
                                                Excel.XlTextQualifier.xlTextQualifierDoubleQuote, Type.Missing, Type.Missing, 
                                                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                xlApp.Visible = true;
            }
            catch (Exception ex)
            {
                // Any failure in the automation path falls back to the shell's default program for
                // the file; the first exception is logged only if that also fails.
                Logger.WriteToLog("Failed to open excel via 'view details' the new way(Microsoft.Office.Interop.Excel.Application xlApp), going to try the old way");
                try
                {
                    System.Diagnostics.Process.Start(outputFile);
                }
                catch
                {
                    Logger.WriteToLog(ex, "Error opening XLS details file");
                    MessageBox.Show("Unable to open the details file.  Please manually open the file: " + outputFile,
                                    "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
		}


        /// <summary>
        /// Decides whether the details link is worth showing, preparing the spreadsheet on the way.
        /// An existing file that the reader rejects for lacking a top row is deleted. A missing or
        /// empty file is then replaced by a copy of the source file when that looks like table
        /// data. The answer is whether a non-empty file now exists; failures while preparing are
        /// logged or ignored, never thrown.
        /// </summary>
        private bool ShowDetailsLink()
        {
            string outputFile = System.IO.Path.Combine(submitterWizardState.OutputDirectory, "Excel Output.xls");

            //Checking that the output file contains data
            try
            {
                if (File.Exists(outputFile))
                {
                    using (TableFileReader2 m = TableFileReader2.GetTableFileReader(outputFile))
                    {
                        // Opening the reader and calling ToString serve only as a probe; the
                        // result is discarded, and only an exception matters.
                        m.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Error while reading Excel Output.xls to determine if data exists", ex);
                if (ex.Message.Contains("Syvetix Software was unable to find the top row of information in your Excel worksheet."))
                {
                    try
                    {
                        Logger.WriteToLog("Appears output xls is empty. Deleting the xls to grab it data from the actual file");
                        File.Delete(outputFile);
                    }
                    catch (Exception ex2)
                    {
                        Logger.WriteToLog("Error deleting Output Excel with no data", ex2);
                    }
                }
            }

            // Any error in this copy step is swallowed, and the final existence and size check
            // decides the result.
            try
            {
                if (!File.Exists(outputFile) || new FileInfo(outputFile).Length == 0)
                {
                    if (File.Exists(submitterWizardState.FilePath))
                    {
                        using (StreamReader sr = new StreamReader(submitterWizardState.FilePath))
                        {
                            sr.ReadLine();
                            sr.ReadLine();

                            string line3 = sr.ReadLine();
                            // Copied when the third line has at least five tab-separated fields,
                            // or when the path ends in .xls or .xlsx. EndsWith is case-sensitive
                            // here, so ".XLS" counts only through the third-line test. Example:
                            // lines "a", "b", "1\t2\t3\t4\t5" qualify; a file with fewer than
                            // three lines gives a null line3.
                            if ((line3 != null && line3.Split('\t').Length >= 5) || (submitterWizardState.FilePath.EndsWith(".xls") || submitterWizardState.FilePath.EndsWith(".xlsx")))
                            {
                                File.Copy(submitterWizardState.FilePath, outputFile, true);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            if (!File.Exists(outputFile) || new FileInfo(outputFile).Length == 0)
            {
                return false;
            }

            return true;
        }

		/// <summary>
		/// On failure the message names the errors or totals file according to isError, so the user
		/// can print it elsewhere.
		/// </summary>
		private void lkPrint_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
				ie.ShowPrintDialog();
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Error printing report");
				MessageBox.Show(
					"Unable to print the report.  Please manually open the file " + (isError ? submitterWizardState.ErrorsHtmlFilePath : submitterWizardState.TotalsHtmlFilePath) + " and print it using the default application which opened the file.",
					"Error Printing",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			finally
			{
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// Does nothing when the source file is missing; otherwise it offers the file's own name as
		/// the default and overwrites any file already at the chosen path.
		/// </summary>
		private void lkSave_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			if (!File.Exists(submitterWizardState.FilePath))
			{
				return;
			}

			sfd.FileName = Path.GetFileName(submitterWizardState.FilePath);

			if (sfd.ShowDialog() == DialogResult.OK)
			{
				try
				{
					File.Copy(submitterWizardState.FilePath, sfd.FileName, true);
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(ex, "Error saving electronic file");
					MessageBox.Show(
						"Unable to save a copy of your electronic file.  Please manually copy the file " + submitterWizardState.FilePath + " to the desired location.",
						"Error Saving File",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// The source is chosen by the link caption WizSetupPage set, so these strings must match
		/// the ones set there. A missing file, null path included, ends the handler before any
		/// dialog.
		/// </summary>
		private void lksaveTotals_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			string url = String.Empty;
			
			if (lksaveTotals.Text == "Save Totals")
			{ 
				url = submitterWizardState.TotalsHtmlFilePath; 
			}
			else if (lksaveTotals.Text == "Save Errors")
			{ 
                Logger.WriteToLog("About to call getmessages file from Save Totals");   
				url = submitterWizardState.ErrorsHtmlFilePath; 
			}

			if (!File.Exists(url))
			{
				return;
			}

			sfd.FileName = Path.GetFileName(url);

			if (sfd.ShowDialog() == DialogResult.OK)
			{
				try
				{
					File.Copy(url, sfd.FileName, true);
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(ex, "Error saving totals file");
					MessageBox.Show(
						"Unable to save a copy of your totals file.  Please manually copy the file " + url + " to the desired location.",
						"Error Saving File",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
			}
		}
	}
}
