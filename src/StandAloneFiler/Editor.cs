/*
 * Loads a record file, either plain XML or DES-encrypted XML, and lets the user edit its field
 * values. Records appear as a tree, and each record's fields can be shown as label and text box
 * rows (detail tab) or as grid rows with a totals strip (list tab). Editor_Load calls LoadXMLFile,
 * which calls LoadDelPlain, which builds the tree through TraverseDoc; choosing a tree node or tab
 * calls RefreshView, which calls RefreshDetails or RefreshList, and RefreshList calls Fillgrid2.
 * Edits go straight into the loaded XmlDocument, through each TXNode's XNode or through elegrid2,
 * which maps grid cells to field elements. Closing (unless discarded) and Retotal call SaveIt,
 * which rebuilds the document, appends the record-count trailer and re-encrypts if the source was
 * encrypted.
 */
namespace Syvetix.StandAloneFiler
{
	using System;
	using System.Drawing;
	using System.Windows;
	using System.Xml;
	using System.Xml.Schema;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Diagnostics;
	using System.IO;
	using System.Text;
	using System.Security.Cryptography;
	using System.Reflection;
	using System.Drawing.Design;
	using GSUtils;

	public class Editor : System.Windows.Forms.Form
	{
		/// <summary>
		/// Upper-case column headers that Fillgrid2 leaves out of the totals row; Editor_Load fills
		/// this list and gives the same list to grid2.
		/// </summary>
		private System.Collections.ArrayList	   nontotals = new System.Collections.ArrayList();
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.TabPage tabdetail;
		private System.Windows.Forms.TabPage tablist;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TreeView tv;
		private System.Windows.Forms.TabControl tabs;
		/// <summary>
		/// Path of the file being edited; it is read on load and overwritten in place by SaveIt on
		/// close and on Retotal.
		/// </summary>
		private string xfile;
		private System.Drawing.Bitmap def;
		private System.Drawing.Bitmap node;
		private System.Windows.Forms.Panel pantop;
		private System.Windows.Forms.Panel panbot;
		private System.Windows.Forms.Splitter splitside;
		private System.Windows.Forms.Panel panbig;
		private System.Windows.Forms.Panel pangrid2s;
		private System.Windows.Forms.Panel panrest;
		private System.Windows.Forms.Splitter splitmid;
		private System.Windows.Forms.Splitter splitbot;
		private System.Windows.Forms.TextBox txtContents;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Drawing.Bitmap text;
		/// <summary>
		/// Key string tried first when decrypting. Its first 8 characters become the DES key and
		/// the next 8 the IV, so a key shorter than 16 characters makes Substring throw, and
		/// LoadXMLFile then retries with the fixed key.
		/// </summary>
		private string	regkey;
		private TotalDelegate td;
		private System.Windows.Forms.MenuItem menuExport;
		private System.Drawing.Printing.PrintDocument printDocument1;
		private MyGrid grid2;
		private MyGrid totals2;
		private string compname;
		private System.Drawing.Color r1;
		private System.Drawing.Color r2;
		private System.Windows.Forms.MenuItem menuItem6;
		/// <summary>
		/// Indexed [column-1, row-1] for grid cell (row, column): each entry is the field element
		/// whose Value attribute backs that cell. Fillgrid2 rebuilds it, txtContents_TextChanged
		/// writes through it, and DelRow and AddRow take an entry's ParentNode to reach the whole
		/// record.
		/// </summary>
		private System.Xml.XmlElement[,]	 elegrid2;
		/// <summary>
		/// Set by LoadXMLFile from the file's first byte; SaveIt re-encrypts the saved file only
		/// when this is true.
		/// </summary>
		private bool Encrypted;
		private bool discard=false;  // whether or not they've clicked discard, or the file failed to load.
		/// <summary>
		/// Record-count trailer in the form "&lt;!--" + ten digits + "--&gt;". LoadDelPlain reads
		/// it from the end of the file, SaveIt appends it again, and the root's detail view shows
		/// its digits.
		/// </summary>
		private string numemps="";

		/// <summary>
		/// Stores the settings but reads no file; the file is loaded in Editor_Load once the form
		/// is shown.
		/// </summary>
		public Editor(string xfile, string regkey, string compname, TotalDelegate td, System.Drawing.Color r1, System.Drawing.Color r2, System.Drawing.Color rback, System.Drawing.Color rfront)
		{
			this.td = td;
			this.compname = compname;
			this.r1 = r1;
			this.r2 = r2;
			this.BackColor = rback;
			this.ForeColor = rfront;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The order of these three images matters: Editor_Load adds them to the tree's image
			// list as index 0, 1 and 2, and tree nodes use indexes 1 and 2.
			node = new System.Drawing.Bitmap(this.GetType(), "node.gif");
			def = new System.Drawing.Bitmap(this.GetType(), "def.gif");
			text = new System.Drawing.Bitmap(this.GetType(), "text.gif");

			this.xfile = xfile;
			this.regkey = regkey;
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Editor));
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuExport = new System.Windows.Forms.MenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tv = new System.Windows.Forms.TreeView();
			this.splitside = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.tabs = new System.Windows.Forms.TabControl();
			this.tabdetail = new System.Windows.Forms.TabPage();
			this.tablist = new System.Windows.Forms.TabPage();
			this.panbig = new System.Windows.Forms.Panel();
			this.pangrid2s = new System.Windows.Forms.Panel();
			this.splitmid = new System.Windows.Forms.Splitter();
			this.pantop = new System.Windows.Forms.Panel();
			this.grid2 = new Syvetix.StandAloneFiler.MyGrid();
			this.panbot = new System.Windows.Forms.Panel();
			this.totals2 = new Syvetix.StandAloneFiler.MyGrid();
			this.splitbot = new System.Windows.Forms.Splitter();
			this.panrest = new System.Windows.Forms.Panel();
			this.txtContents = new System.Windows.Forms.TextBox();
			this.printDocument1 = new System.Drawing.Printing.PrintDocument();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.tabs.SuspendLayout();
			this.tablist.SuspendLayout();
			this.panbig.SuspendLayout();
			this.pangrid2s.SuspendLayout();
			this.pantop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grid2)).BeginInit();
			this.panbot.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.totals2)).BeginInit();
			this.panrest.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem4});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2,
            this.menuItem6,
            this.menuItem3});
			this.menuItem1.Text = "&File";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "Save a Copy";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 1;
			this.menuItem6.Text = "Discard Changes";
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "Done Editing";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 1;
			this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem5,
            this.menuExport});
			this.menuItem4.Text = "Tools";
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 0;
			this.menuItem5.Text = "Retotal";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// menuExport
			// 
			this.menuExport.Index = 1;
			this.menuExport.Text = "Export To Excel";
			this.menuExport.Click += new System.EventHandler(this.menuExport_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.tv);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(200, 594);
			this.panel1.TabIndex = 0;
			// 
			// tv
			// 
			this.tv.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tv.FullRowSelect = true;
			this.tv.HideSelection = false;
			this.tv.Location = new System.Drawing.Point(0, 0);
			this.tv.Name = "tv";
			this.tv.Size = new System.Drawing.Size(200, 594);
			this.tv.TabIndex = 0;
			this.tv.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterSelect);
			this.tv.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tv_MouseUp);
			// 
			// splitside
			// 
			this.splitside.BackColor = System.Drawing.Color.Black;
			this.splitside.Location = new System.Drawing.Point(200, 0);
			this.splitside.Name = "splitside";
			this.splitside.Size = new System.Drawing.Size(3, 594);
			this.splitside.TabIndex = 1;
			this.splitside.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.tabs);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(203, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(629, 594);
			this.panel2.TabIndex = 2;
			// 
			// tabs
			// 
			this.tabs.Controls.Add(this.tabdetail);
			this.tabs.Controls.Add(this.tablist);
			this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabs.Location = new System.Drawing.Point(0, 0);
			this.tabs.Name = "tabs";
			this.tabs.SelectedIndex = 0;
			this.tabs.Size = new System.Drawing.Size(629, 594);
			this.tabs.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
			this.tabs.TabIndex = 0;
			this.tabs.SelectedIndexChanged += new System.EventHandler(this.tabs_SelectedIndexChanged);
			this.tabs.SizeChanged += new System.EventHandler(this.tabs_SizeChanged);
			this.tabs.Resize += new System.EventHandler(this.tabs_Resize);
			// 
			// tabdetail
			// 
			this.tabdetail.AutoScroll = true;
			this.tabdetail.BackColor = System.Drawing.Color.White;
			this.tabdetail.Location = new System.Drawing.Point(4, 22);
			this.tabdetail.Name = "tabdetail";
			this.tabdetail.Size = new System.Drawing.Size(621, 568);
			this.tabdetail.TabIndex = 0;
			this.tabdetail.Text = "Detail View";
			// 
			// tablist
			// 
			this.tablist.Controls.Add(this.panbig);
			this.tablist.Location = new System.Drawing.Point(4, 22);
			this.tablist.Name = "tablist";
			this.tablist.Size = new System.Drawing.Size(621, 568);
			this.tablist.TabIndex = 1;
			this.tablist.Text = "ListView";
			// 
			// panbig
			// 
			this.panbig.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.panbig.Controls.Add(this.pangrid2s);
			this.panbig.Controls.Add(this.splitbot);
			this.panbig.Controls.Add(this.panrest);
			this.panbig.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panbig.Location = new System.Drawing.Point(0, 0);
			this.panbig.Name = "panbig";
			this.panbig.Size = new System.Drawing.Size(621, 568);
			this.panbig.TabIndex = 5;
			// 
			// pangrid2s
			// 
			this.pangrid2s.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.pangrid2s.Controls.Add(this.splitmid);
			this.pangrid2s.Controls.Add(this.pantop);
			this.pangrid2s.Controls.Add(this.panbot);
			this.pangrid2s.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pangrid2s.Location = new System.Drawing.Point(0, 27);
			this.pangrid2s.Name = "pangrid2s";
			this.pangrid2s.Size = new System.Drawing.Size(621, 541);
			this.pangrid2s.TabIndex = 1;
			// 
			// splitmid
			// 
			this.splitmid.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitmid.Location = new System.Drawing.Point(0, 474);
			this.splitmid.Name = "splitmid";
			this.splitmid.Size = new System.Drawing.Size(621, 3);
			this.splitmid.TabIndex = 5;
			this.splitmid.TabStop = false;
			// 
			// pantop
			// 
			this.pantop.BackColor = System.Drawing.SystemColors.ControlDark;
			this.pantop.Controls.Add(this.grid2);
			this.pantop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pantop.Location = new System.Drawing.Point(0, 0);
			this.pantop.Name = "pantop";
			this.pantop.Size = new System.Drawing.Size(621, 477);
			this.pantop.TabIndex = 4;
			// 
			// grid2
			// 
			this.grid2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid2.Location = new System.Drawing.Point(0, 0);
			this.grid2.Name = "grid2";
			this.grid2.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("grid2.OcxState")));
			this.grid2.PrevSel = new System.Drawing.Point(0, 0);
			this.grid2.Size = new System.Drawing.Size(621, 477);
			this.grid2.TabIndex = 0;
			this.grid2.Scroll += new System.EventHandler(this.grid2_Scroll);
			this.grid2.SelChange += new System.EventHandler(this.grid2_SelChange);
			this.grid2.MouseUpEvent += new AxMSFlexGridLib.DMSFlexGridEvents_MouseUpEventHandler(this.grid2_MouseUpEvent);
			this.grid2.KeyPressEvent += new AxMSFlexGridLib.DMSFlexGridEvents_KeyPressEventHandler(this.grid2_KeyPressEvent);
			this.grid2.DblClick += new System.EventHandler(this.grid2_DblClick);
			this.grid2.ClickEvent += new System.EventHandler(this.grid2_ClickEvent);
			this.grid2.SizeChanged += new System.EventHandler(this.grid2_SizeChanged);
			this.grid2.Enter += new System.EventHandler(this.grid2_Enter);
			// 
			// panbot
			// 
			this.panbot.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panbot.Controls.Add(this.totals2);
			this.panbot.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panbot.Location = new System.Drawing.Point(0, 477);
			this.panbot.Name = "panbot";
			this.panbot.Size = new System.Drawing.Size(621, 64);
			this.panbot.TabIndex = 3;
			// 
			// totals2
			// 
			this.totals2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.totals2.Location = new System.Drawing.Point(0, 0);
			this.totals2.Name = "totals2";
			this.totals2.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("totals2.OcxState")));
			this.totals2.PrevSel = new System.Drawing.Point(0, 0);
			this.totals2.Size = new System.Drawing.Size(621, 64);
			this.totals2.TabIndex = 0;
			// 
			// splitbot
			// 
			this.splitbot.BackColor = System.Drawing.Color.Black;
			this.splitbot.Cursor = System.Windows.Forms.Cursors.HSplit;
			this.splitbot.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitbot.Enabled = false;
			this.splitbot.Location = new System.Drawing.Point(0, 24);
			this.splitbot.Name = "splitbot";
			this.splitbot.Size = new System.Drawing.Size(621, 3);
			this.splitbot.TabIndex = 3;
			this.splitbot.TabStop = false;
			// 
			// panrest
			// 
			this.panrest.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panrest.Controls.Add(this.txtContents);
			this.panrest.Dock = System.Windows.Forms.DockStyle.Top;
			this.panrest.Location = new System.Drawing.Point(0, 0);
			this.panrest.Name = "panrest";
			this.panrest.Size = new System.Drawing.Size(621, 24);
			this.panrest.TabIndex = 2;
			// 
			// txtContents
			// 
			this.txtContents.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtContents.Location = new System.Drawing.Point(0, 0);
			this.txtContents.Name = "txtContents";
			this.txtContents.Size = new System.Drawing.Size(621, 20);
			this.txtContents.TabIndex = 0;
			this.txtContents.TextChanged += new System.EventHandler(this.txtContents_TextChanged);
			// 
			// Editor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(832, 594);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.splitside);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "Editor";
			this.Text = "Editor";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Editor_Closing);
			this.Load += new System.EventHandler(this.Editor_Load);
			this.Resize += new System.EventHandler(this.Editor_Resize);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.tabs.ResumeLayout(false);
			this.tablist.ResumeLayout(false);
			this.panbig.ResumeLayout(false);
			this.pangrid2s.ResumeLayout(false);
			this.pantop.ResumeLayout(false);
			try
			{
				((System.ComponentModel.ISupportInitialize)(this.grid2)).EndInit();
			}
			catch (Exception evt)
			{
				Syvetix.GSUtils.Logger.WriteToLog(evt.Message);
			}
			this.panbot.ResumeLayout(false);
			try
			{
				((System.ComponentModel.ISupportInitialize)(this.totals2)).EndInit();
			}
			catch(Exception evt)
			{
				Syvetix.GSUtils.Logger.WriteToLog(evt.Message);
			}
			this.panrest.ResumeLayout(false);
			this.panrest.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// Order matters here: the image list must exist before nodes are added, and the tree must
		/// be built before the grids are wired up and the first node is selected.
		/// </summary>
		private void Editor_Load(object sender, System.EventArgs e)
		{
			DateTime	xx = System.DateTime.Now;

			tv.ImageList = new ImageList();
			tv.ImageList.Images.Add(def);
			tv.ImageList.Images.Add(node);
			tv.ImageList.Images.Add(text);
			// If loading fails, LoadXMLFile sets discard and calls Close so that Editor_Closing
			// does not save over the file; the steps below still run.
			LoadXMLFile(xfile);
			grid2.Setgrid2(totals2);
			grid2.Scroll += new System.EventHandler(gridscroll);
			totals2.Scroll += new System.EventHandler(totalsscroll);
			grid2.changedbox = this.txtContents;
			
			// Fillgrid2 compares these entries with headers converted by ToUpper, so they must be
			// written in upper case.
			nontotals.Add("SSN");
			nontotals.Add("ZIP");
			nontotals.Add("ZIPEXTENSION");
			nontotals.Add("EMPLOYMENTCODE");
			nontotals.Add("ESTABLISHMENTNUMBER");
			nontotals.Add("ADDRESS3");
			nontotals.Add("ADDRESS2");
			nontotals.Add("ADDRESS1");
			nontotals.Add("EIN");
			nontotals.Add("TERMINATEDINDICATOR");
			nontotals.Add("STATESUTAID");
			nontotals.Add("COUNTRYCODE");
			nontotals.Add("COUNTRYNAME");
			nontotals.Add("FOREIGNPOSTAL");
			nontotals.Add("BRANCHCODE");
			nontotals.Add("STATEW2ID");
			nontotals.Add("OTHEREIN");
			nontotals.Add("ENTITYID");
			nontotals.Add("TYPEOFENTITYID");

			grid2.nontotals = nontotals;

			DateTime	yy = System.DateTime.Now;

			// Selecting the root raises AfterSelect, and switching to tab 1 (list) raises
			// SelectedIndexChanged; both call RefreshView. The empty catch covers an empty tree
			// left by a failed load.
			try
			{
				tv.SelectedNode = tv.Nodes[0];
				tabs.SelectedIndex = 1;
			}
			catch {}

			DateTime	zz = System.DateTime.Now;

			TimeSpan	ss = yy-xx;
			string	sss = ss.ToString();
			TimeSpan	sss1 = zz-yy;
			string	sss2 = sss1.ToString();
		}

		/// <summary>
		/// Keeps totals2's column selection in step with grid2 when grid2 scrolls. Any exception,
		/// for example a column out of range after Fillgrid2 has shrunk totals2, is ignored.
		/// </summary>
		private void gridscroll(object sender, System.EventArgs ea)
		{
			try
			{
				totals2.ColSel = grid2.ColSel;
			}
			catch (Exception evt)
			{
				evt.ToString();
			}
		}

		private void totalsscroll(object sender, System.EventArgs ea)
		{
		}

		/// <summary>
		/// Tells plain files from encrypted ones by the first byte alone. Encrypted files are
		/// decrypted to fname + ".plain", loaded from there, and the temporary file is deleted.
		/// </summary>
		private void LoadXMLFile(string fname)
		{
			try
			{
				Cursor = Cursors.WaitCursor;

				// try to read .. if first character is <, then it's a plain sequential file such as INFO90 file
				Encrypted = true;
				byte[] first = new byte[2];
				using (FileStream inss = new FileStream(fname, FileMode.Open))
				{
					inss.Read(first, 0, 2);
					inss.Close();
				}
				if (first[0] == '<')
				{
					Encrypted = false;
					LoadDelPlain(fname);
				}
				else
				{
					// regkey is tried first; if that throws (short key, bad padding), the fixed
					// key literal is tried. SaveIt encrypts with that same fixed literal, so files
					// saved by this editor decrypt on the retry.
					try
					{
						Decrypt64(fname, regkey, fname+".plain");
					}
					catch
					{
						Decrypt64(fname, "FALLBACK_KEY_000", fname+".plain");
					}
					LoadDelPlain(fname+".plain");
					File.Delete(fname+".plain");
				}
			}
			catch 
			{
				MessageBox.Show("Can not open the resultant file for editing.", "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				discard = true;
				Close();
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Reads the file twice: first to parse the XML into the tree, then to read the
		/// record-count comment from the file's tail.
		/// </summary>
		private void LoadDelPlain(string fname)
		{
			System.IO.FileStream fs = null;

			try
			{
				Cursor = Cursors.WaitCursor;

				try
				{
                    using (fs = new System.IO.FileStream(fname, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        System.Xml.XmlDocument xd = new XmlDocument();

                        xd.Load(fs);
                        System.Xml.XmlNode r = xd.DocumentElement;

                        tv.Nodes.Clear();

                        // The root TXNode wraps the document element; TraverseDoc adds the nested
                        // records below it.
                        TXNode t = new TXNode(r.Name, r);
                        tv.Nodes.Add(t);
                        TraverseDoc(t);
                        // Expanding the whole tree here means the tree is fully open after every
                        // load and reload.
                        tv.Nodes[0].ImageIndex = 2;
                        t.ExpandAll();
                        fs.Close();
                    }
				}
				catch (Exception evt)
				{
					string s1 = evt.ToString();
					MessageBox.Show("Can not open the resultant file for editing.", "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					discard = true;
					Close();
					return;
				}

				try
				{
                    using (fs = new System.IO.FileStream(fname, System.IO.FileMode.Open))
                    {
                        // The trailer SaveIt writes is "\n<!--" + 10 digits + "-->", 18 bytes
                        // long, so the last 15 bytes are "--" + digits + "-->". Stripping the
                        // markers leaves the digits; for example "--0000000012-->" becomes 12 and
                        // is written back as "0000000012".
                        fs.Seek(fs.Length - 15, System.IO.SeekOrigin.Begin);
                        byte[] b = new byte[100];
                        fs.Read(b, 0, 100);
                        string ss = System.Text.Encoding.ASCII.GetString(b, 0, 100);

                        ss = ss.Replace("-", "");
                        ss = ss.Replace("<", "");
                        ss = ss.Replace(">", "");
                        ss = ss.Replace("!", "");
                        ss = ss.Replace(" ", "");

                        ss = int.Parse(ss).ToString("D10");

                        fs.Close();

                        numemps = "<!--" + ss + "-->";
                    }
				}
				catch (Exception)
				{
					// Replaces the parse error with a message that the outer catch shows as a
					// rendering error before closing with discard set.
					throw new Exception("Error getting the number of records in the saved file.");
				}

				tv.SelectedNode = tv.Nodes[0];
			}
			catch (Exception evt)
			{
				MessageBox.Show("Unexpected Error while rendering the resultant file into a tree. (" + evt.Message + ")", "Error Rendering File", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				discard = true;
				Close();
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Recursively adds each child in the parent's namespace whose IsRecord attribute is
		/// "True". The node label is the element name plus the first '~'-separated piece of
		/// DefineVals, so name EMP with DefineVals "Smith~123" gives "EMP - Smith".
		/// </summary>
		private void TraverseDoc(TXNode parent)
		{
			TXNode t=null;
			foreach (XmlNode n in parent.XNode.ChildNodes)
			{
				if ((n.NamespaceURI == parent.XNode.NamespaceURI) && n.Attributes.GetNamedItem("IsRecord") != null
					&& n.Attributes.GetNamedItem("IsRecord").Value == "True")
				{
					XmlNode t2 = n.Attributes.GetNamedItem("DefineVals");
					t = new TXNode(t2 == null ? n.Name : n.Name + " - " + t2.Value.Split(new char[]{'~'})[0], n);
					t.ImageIndex = 2;
					parent.Nodes.Add(t);
					TraverseDoc(t);
				}
			}
		}

		private void tv_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			RefreshView();
		}

		/// <summary>
		/// The detail tab gets the label and text box form; any other tab gets the grid. Exceptions
		/// are swallowed, so a failed refresh leaves the previous view on screen.
		/// </summary>
		private void RefreshView()
		{
			try
			{
				if (tabs.SelectedTab == tabdetail)
					RefreshDetails();
				else
					RefreshList();
			}
			catch (Exception evt)
			{
				evt.ToString();
			}
		}

		/// <summary>
		/// Finds the label on the text box's row by matching Y coordinates, which works because
		/// RefreshDetails puts each label and its text box at the same pt.Y. The new text is then
		/// written to the Value attribute of the first child named by that label. A label with a
		/// numeric suffix from GetMyTextNodes (such as "ADDR2") matches no child, so the lookup
		/// returns null and the catch reports the save error.
		/// </summary>
		private void DetailChanged(object sender, System.EventArgs ea)
		{
			TextBox	tb = (TextBox) sender;  // this is the textbox whosevalues changed
			TXNode	n = (TXNode) tv.SelectedNode;  // this is the tx node
			if (n == null)
				tv.SelectedNode = tv.Nodes[0];
			XmlNode xn = n.XNode;  // This is the nodes we're viewing...
			System.Windows.Forms.Label l = null;
			foreach (Control c in tabdetail.Controls)
			{
				System.Windows.Forms.Label cc = c as System.Windows.Forms.Label;
				if (cc != null)
				{
					if (cc.Location.Y == tb.Location.Y)
					{
						l = cc;
						break;
					}
				}
			}

			try
			{
				GetFakeAttribNode(xn, l.Text).Attributes["Value"].Value = tb.Text;
			}
			catch (Exception evt)
			{
				GSUtils.Logger.WriteToLog(evt, "Error while saving change.");
				GSUtils.VisualUtils.ShowError("Syvetix could not save this change to your file.  If you are currently using 'Detail' mode, try using the 'List' mode, or vice versa.", "Save Error");
			}
		}

		/// <summary>
		/// The root node gets a summary with the record count. Any other node gets one row per
		/// field, ordered by each field's Start attribute.
		/// </summary>
		private void RefreshDetails()
		{
			menuExport.Enabled = false;

			TXNode	x = (TXNode) tv.SelectedNode;
			tabdetail.Controls.Clear();
			if (x == tv.Nodes[0])
			{
				string	numrec = numemps;
				Label	l1 = new Label();
				l1.Width = 200;
				l1.Text = "This is the data for ";
				l1.Text += x.XNode.Name;
				l1.Location = new Point(10, 10);
				tabdetail.Controls.Add(l1);

				// Strips the comment markers so only the digits are shown; for example
				// "<!--0000000012-->" is shown as "0000000012".
				numrec = numrec.Replace("-", "");
				numrec = numrec.Replace(">", "");
				numrec = numrec.Replace("<", "");
				numrec = numrec.Replace("!", "");
				numrec = numrec.Trim();

				l1 = new Label();
				l1.Width = 500;
				l1.Text = "(Number of elements in file: " + numrec + ")";
				l1.Location = new Point(10, 40);
				tabdetail.Controls.Add(l1);

				return;
			}

			XmlNode	n = x.XNode;
			
			Point	pt = new Point(10, 10);
			Color	c = Color.FromArgb(215, 230, 254);

			// Keys are element names, with numeric suffixes on repeated names; Hashtable key order
			// is unspecified, hence the sort that follows.
			Hashtable ht = GetMyTextNodes(n).atts;
			ArrayList	al = new ArrayList(ht.Keys);
			// bubble sort by attribute start value...

			for (int i=0; i < al.Count; i++)
			{
				for (int j=0; j < al.Count-1;j++)
				{
					string	s1 = (string) al[j];
					string	s2 = (string) al[j+1];
					XmlElement	xe1 = (XmlElement) ht[s1];
					XmlElement	xe2 = (XmlElement) ht[s2];
					string	sval1 = xe1.GetAttribute("Start");
					string	sval2 = xe2.GetAttribute("Start");

					int		x1 = 0;
					int		x2 = 0;

					if (MathUtils.TryInt(sval1, out x1) 
						&& MathUtils.TryInt(sval2, out x2)
						)
					{
						if (x1 > x2)
						{
							string	s = (string)al[j];
							al[j] = al[j+1];
							al[j+1] = s;
						}
					}
				}
			}

			for (int i=0; i < al.Count; i++)
			{
				string	s = (string) al[i];
				Label	l = new Label();
				l.Text = s;
				l.Width = 200;
				l.Location = pt;
				l.BackColor = c;
				l.TextAlign = ContentAlignment.MiddleLeft;

				tabdetail.Controls.Add(l);

				pt.X += l.Width;

				TextBox	t = new TextBox();
				t.BackColor = c;
				t.Location = pt;
				t.Width = 350;
				// The Value attribute is present because GetMyTextNodes keeps only children that
				// have one.
				t.Text = ((XmlElement)ht[s]).Attributes["Value"].Value;
				t.TextChanged += new EventHandler(DetailChanged);
				tabdetail.Controls.Add(t);

				// The label takes the text box's height so each row lines up. Rows are 20 pixels
				// apart, and the two background colors alternate.
				l.Height = t.Height;
				
				c = c == Color.FromArgb(215, 230, 254) ? Color.White : Color.FromArgb(215, 230, 254);
				pt.Y += 20;
				pt.X = 10;
			}
		}

		/// <summary>
		/// Gathers the selected element's direct children whose IsRecord is "True" and whose name
		/// matches the first such child's name, so the grid holds one record type. Each record
		/// becomes a NameAtts through GetMyTextNodes.
		/// </summary>
		private void RefreshList()
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				menuExport.Enabled = true;
				TXNode	n = (TXNode) tv.SelectedNode;
				if (n == null)
				{
					return;
				}

				XmlNode	i = n.XNode;			
				ArrayList	xrows = new ArrayList();

				string	fname = "";

				foreach (XmlNode ch in i.ChildNodes)
				{
					XmlAttribute xa = ch.Attributes["IsRecord"];
					if (xa == null)
					{
						continue;
					}

					if (xa.Value.Trim() != "True")
					{
						continue;
					}

					if (fname == "")
					{
						fname = ch.Name;
					}
					
					if (ch.Name != fname)
					{
						continue;
					}

					xrows.Add(GetMyTextNodes(ch));
				}

				Fillgrid2(xrows);
			}
			catch (Exception evt)
			{
				Syvetix.GSUtils.Logger.WriteToLog("Error during refresh list.", evt);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Row 0 holds headers and column 0 holds record names. The column set and order come from
		/// the first record only, so any later record that lacks one of those fields throws.
		/// </summary>
		private void Fillgrid2(ArrayList xrows)
		{
			// gets a Hashtable of XmlElements, and some text...  Plugs them into the grid
			// in the order of their start attribute.  Puts the index of the XmlElement as the
			// cell tag...
			
			try
			{
				Cursor = Cursors.WaitCursor;

				grid2.Clear();
				grid2.CreateControl();

				// Resets the grid to the single fixed cell before AddItem appends one row per
				// record.
				grid2.Rows = 1;
				grid2.Cols = 1;

				DateTime	s = DateTime.Now;

				grid2.EditAll();
				grid2.AllowUserResizing = MSFlexGridLib.AllowUserResizeSettings.flexResizeColumns;
				totals2.AllowUserResizing = MSFlexGridLib.AllowUserResizeSettings.flexResizeColumns;

				// With no records the grid keeps only its fixed cell, and the text box is cleared.
				if (xrows.Count < 1)
				{
					txtContents.Text = "";
					return;
				}

				for (int i=0; i < xrows.Count; i++)
				{
					NameAtts		nn = (NameAtts) xrows[i];
					grid2.AddItem(nn.name, grid2.Rows);
				}

				NameAtts		na = (NameAtts) xrows[0];

				// One extra column because column 0 holds the record names.
				grid2.Cols = na.atts.Count+1;

				// bubble sort by attribute start value...
				ArrayList al = new ArrayList(na.atts.Keys);
				// Same Start-based bubble sort as RefreshDetails: a pair with a Start that fails
				// to parse keeps its order.
				for (int i=0; i < al.Count-1; i++)
				{
					for (int j=0; j < al.Count-1;j++)
					{
						string	s1 = (string) al[j];
						string	s2 = (string) al[j+1];
						string	sval1 = ((XmlElement) na.atts[s1]).GetAttribute("Start");
						string	sval2 = ((XmlElement) na.atts[s2]).GetAttribute("Start");

						int		x = 0;
						int		y = 0;

						bool	xx = MathUtils.TryInt(sval1, out x);
						bool	yy = MathUtils.TryInt(sval2, out y);

						if (xx && yy)
						{
								
							if (x > y)
							{
								string	tmp = (string)al[j];
								al[j] = al[j+1];
								al[j+1] = tmp;
							}
						}
					}
				}

				// name the columns

				for (int i=1; i <= na.atts.Count; i++)
				{
					string	colname = (string) al[i-1];
					grid2.set_TextArray(i, colname);
				}

				// add data to grid2...
				elegrid2 = new XmlElement[grid2.Cols, grid2.Rows];
				grid2.Visible = false;

				DateTime a = System.DateTime.Now;
				for (int i=1; i <= xrows.Count; i++)
				{
					NameAtts		nn = (NameAtts) xrows[i-1];
					for (int j = 1; j < grid2.Cols; j++)
					{
						string	colname = grid2.GetColHeader(j);
						// Looks up by header text. Suffixed keys such as "ADDR2" match the same
						// occurrence in every record, because GetMyTextNodes numbers repeated
						// names in document order.
						XmlElement	x = (XmlElement) nn.atts[colname];
						elegrid2[j-1, i-1] = x;

						string	xval = string.Empty;

						if (x != null)
						{
							xval = x.Attributes["Value"].Value;
						}
						else
						{
							// blow up
							throw new Exception("Can not display editor in list mode because cannot find an XML element to bind to one of the cells.  Specifically a cell named " + colname + " for row # " + i.ToString());
						}
						grid2[i, j] = xval;
						// Alignment is decided from the last row's value only. An empty value, or
						// one containing any letter, makes the column left aligned; for example
						// "12.50" keeps the default alignment and "N/A" becomes left aligned.
						if (i == xrows.Count)  // have to do it down here, because if we do this before the text is there, it might not do a proper autotype job.
						{
							try
							{
								bool isnum = true;

								if (xval == null || xval.Trim().Length == 0)
								{
									isnum = false;
								}
								else
								{
									foreach (char c in xval)
									{
										if (Char.IsLetter(c))
										{
											isnum = false;
											break;
										}
									}
								}
								if (!isnum)
								{
									grid2.set_ColAlignment(j, 1); // set column to be left aligned
								}
							}
							catch (Exception evt)
							{
								evt.ToString();
							}
						}
					}
				}
				DateTime b = System.DateTime.Now;

				try
				{
					// A resize failure is ignored so the grid still becomes visible.
					ResizeGrids();
				}
				catch (Exception evt)
				{
					evt.ToString();
				}
				grid2.Visible = true;

				TimeSpan ts1 = a-s;  // all this setting up
				TimeSpan ts2 = b-a;

				// fill in the totals row for the columns that can be totalled
				totals2.Rows = 2;
				totals2.Cols = grid2.Cols;
				int	tc = 0;
				for (int i=1; i < totals2.Cols; i++)
				{
					double	tot = grid2.ColTotal(i);
					string	head = grid2.get_TextArray(i);
					if (!nontotals.Contains(head.ToUpper()) && tot.ToString() != "NaN")
					{
						totals2[0, tc] = grid2.get_TextArray(i);
						totals2[1, tc] = tot.ToString();
						totals2.set_ColWidth(tc, grid2.get_ColWidth(i));
						tc++;
					}
				}
				// Shrinks totals2 to the number of columns actually filled.
				totals2.Cols = tc;

				grid2.BorderStyle = MSFlexGridLib.BorderStyleSettings.flexBorderSingle;

                // Make the first cell the default selected cell.
                if (grid2.Rows > 1 && grid2.Cols > 1)
                {
                    grid2.Row = 1;
                    grid2.Col = 1;

                    txtContents.Text = grid2.Text;
                }

				grid2.Visible = true;

				System.DateTime eps = System.DateTime.Now;
				TimeSpan eps2 = eps - b;

			}
			catch (Exception evt)
			{
				throw evt;
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Sets each data column's width to the larger of two estimates: one from the header length
		/// and one from the longer of the first two data values. For header "WAGES" the header
		/// estimate is 350 + (int)(50 * 8.25) = 762; for data "1234567.89" in an 8.25-point font
		/// the data estimate is 350 + 825 = 1175, so 1175 is used.
		/// </summary>
		private void ResizeGrids()
		{
			try
			{
				Cursor = Cursors.WaitCursor;

				grid2.ScrollBars = MSFlexGridLib.ScrollBarsSettings.flexScrollBarNone;

				grid2.Enabled = false;

				grid2.Visible = false;

				totals2.Cols = grid2.Cols;

				ArrayList	totalset = new ArrayList();

				totalset.Add("hey");

				for (int i=1; i < grid2.Cols; i++) 
				{
					string	head = grid2.get_TextArray(i);

					// set width based on name size breakdown...
					int w = 350 + (int) ((head.Length * 10) * 8.25);
					int w2 = 0;
					// The data estimate needs the header row plus two data rows; with fewer rows
					// only the header estimate counts.
					if (grid2.Rows >= 3)
					{
						string	fi = grid2[1, i];
						string	fi2 = grid2[2, i];
						if (fi2.Length > fi.Length)
							fi = fi2;
						w2 = 350 + (int) ((fi.Length * 10) * grid2.Font.SizeInPoints);
					}
					grid2.set_ColWidth(i, w > w2 ? w : w2);
				}

				grid2.ScrollBars = MSFlexGridLib.ScrollBarsSettings.flexScrollBarBoth;

				grid2.Enabled = true;

				grid2.Visible = true;

			}
			catch
			{
				throw;
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Collects the child elements that have a Value attribute and are not marked
		/// Constant="True". Children with IsRecord="1" are skipped. Repeated names get suffixes
		/// starting at 2, so three ADDR children are keyed "ADDR", "ADDR2" and "ADDR3".
		/// </summary>
		private NameAtts GetMyTextNodes(XmlNode x)
		{
			Hashtable ht = new Hashtable();

			foreach (XmlNode y in x.ChildNodes)
			{
				XmlAttribute	xa = y.Attributes["IsRecord"];
				if (xa != null && xa.Value.Trim() == "1")
				{
					string	ss = y.Name;
				}
				else
				{
					xa = y.Attributes["Constant"];
					if (xa != null && xa.Value.Trim() == "True")
					{
						continue;
					}
					xa = y.Attributes["Value"];
					if (xa != null)
					{
						string	s = y.Name;
						string	s2=y.Name;
						int	si = 2;

						while (ht.Contains(s2))
						{
							s2 = s + si.ToString();
							si++;
						}
						ht.Add(s2, y);
					}
				}
			}

			return new NameAtts(x.Name , ht);
		}

		private void tabs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			RefreshView();
		}

		private void tabs_Resize(object sender, System.EventArgs e)
		{
		}

		private void Editor_Resize(object sender, System.EventArgs e)
		{
		}

		// the key is stupid because letters seem to do two things
		// first, the letter is entered, then an additional 
		// field appears which is like the text editiing field
		// in a cell, and it is being tied to this text thing,
		// and the keystrokes are shared, probably through
		// vb interop to grid2.  SO we just don't actually use
		// the grid2's text editor, but we provide our own.  Unfortunately,
		// that means all the shortcut stuff (copy, cut paste) is
		// provided here and the context menu ones, but not
		// the external ones.

		private void grid2_KeyPressEvent(object sender, AxMSFlexGridLib.DMSFlexGridEvents_KeyPressEvent e)
		{
			System.Text.ASCIIEncoding	ae = new ASCIIEncoding();
			char[]						ch = ae.GetChars(new byte[] {(byte) e.keyAscii});

			// With Control held, the grid reports ASCII control codes: 3 for Ctrl+C, 24 for Ctrl+X
			// and 22 for Ctrl+V.
			if (Control.ModifierKeys == Keys.Control)
			{
				if (e.keyAscii == 3) // ctrl + c
				{
					copyhan(null, null);
				}
				if (e.keyAscii == 24) // ctrl + x
				{
					cuthan(null, null);
				}
				if (e.keyAscii == 22) // ctrl + v
				{
					pastehan(null, null);
				}

				return;
			}
			else
			{
				// Other control characters, backspace among them, are ignored here; such edits go
				// through txtContents instead.
				if (Control.ModifierKeys == Keys.Control || Control.ModifierKeys == Keys.Alt || Char.IsControl(ch[0]))
					return;
				// The first key after a selection change replaces the cell text; later keys append
				// to it until grid2_SelChange clears midtype.
				if (grid2.midtype)
				{
					grid2.Text = grid2.Text + ch[0].ToString();
				}
				else
				{
					grid2.midtype = true;
					grid2.Text = ch[0].ToString();
				}
			}
			
			// Setting txtContents fires txtContents_TextChanged, which writes the text into the
			// backing element.
			txtContents.Text = grid2.Text;
		}

		private void grid2_SelChange(object sender, System.EventArgs e)
		{
			txtContents.Text = grid2.Text;

			grid2.midtype = false;

			grid2.BorderStyle = MSFlexGridLib.BorderStyleSettings.flexBorderSingle;

			// A position is added to grid2.selected only while a mouse button or Shift is held;
			// plain keyboard moves only update the text box.
			if (MouseButtons == MouseButtons.None && Control.ModifierKeys != Keys.Shift)
				return;

			grid2.selected.Add(new Point(grid2.Row, grid2.Col));
		}

		private void grid2_SizeChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Pushes text box edits into the current cell and then into that cell's element through
		/// elegrid2.
		/// </summary>
		private void txtContents_TextChanged(object sender, System.EventArgs e)
		{
			if (tabs.SelectedTab != tablist)
				return;  // since we htis on _selectedindexchange, whis
						// doesn't cause a grid2 update, we remove the advance

			if (grid2.Rows < 2)
				return;

			// Skipped when there are no data rows, since row 0 is the header and has no element.
			grid2.Text = txtContents.Text;
		
			XmlElement xe = null;
			try
			{
				xe = elegrid2[grid2.Col-1, grid2.Row-1];
			}
			catch
			{
				return;  // this is where it was failing, because selecting a cell which has no data (like the far bottom right cells of a ragged grid2).
			}
			xe.SetAttribute("Value", txtContents.Text);
		}

		private void grid2_DblClick(object sender, System.EventArgs e)
		{
			string	xe = grid2.Text;

			try
			{
				DateTime.Parse(xe);
			}
			catch(Exception evt)
			{
				evt.ToString();
			}
		}

		/// <summary>
		/// Prepares a cloned record. The DefineNames marker is replaced and DefineVals is emptied,
		/// which assumes DefineVals exists whenever DefineNames does. Every non-constant field
		/// Value is blanked. Nested records with IsRecord="1" get one TXNode per distinct name,
		/// tracked in ht, and are cleared recursively. RefreshView runs at the end of each
		/// recursion level.
		/// </summary>
		private void ClearAtts(XmlNode xe, Hashtable ht, TXNode txn)
		{
			try
			{
				if (xe.Attributes["DefineNames"] != null)
				{
					xe.Attributes["DefineNames"].Value = "(Node Added in Editor)";
					xe.Attributes["DefineVals"].Value = "";
				}

				foreach (XmlNode x in xe.ChildNodes)
				{
					if (x.Attributes["IsRecord"] != null && x.Attributes["IsRecord"].Value.Trim() == "1")
					{
						if (ht[x.Name] == null)
						{
							ht.Add(x.Name, true);
							TXNode txn2 = new TXNode(x.Name, x);

							txn.Nodes.Add(txn2);
							ClearAtts(x, ht, txn2);
						}
						continue;
					}

					if (x.Attributes["Constant"] != null && x.Attributes["Constant"].Value.Trim() == "True")
						continue;

					if (x.Attributes["Value"] != null)
						x.Attributes["Value"].Value = "";
				}
				RefreshView();
			}
			catch(Exception evt)
			{
				evt.ToString();
				MessageBox.Show("Error while clearing attributes.", "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		/// <summary>
		/// Deletes the record that owns the current grid cell: the cell element's parent is removed
		/// from the DOM, then the tree child wrapping it, and RefreshView rebuilds the grid without
		/// it. Errors, such as a header cell being current, are swallowed.
		/// </summary>
		private void DelRow(object o, EventArgs ea)
		{
			// the currently highlighted node in grid2 is selected for deleteion.
			// delete it, then remove the node from the tv.SelectedNode.XNode.childnodes

			try
			{
				if (grid2.Rows == 0 || tv.SelectedNode == null)
					return;

				XmlNode		xn = elegrid2[grid2.Col-1, grid2.Row-1].ParentNode;
				xn.ParentNode.RemoveChild(xn);
				// just collapse, unexpand the parent, and the row will disappear...

				TXNode	txn = null;
				TXNode	parn = (TXNode) tv.SelectedNode;

				foreach (TXNode txn2 in parn.Nodes)
				{
					if (txn2.XNode == xn)
					{
						txn = txn2;
						break;
					}
				}

				parn.Nodes.Remove(txn);

				RefreshView();
			}
			catch (Exception evt)
			{
				evt.ToString();
			}
		}

		/// <summary>
		/// Removes the selected tree node's element from its parent in the DOM and then the node
		/// from the tree. Errors are swallowed.
		/// </summary>
		private void DelNode(object o, EventArgs ea)
		{
			// the currently selected node in the tree is selected for deleteion.
			// delete it, then remove the node from its parent in the tree

			try
			{
				if (tv.SelectedNode == null)
					return;

				XmlNode		xn = ((TXNode)tv.SelectedNode).XNode;
				xn.ParentNode.RemoveChild(xn);
				// just collapse, unexpand the parent, and the node will disappear...
				TXNode	txn = (TXNode) tv.SelectedNode;
				txn.Parent.Nodes.Remove(txn);

				RefreshView();
			}
			catch (Exception evt)
			{
				evt.ToString();
			}
		}

		/// <summary>
		/// Deep-clones the record that owns the current cell, clears it with ClearAtts, and inserts
		/// it right after the original in the DOM and under the selected tree node.
		/// </summary>
		private void AddRow(object o, EventArgs ea)
		{
			// the currently highlighted node in grid2 is selected for cloning/
			// clone it, clearing all text nodes, then insert it after
			// the selected...

			XmlNode		oxn = null;
			XmlNode		xn = null;
			XmlNode		parn = null;
			if (grid2.Rows > 1)
			{
				oxn = elegrid2[grid2.Col-1, grid2.Row-1].ParentNode;
				xn = oxn.Clone();
				parn = oxn.ParentNode; // should always be 'opers'
			}
			else
				return;
			// this is how we'll insert it into the tv tree ...

			TXNode	parntv = (TXNode) tv.SelectedNode;

			TXNode	txn = new TXNode(xn.Name, xn);
			// ImageIndex 1 is the second image added in Editor_Load.
			txn.ImageIndex = 1;
			Hashtable	ht = new Hashtable();

			ClearAtts(xn, ht, txn);
			parn.InsertAfter(xn, oxn);

			int i=0;

			// Scans the tree children from last to first for the node wrapping the original
			// record; i is left at that node's index.
			for (i = parntv.Nodes.Count-1; i >= 0; i--)
				if (((TXNode)parntv.Nodes[i]).XNode == oxn)
					break;

			// set TXNode index to clone of where this guy was...

			if (i == 0)
				parntv.Nodes.Add(txn);
			else
				parntv.Nodes.Insert(i+1, txn);

			parntv.ExpandAll();

			RefreshView();

			return;
		}

		// the editing system relies on "XmlElement[,] elegrid2" to have 
		// an array of XmlElements which align to the grid2 cells.  This array
		// is used exclusively to allow text changes to be pushed back
		// into the DOM.  Therefore, named sorts of text move in the grid2
		// don't get this update.  These two methods will call "XmlElement swap"
		// every time grid2.swaprows() is called, or grid2.swapcells().
		// THESE FUNCTIONS ARE FOR GRID2 CELLS ONLY
		private void EleSwap(int r1, int c1, int r2, int c2)
		{
			// elegrid2 is indexed [column, row], the reverse of the (row, column) parameter order.
			XmlElement	xt = elegrid2[c1, r1];
			elegrid2[c1, r1] = elegrid2[c2, r2];
			elegrid2[c2, r2] = xt;
		}

		private void EleSwapRow(int row1, int row2, int cols)
		{
			for (int i = 0; i < cols; i++)
			{
				EleSwap(row1, i, row2, i);
			}
		}

		
		// THESE FUNCTIONS ARE FOR GRID2 CELLS ONLY
		private void EleSort(int col, int rows, int cols)
		{
			for (int i=0; i < rows; i++)
			{
				for (int j=0; j < rows-1; j++)
				{
					XmlElement	xe1 = elegrid2[col, j];
					XmlElement	xe2 = elegrid2[col, j+1];

					string	i1 = xe1.GetAttribute(("Value"));
					string	i2 = xe2.GetAttribute(("Value"));

					if (i1.CompareTo(i2) > 0)
					{
						EleSwapRow(j, j+1, cols);
					}
				}
			}
		}
		
		private void Swapgrid2Cells(int r1, int c1, int r2, int c2)
		{
			string	xt = grid2[r1, c1];
			grid2[r1, c1] = grid2[r2, c2];
			grid2[r2, c2] = xt;
		}

		/// <summary>
		/// Swaps data columns 1 to Cols-1 only, leaving the record names in column 0 in place.
		/// </summary>
		private void Swapgrid2Row(int row1, int row2)
		{
			for (int i = 1; i < grid2.Cols; i++)
			{
				Swapgrid2Cells(row1, i, row2, i);
			}
		}

		/// <summary>
		/// After EleSort has reordered elegrid2, rewrites every data cell's text from the element
		/// it now maps to. Column 0's record names are not rewritten.
		/// </summary>
		private void grid2Sort(int coltosort)
		{
			for (int i=1; i < grid2.Cols; i++)
			{
				for (int j = 1; j < grid2.Rows; j++)
				{
					if (elegrid2[i-1, j-1] != null)
					{
						string	n = elegrid2[i-1, j-1].GetAttribute("Value");
						grid2[j, i] = n;
					}
				}
			}
		}

		/// <summary>
		/// Returns the first child whose name is exactly attname, or null when there is none.
		/// </summary>
		private XmlNode GetFakeAttribNode(XmlNode xn, string attname)
		{
			foreach (XmlNode x in xn.ChildNodes)
			{
				if (x.Name == attname)
				{
					return x;
				}
			}
			return null;
		}

		private string GetFakeAttrib(XmlNode xn, string attname)
		{
			foreach (XmlNode x in xn.ChildNodes)
			{
				if (x.Name == attname)
				{
					return x.Attributes["Value"].Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Rebuilds the selected tree node's children in elegrid2's new row order, labelling them
		/// as TraverseDoc does. Each row's record is found through the parent of its entry in
		/// elegrid2 column 1.
		/// </summary>
		private void TreeSort(string attname)
		{
			TXNode	parntv = (TXNode) tv.SelectedNode;

			if (parntv.Nodes.Count == 0)
				return;

			parntv.Nodes.Clear();

			for (int i = 0; i < grid2.Rows; i++)
			{
				if (elegrid2[1, i] != null)
				{
					XmlNode		xn = elegrid2[1, i].ParentNode;
					XmlNode		dv = xn.Attributes.GetNamedItem("DefineVals");
					TXNode	txn = new TXNode(dv == null ? xn.Name : xn.Name + " - " + dv.Value.Split(new char[]{'~'})[0], xn);
					txn.ImageIndex = 2;
					parntv.Nodes.Add(txn);
				}
			}
			parntv.ExpandAll();
		}

		/// <summary>
		/// Sorts in three steps that must stay in this order: the element map first, then the grid
		/// text read back from it, then the tree rebuilt from it. The grid is hidden during the
		/// sort.
		/// </summary>
		private void SortCol(object o, EventArgs ea)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				grid2.Visible = false;
				grid2.Turn(false);

				Application.DoEvents();

				DateTime s = System.DateTime.Now;
				EleSort(grid2.Col-1, grid2.Rows-1, grid2.Cols-1);
				DateTime ss = System.DateTime.Now;
				grid2Sort(grid2.Col);
				DateTime sss = System.DateTime.Now;
				TreeSort(grid2.GetColHeader(grid2.Col));
				DateTime ssss = System.DateTime.Now;

				TimeSpan	t1 = ss - s;
				TimeSpan	t2 = sss - ss;
				TimeSpan	t3 = ssss - sss;

				Application.DoEvents();

				grid2.Turn(true);
				grid2.Visible = true;
			}
			catch
			{
				throw;
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void grid2_MouseUpEvent(object sender, AxMSFlexGridLib.DMSFlexGridEvents_MouseUpEvent e)
		{
			// Button 2 is the right mouse button in the grid's mouse event.
			if (e.button == 2)
			{
				ContextMenu cm = new ContextMenu();

				cm.MenuItems.Add(new MenuItem("Cut", new System.EventHandler(cuthan)));
				cm.MenuItems.Add(new MenuItem("Copy", new System.EventHandler(copyhan)));
				cm.MenuItems.Add(new MenuItem("Paste", new System.EventHandler(pastehan)));
				cm.MenuItems.Add(new MenuItem("-"));
				cm.MenuItems.Add(new MenuItem("Sort", new System.EventHandler(SortCol)));
				cm.MenuItems.Add(new MenuItem("Add Row", new System.EventHandler(AddRow)));
				cm.MenuItems.Add(new MenuItem("Del Row", new System.EventHandler(DelRow)));

				cm.Show(tabs, tabs.PointToClient(Control.MousePosition));
			}
		}

		/// <summary>
		/// Writes to the chosen path through SaveIt and leaves xfile unchanged. The copy is
		/// re-encrypted if the source was encrypted.
		/// </summary>
		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog	sd = new SaveFileDialog();
			sd.Filter = "Merged File (*.mgd)|*.mgd";
			if (sd.ShowDialog() != DialogResult.OK)
				return;
			SaveIt(sd.FileName);
		}

		/// <summary>
		/// Builds a fresh document: a root element named after the root tree node's text (the
		/// original root name), with its attributes copied, and every child element deep-copied
		/// through SaveNode. The record-count trailer is appended after saving.
		/// </summary>
		private void SaveIt(string filename)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				XmlDocument xd = new XmlDocument();

				TXNode txn = (TXNode) tv.Nodes[0];
				XmlNode r = txn.XNode;

				XmlElement xe = xd.CreateElement(txn.Text);
				
				foreach (XmlAttribute xat in r.Attributes)
				{
					xe.SetAttribute(xat.Name, xat.Value);
				}

				foreach (XmlElement x in r.ChildNodes)
				{
					SaveNode(xd, xe, x);
				}
			
				xd.AppendChild(xe);
			
				try
				{
					// A save failure only shows a message; the trailer and encryption steps still
					// run afterwards.
					xd.Save(filename);
				}
				catch(Exception evt)
				{
					evt.ToString();
					MessageBox.Show("Error while saving new file.");
				}

				// add the end...

				FileStream	xs = new FileStream(filename, System.IO.FileMode.Append);
				// The leading newline keeps the trailer's digits within the last 15 bytes that
				// LoadDelPlain reads back.
				byte[]	trailer = System.Text.Encoding.ASCII.GetBytes("\n" + numemps);
				xs.Write(trailer, 0, trailer.Length);
				xs.Close();

				if (Encrypted)
				{
					// Encrypts the whole saved file, trailer included, with the fixed key literal
					// and overwrites it in place.
					byte[] ba = Encrypt64(filename, "FALLBACK_KEY_000");

					FileStream fs = new FileStream(filename, FileMode.Create);
					fs.Write(ba, 0, ba.Length);
					fs.Close();
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}


		/// <summary>
		/// Files over 30,000,000 bytes, or a call with the pass-through key literal, are copied
		/// unchanged to targ after any existing target is deleted. Otherwise the file is
		/// DES-decrypted with an 8-byte key from characters 0 to 7 and an IV from characters 8 to
		/// 15, read as text and written to targ as UTF-8. Exceptions go to the caller, which drives
		/// the key retry in LoadXMLFile.
		/// </summary>
		private void Decrypt64(string fname, string skey, string targ)
		{
                    FileInfo fi = new FileInfo(fname);
                    if (fi.Length > 30000000 || skey == "PASSTHRU_KEY_000")
                    {
                        if (System.IO.File.Exists(targ))
                        {
                            try
                            {
                                System.IO.File.Delete(targ);
                            }
                            catch
                            {
                            }
                        }
                        System.IO.File.Copy(fname, targ);
                        return;
                    }

                    using (System.IO.FileStream inS = new FileStream(fname, FileMode.Open, FileAccess.Read))
                    {
                        byte[] key = System.Text.Encoding.ASCII.GetBytes(skey.Substring(0, 8));
                        byte[] iv = System.Text.Encoding.ASCII.GetBytes(skey.Substring(8, 8));

                        DESCryptoServiceProvider des = new DESCryptoServiceProvider();

                        ICryptoTransform ed = des.CreateDecryptor(key, iv);

                        using (CryptoStream s = new CryptoStream(inS, ed, CryptoStreamMode.Read))
                        {
                            // The buffer is sized by the encrypted file's length, which
                            // ReadBlock's count n then narrows to the characters actually decoded.
                            char[] b = new char[inS.Length];
                            using (System.IO.StreamReader h = new System.IO.StreamReader(s))
                            {
                                int n = h.ReadBlock(b, 0, b.Length);
                                s.Close();
                                des.Clear();

                                using (FileStream outS = new FileStream(targ, FileMode.Create))
                                {
                                    byte[] bb = System.Text.Encoding.UTF8.GetBytes(b, 0, n);
                                    outS.Write(bb, 0, bb.Length);
                                    outS.Close();
                                }
                            }
                        }
                    }
		}

		/// <summary>
		/// Reads the whole file, then returns it unchanged if it is over 30,000,000 bytes or the
		/// key is the pass-through literal. Otherwise it encrypts through "encrypt.dat", a relative
		/// path in the current directory, reads that back and deletes it. The caller writes the
		/// returned bytes.
		/// </summary>
		private byte[] Encrypt64(string fname, string skey)
		{
			byte[]	b = null;

			FileStream	inS = new FileStream(fname, FileMode.Open);
			b = new byte[inS.Length];
			inS.Read(b, 0, (int) inS.Length);
			inS.Close();
			
			if (b.Length > 30000000 || skey == "PASSTHRU_KEY_000")
			{
				return b;
   			}

			byte[] key = System.Text.Encoding.ASCII.GetBytes(skey.Substring(0, 8));
			byte[] iv = System.Text.Encoding.ASCII.GetBytes(skey.Substring(8, 8));

			DESCryptoServiceProvider	des = new DESCryptoServiceProvider();

			inS = new FileStream("encrypt.dat", FileMode.Create, FileAccess.Write);

			ICryptoTransform ed = des.CreateEncryptor(key, iv);

			CryptoStream s = new CryptoStream(inS, ed, CryptoStreamMode.Write);

			s.Write(b, 0, b.Length);
			s.Close();
			inS.Close();
			des.Clear();

			inS = new FileStream("encrypt.dat", FileMode.Open);
			b = new byte[inS.Length];
			inS.Read(b, 0, b.Length);
			inS.Close();
			try
			{
				File.Delete("encrypt.dat");
			}
			catch (Exception)
			{
			}
			return b;
		}

		/// <summary>
		/// Recursively copies an element and its attributes into the new document. Only element
		/// children are copied, so comments and text inside an element are not carried over.
		/// </summary>
		private void SaveNode(XmlDocument xd, XmlElement tobeParent, XmlElement oldNode)
		{
			XmlElement xe = xd.CreateElement(oldNode.Name);
			
			try
			{
			foreach (XmlAttribute xat in oldNode.Attributes)
			{
				xe.SetAttribute(xat.Name, xat.Value);
			}
			
			tobeParent.AppendChild(xe);

			foreach (object ob in oldNode.ChildNodes)  // need to step through each node in case a comment is in the data (OFFALIAS for example)
			{
				XmlElement ch = ob as XmlElement;

				if (ch == null)
				{
					oldNode.ToString();
				}

				else
				{
					try
					{
						SaveNode(xd, xe, ch);
					}
					catch(Exception evt)
					{
						evt.ToString();
						throw;
					}
				}
			}
			}
			catch(Exception evt)
			{
				evt.ToString();
				throw;
			}
	
		}

		/// <summary>
		/// Saves in place, then invokes td with the saved path, company name and key, then reloads
		/// from the same path. The reload re-detects encryption and rebuilds the tree.
		/// </summary>
		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				// sort of like done...
				SaveIt(xfile);

				td.Invoke(xfile, compname, regkey);

				LoadXMLFile(xfile);
			}
			catch
			{
				throw;
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			// save work and close...
			Close();
		}

		/// <summary>
		/// Every close saves over xfile unless discard was set by Discard Changes or by a failed
		/// load.
		/// </summary>
		private void Editor_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (discard)
				return;
			SaveIt(xfile);
		}

		/// <summary>
		/// A right click first selects the node under the pointer, which refreshes the view, so Del
		/// Node acts on that node. Clicking empty space leaves no node selected, and DelNode then
		/// returns without changes.
		/// </summary>
		private void tv_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				tv.SelectedNode = tv.GetNodeAt(tv.PointToClient(Control.MousePosition));
				ContextMenu cm = new ContextMenu();
				cm.MenuItems.Add(new MenuItem("Del Node", new System.EventHandler(DelNode)));

				cm.Show(tv, tv.PointToClient(Control.MousePosition));
			}
		}

		/// <summary>
		/// Puts the current cell's text on the clipboard and empties the cell.
		/// </summary>
		public void cuthan(object o, System.EventArgs ea)
		{
			Clipboard.SetDataObject(grid2.Text);
			grid2.Text = "";
		}
		
		public void copyhan(object o, System.EventArgs ea)
		{
			Clipboard.SetDataObject(grid2.Text);
		}
		
		/// <summary>
		/// Pasting also sets txtContents, which writes the new text into the cell's element.
		/// </summary>
		public void pastehan(object o, System.EventArgs ea)
		{
			IDataObject idatobj = Clipboard.GetDataObject();
			if(idatobj.GetDataPresent(DataFormats.Text))
			{
				grid2.Text = (string) idatobj.GetData(DataFormats.Text);
				txtContents.Text = grid2.Text;
			}
		}


		private void grid2_Scroll(object sender, System.EventArgs e)
		{
		}

		private void grid2_ClickEvent(object sender, System.EventArgs e)
		{
		}

		private void tabs_SizeChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Writes the grid's data rows as tab-separated lines to the chosen .xls file, leaving out
		/// header row 0 and name column 0, then starts the program named in the Process.Start call
		/// on that file.
		/// </summary>
		private void menuExport_Click(object sender, System.EventArgs e)
		{
			StreamWriter	sw = null;
			SaveFileDialog	sfd = null;

			try
			{
				sfd = new SaveFileDialog();
				sfd.Filter = "Excel File (*.xls)|*.xls";
				sfd.Title = "Pick a name for the excel file...";

				if (sfd.ShowDialog() != DialogResult.OK)
					return;

				sw = new StreamWriter(sfd.FileName);
			}
			catch (Exception evt2)
			{
				evt2.ToString();

				// maybe it's already open...
				foreach (Process p in Process.GetProcesses())
				{
					p.ToString();
					string		title = p.MainWindowTitle;
					if (title.IndexOf(Path.GetFileName(sfd.FileName)) != -1)
					{
						// bail
						System.Windows.Forms.MessageBox.Show("Unable to export to that file, \"" + title + "\" has the file open and locked.", "Error During Export", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						// The file dialog can change the current directory; resetting it to the
						// assembly's folder matters because Encrypt64 uses a relative temporary
						// path.
						Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
						return;
					}
				}

				System.Windows.Forms.MessageBox.Show("Unable to export to that file.", "Error During Export", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
				return;
			}

			string	xline="";

			for (int i=1; i < grid2.Rows; i++)
			{
				for (int j=1; j < grid2.Cols; j++)
				{
					xline += grid2[i, j];
					if (j < grid2.Cols-1)
						xline += "\t";
				}
				sw.WriteLine(xline);
				xline = "";
			}

			sw.Close();

			try
			{
				System.Diagnostics.Process.Start("excel.exe", "\"" +  sfd.FileName + "\"");
			}
			catch (Exception)
			{
				System.Windows.Forms.MessageBox.Show("The data has been exported to the selected file, but Excel could not be launched.  Ensure that excel is properly installed on your system.  You may also open the file manually.", "Error Launching Excel", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
		}

		private void grid2_Enter(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Sets discard before closing so that Editor_Closing returns without saving.
		/// </summary>
		private void menuItem6_Click(object sender, System.EventArgs e)
		{
			// discard changes...close without saving work.
			discard = true;
			Close();
		}
	}
}
