/*
 * Shows and prints a transmittal form for one spec id. The constructor takes the first transmittal
 * form the service returns and merges its XML spec with the source file's data under a 32-byte
 * header. It compresses the result into a .gsf file beside the source, then reads that file back,
 * strips its trailing record and parses the XML. That parse fills a box-definition cache, the
 * Common and first Form box collections and the metafile name, which MetaBox displays. HaveForm
 * reports whether setup succeeded, and printing redraws the metafile image and box values onto one
 * page.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Drawing.Printing;
using Syvetix.StandAloneFiler;
using Syvetix.Cosmos;
using Syvetix.GSUtils;
using GSClientSecurityCommon;
using System.Text;
namespace Syvetix.Diskette
{
	/// <summary>
	/// Summary description for TransmittalScreen.
	/// </summary>
	public class TransmittalScreen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu menu;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuPrint;
		private System.Windows.Forms.MenuItem menuExit;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		#region My Variables
		private byte[] specbytes;
		private MetaBox metapb;
		private string sourcefile;
		private string path;
		private string warning;
		/// <summary>
		/// False when the service lists no form or any setup step throws; the constructor swallows
		/// the exception, so this flag is the only sign of failure.
		/// </summary>
		public bool HaveForm;

		private MemoryStream ms;
		/// <summary>
		/// Next torder given to NodeDefs whose torder is int.MaxValue; starts at 0 and rises by one
		/// each time.
		/// </summary>
		private int nodedeftab;
		private string metafile;
		/// <summary>
		/// NodeDef BoxInfos keyed by boxid, filled during the same pass that reads the boxes.
		/// </summary>
		public Hashtable bicache = new Hashtable();
		private BoxInfoCollection CommonBoxCollection;
		private BoxInfoCollection FormBoxCollection;
		#endregion
		
		public TransmittalScreen(int specid,string sourcefile)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			try
			{
				SetupInfo(specid,sourcefile);
				if (!HaveForm) return;
				CreateForm();
			}
			catch
			{
				HaveForm = false;
			}
		}
		
		/// <summary>
		/// Uses only the first TransFormInfo. Its transname becomes the window title, which
		/// CreateForm also uses as the .gsf file name, so this must run first.
		/// </summary>
		private void SetupInfo(int specid,string sourcefile)
		{
			GSClientSecurityCommon.GSSecureService.TransFormInfo[] ret = GSSubmitterUtils.GSService.GetTransForms(specid);
			if (ret.Length == 0)
			{
				HaveForm = false;
				return;
			}
			else HaveForm = true;
			GSClientSecurityCommon.GSSecureService.TransFormInfo tfi = ret[0]; 

			this.Text = tfi.transname;
			specbytes = tfi.specbytes;

			
			this.sourcefile = sourcefile;
			this.path = Path.GetDirectoryName(sourcefile);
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TransmittalScreen));
			this.menu = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuPrint = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.metapb = new Syvetix.Cosmos.MetaBox();
			this.SuspendLayout();
			// 
			// menu
			// 
			this.menu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				 this.menuItem1});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuPrint,
																					  this.menuExit});
			this.menuItem1.Text = "&File";
			// 
			// menuPrint
			// 
			this.menuPrint.Index = 0;
			this.menuPrint.Text = "&Print";
			this.menuPrint.Click += new System.EventHandler(this.menuPrint_Click);
			// 
			// menuExit
			// 
			this.menuExit.Index = 1;
			this.menuExit.Text = "&Exit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// metapb
			// 
			this.metapb.AllowScroll = false;
			this.metapb.AutoScroll = true;
			this.metapb.BackColor = System.Drawing.Color.Gray;
			this.metapb.Dock = System.Windows.Forms.DockStyle.Fill;
			this.metapb.Location = new System.Drawing.Point(0, 0);
			this.metapb.Name = "metapb";
			this.metapb.Size = new System.Drawing.Size(672, 561);
			this.metapb.TabIndex = 1;
			this.metapb.ViewStyle = Syvetix.Cosmos.ViewStyles.FitToWidth;
			this.metapb.Zoom = 0F;
			// 
			// TransmittalScreen
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(672, 561);
			this.Controls.Add(this.metapb);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.menu;
			this.Name = "TransmittalScreen";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TransmittalScreen";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.TransmittalScreen_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void menuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Writes '&lt;title&gt;.gsf' into the source file's directory, overwriting any file of
		/// that name, then DecryptGSF reads that same file back and its XML part feeds
		/// LoadFirstForm.
		/// </summary>
		private void CreateForm()
		{
			string tmpfile = Path.Combine(path, this.Text + ".gsf");

			XmlTextReader xtr = new XmlTextReader(new MemoryStream(specbytes));

			//combine it with the data
			byte[] btFormatID =	Encoding.ASCII.GetBytes("1".PadLeft(8,'0'));
			byte[] btFieldSep =	Encoding.ASCII.GetBytes("4".PadLeft(8,'0'));
			byte[] btFileSepChar = Encoding.ASCII.GetBytes("8000".PadLeft(8,'0'));
			byte[] btCodePage = Encoding.ASCII.GetBytes("1".PadLeft(8,'0'));
			// btAll holds four fields at offsets 0, 8, 16 and 24, each eight ASCII digits
			// left-padded with zeros, e.g. "8000" becomes "00008000".
			byte[] btAll = new byte[32];
			btFormatID.CopyTo(btAll,0);
			btFieldSep.CopyTo(btAll,8);
			btFileSepChar.CopyTo(btAll,16);
			btCodePage.CopyTo(btAll,24);

			byte[] bytesBefore = File.ReadAllBytes(SyveTix.DataMerge.Merge(xtr, sourcefile, btAll));

			//compress it
			byte[] comp = Crypto.CompressToBytes(bytesBefore);

			//use FileStream to create a file, and save the compressed array using its Write() method.
			FileStream fs = new FileStream(tmpfile,FileMode.Create);
			fs.Write(comp,0,comp.Length);
			fs.Close();

			//decrypt the .gsf we created
			GSClientSecurityCommon.GSSecureService.ServiceFormRegistrationInfo sfri = null;
			ms = DecryptGSF(tmpfile, out sfri);

			//load the first form (also loads the first meta)
			LoadFirstForm(ms);
			ms.Close();
		}
		
		/// <summary>
		/// Hashtable.Add throws on a boxid already present, so a repeated NodeDef boxid ends setup
		/// through the constructor's catch.
		/// </summary>
		private void AddToBICache(BoxInfo bi)
		{
			if (bi.torder == int.MaxValue) bi.torder = nodedeftab++;
			bicache.Add(bi.boxid, bi);
		}

		private BoxInfo RetrieveFromBICache(string boxid)
		{
			return (BoxInfo)bicache[boxid];
		}
		
		/// <summary>
		/// One forward pass: NodeDefs are cached as they are met, so a short FormBox can only use a
		/// NodeDef that comes before it in the document. The pass stops after the first Form.
		/// </summary>
		private void LoadFirstForm(MemoryStream ms)
		{
			XmlTextReader xtr= new XmlTextReader(ms);

			//read in the document stream, looking for the first image
			//move the reader up to that location, and proceed with the image load
			FormBoxCollection = new BoxInfoCollection();
			CommonBoxCollection = new BoxInfoCollection();

			#region Main Reading Loop
			while(xtr.Read())
			{		
				//if we find a <NodeDef... tag, make a BoxInfo for it, and add it to the list			
				if(xtr.NodeType == XmlNodeType.Element && xtr.Name == "NodeDef")
				{
					BoxInfo bi = new BoxInfo(xtr);
					AddToBICache(bi);
				}
				if(xtr.NodeType == XmlNodeType.Element && xtr.Name == "FormSet")
				{
					string val = xtr.GetAttribute("ShowEmployeeWarning");
					if(val != null)
					{
						// Trimmed values starting with T or Y in any case, or exactly "1", turn
						// the warning on; any other value or a missing attribute leaves it null.
						if(val.Trim().ToUpper().StartsWith("T") || val.Trim() == "1" || val.Trim().ToUpper().StartsWith("Y"))
						{
							warning = "This transmittal form contains fields for employee details (SSN, wages, etc).  Since this information exists inside of your E-File, this section should be ignored.";
						}
					}
				}

				if(xtr.NodeType == XmlNodeType.Element && xtr.Name == "Common")
				{
					GetBoxInfosFromXML(xtr,CommonBoxCollection,"1");
				}

				if (xtr.NodeType == XmlNodeType.EndElement && xtr.Name == "Form") break;

				if(xtr.NodeType == XmlNodeType.Element && xtr.Name == "Form")
				{
					GetBoxInfosFromXML(xtr,FormBoxCollection,"1");
					break;
				}
			}

			#endregion Main Reading Loop
			xtr.Close();

			//now, load the first meta control, and add the common BoxInfos to it
			try
			{
				// metafile is only known after the loop, since GetBoxInfosFromXML sets it. A load
				// failure counts as no form, and no boxes are added.
				metapb.LoadMeta(metafile,100);
			}
			catch
			{
				HaveForm = false;
				return;
			}

			try
			{
				metapb.AddBoxInfos(CommonBoxCollection.GetBoxInfos(), FormBoxCollection.GetBoxInfos());
			}
			catch(Exception ex)
			{
				MessageBox.Show("Error while displaying form.  More information: " + ex.Message,
					"Form Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void TransmittalScreen_Load(object sender, System.EventArgs e)
		{
			if(this.warning != null)
				MessageBox.Show(warning, "Ignore Employee Section", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		#region Decrypt()
		/// <summary>
		/// The decompressed bytes end with a 32-byte record followed by originalLength more bytes;
		/// the XML is everything before them. E.g. 1000 bytes with originalLength 100: the record
		/// starts at 868 and the stream covers bytes 0 to 867.
		/// </summary>
		MemoryStream DecryptGSF(string gsffile, out GSClientSecurityCommon.GSSecureService.ServiceFormRegistrationInfo sfri)
		{
			int originalLength;

            byte[] btDecompressed = Crypto.DecompressToBytes(gsffile, out originalLength);

			int lengthAfterShaveOfOffSFRI = btDecompressed.Length - originalLength - 32;

            sfri = GetSFRIFromBytes(btDecompressed, lengthAfterShaveOfOffSFRI);

			return new MemoryStream(btDecompressed,0,btDecompressed.Length - originalLength - 32);
		}

		/// <summary>
		/// Parses the first three of four 8-byte ASCII fields at offset, +8, +16 and +24, so
		/// "00000042" gives 42. A non-numeric field or an offset past the array ends in one generic
		/// exception.
		/// </summary>
		private GSClientSecurityCommon.GSSecureService.ServiceFormRegistrationInfo GetSFRIFromBytes(byte [] ba, int offset)
		{
			GSClientSecurityCommon.GSSecureService.ServiceFormRegistrationInfo sfri = new GSClientSecurityCommon.GSSecureService.ServiceFormRegistrationInfo();
			
			try
			{
				String parentid = new string(Encoding.ASCII.GetChars(ba,offset,8));
				String formregid = new string(Encoding.ASCII.GetChars(ba,offset+8,8));
				String maxemps = new string(Encoding.ASCII.GetChars(ba,offset+16,8));
				String reflabel = new string(Encoding.ASCII.GetChars(ba,offset+24,8));

				sfri.parentcompid = int.Parse(parentid);
				sfri.formregistrationid = int.Parse(formregid);
				sfri.maxemps = int.Parse(maxemps);
			}
			catch
			{
				throw new Exception("An error occured processing the .gsf file, it may not be a valid file.");
			}
			return sfri;
		}
		#endregion
		#region Get BoxInfos From XML
		/// <summary>
		/// Reads from just inside a Common or Form element to its end tag, adding each FormBox or
		/// CommonFormBox on the wanted page to bic. inheaderBox is true between a box's start and
		/// end tags, so only text inside a box becomes its val. metafile is overwritten at every
		/// Page, including pages then skipped, so the last Page read wins.
		/// </summary>
		public void GetBoxInfosFromXML(XmlTextReader xtr, BoxInfoCollection bic, string page)		
		{
			//This method also sets this.metafile.  At the time of writing, it is assumed that a Form/Form
			//Set will all come from the same metafile.
			
			bool inheaderBox = false;
			BoxInfo bi = null;
			while(xtr.Read())   //for each tag...	
			{				
				if ((xtr.Name == "Common" || xtr.Name == "Form") && xtr.NodeType == XmlNodeType.EndElement) break;
				#region Form Header Object
				if(xtr.NodeType == XmlNodeType.EndElement)
				{
					if(xtr.Name == "FormBox" ||
						xtr.Name == "CommonFormBox")
						inheaderBox = false;
				}
				#endregion
				
				#region Page
				if (xtr.NodeType == XmlNodeType.Element && xtr.Name == "Page")
				{
					this.metafile = xtr.GetAttribute("MetaFile");
				}
				#endregion

				#region want pages we want
				// Number is compared as a string, so "01" or a missing Number does not match "1".
				if (xtr.Name == "Page" && xtr.NodeType == XmlNodeType.Element &&
					xtr.GetAttribute("Number") != page)
				{
					// Advances the reader to the end tag of the unwanted Page, so its boxes are
					// never read. A self-closing Page has no end tag: the reader stays on it.
					while(true)
					{
						if (xtr.Name == "Page" && (xtr.NodeType == XmlNodeType.EndElement || xtr.IsEmptyElement)) break;
						xtr.Read();
					}
				}
				else
				#endregion
				{

					#region Element
					if(xtr.NodeType == XmlNodeType.Element)
					{
						if(xtr.Name == "FormBox" || xtr.Name == "CommonFormBox")
						{
							//if we found a perfect box info, let's load the perfect one
							if (xtr.AttributeCount > 3)
							{
								bi = new BoxInfo(xtr);
							}
								//sloppy box info, serialize from the cache.
							else
							{
								// Short boxes refer by BoxID to an earlier NodeDef; a missing one
								// is reported and the box skipped.
								BoxInfo cached = RetrieveFromBICache(xtr.GetAttribute("BoxID"));
								if (cached == null)
								{
									MessageBox.Show("Invalid form spec.  Missing a node definition for " + xtr.GetAttribute("BoxID"));
									continue;
								}
								// Cloned so setting val leaves the cached definition untouched for
								// other boxes with the same BoxID.
								bi = (BoxInfo)cached.Clone();
							}

							bic.AddBoxInfo(bi.boxid, bi);
							// Only text between this box's tags sets val; boxes left null are
							// skipped by RenderBI.
							bi.val = null;

							inheaderBox = true;
        
						}

					}
					#endregion
					#region Text
					if(xtr.NodeType == XmlNodeType.Text)
					{
						if(inheaderBox)
						{
							bi.val = xtr.Value;
							continue;
						}
					}
					#endregion

				}
			}
		}
		#endregion
		#region Printing
		private PrintDocument prndoc;
		private void menuPrint_Click(object sender, System.EventArgs e)
		{
			// A new PrintDocument is built on each click; cancelling the dialog prints nothing,
			// and print errors are shown, not thrown.
			prndoc = new PrintDocument();
			prndoc.DefaultPageSettings.Margins = new Margins(0,0,0,0);
			prndoc.PrinterSettings.FromPage = 1;
			prndoc.PrinterSettings.ToPage = 1;
			prndoc.DocumentName = "Transmittal Form";
			
			PrintDialog pdlg = new PrintDialog();
			pdlg.Document = prndoc;
			if (pdlg.ShowDialog() != DialogResult.OK) return;

			prndoc.PrintController = new PrintControllerWithStatusDialog(new StandardPrintController(),"Rendering Form");
			prndoc.PrintPage += new PrintPageEventHandler(OnPrintPage);
			try
			{
				prndoc.Print();
			}
			catch(Exception ex)
			{
				MessageBox.Show("There was an error while printing: " + ex.Message,"Print Error",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}



		/// <summary>
		/// Draws the metafile image into rect_print and places Common then Form boxes relative to
		/// that same rectangle, so boxes line up with the image.
		/// </summary>
		private void OnPrintPage(Object o, PrintPageEventArgs ppea)
		{
			Image img = metapb.GetImage(metafile);
			Graphics g = ppea.Graphics;
			// rect is the margin area shifted back by half the gap between page and printable clip
			// size; with zero margins, an 850-wide page and 800-wide clip give Left -25.
			Rectangle rect = new Rectangle(ppea.MarginBounds.Left - (ppea.PageBounds.Width - (int)g.VisibleClipBounds.Width) / 2,
				ppea.MarginBounds.Top - (ppea.PageBounds.Height - (int)g.VisibleClipBounds.Height) / 2,
				ppea.MarginBounds.Width,ppea.MarginBounds.Height);
			// The print area is a fixed 50-unit inset of the paper size of the page being printed.
			// For example, 850x1100 gives a 750x1000 area at (50,50).
			Rectangle rect_print = new Rectangle(50,50,ppea.PageSettings.PaperSize.Width - 50 * 2,
				ppea.PageSettings.PaperSize.Height - 50 * 2);
			Image imgPrint = new Bitmap(img,new Size(rect.Width,rect.Height));
			g.DrawImage(imgPrint,rect_print);

			foreach(BoxInfo bi in CommonBoxCollection.GetBoxInfos())
			{
				RenderBI(g,rect_print,bi);
			}
			foreach(BoxInfo bi in FormBoxCollection.GetBoxInfos())
			{
				RenderBI(g,rect_print,bi);
			}

			ppea.HasMorePages = false;
		}

		/// <summary>
		/// px, py, pdx and pdy are fractions of rect's width and height; e.g. px 0.5 in a 750-wide
		/// rect at Left 50 gives x 425.
		/// </summary>
		private void RenderBI(Graphics grfx, Rectangle rect, BoxInfo bi)
		{
			//return conditions
			if (bi.val == null) return;

			Point p = new Point(0,0);			

			// If ApplyFormat throws, the unformatted value is drawn.
			string val = bi.val;
			//handle Formatted disbursements
			try{val = FormBoxUtils.ApplyFormat(bi.format,val);}
			catch{}

			//handle check box x
			if (bi.type == "Check")
			{
				if (val != null) 
				{
					// A check box prints X only for values starting with T or Y in any case;
					// anything else draws nothing.
					if (val.ToUpper().StartsWith("T") || val.ToUpper().StartsWith("Y")) val = "X";
					else return;
				}
				else
					return;
			}

			Point pBase = new Point((int)(bi.px * rect.Width + rect.Left),
				(int)(bi.py * rect.Height + rect.Top) + (int)(bi.pdy*rect.Height));

			//handle right/center alignment
			if((bi.justification == null) || (bi.justification == "Left") )
				p = new Point((int)(bi.px * rect.Width + rect.Left),(int)(bi.py * rect.Height + rect.Top));
			else if(bi.justification == "Right")
			{
				// Text is measured on a screen Graphics with the font GetAppropFont picks for the
				// box size, and its right edge is put on the box's right edge: box left 100, width
				// 200 and text 60 wide give x 240.
				Graphics grfxTmp = this.CreateGraphics();
				Point pTmp = new Point((int)(bi.px * rect.Width + rect.Left),
					(int)(bi.py * rect.Height + rect.Top));
				Size size = new Size((int)(bi.pdx*rect.Width),(int)(bi.pdy*rect.Height));
				Font fnt = FormBoxUtils.GetAppropFont(size,grfxTmp,val);

				SizeF sizeD = grfxTmp.MeasureString(val,fnt);
				grfxTmp.Dispose();
				try
				{
                    p = new Point(pTmp.X + size.Width - (int)sizeD.Width, pTmp.Y);
				}
				catch
				{
				}
			}
			else if (bi.justification == "Center")
			{
				Graphics grfxTmp = this.CreateGraphics();
				Point pTmp = new Point((int)(bi.px * rect.Width + rect.Left),
					(int)(bi.py * rect.Height + rect.Top));
				Size size = new Size((int)(bi.pdx*rect.Width),(int)(bi.pdy*rect.Height));
				Font fnt = FormBoxUtils.GetAppropFont(size,grfxTmp,val);

				SizeF sizeD = grfxTmp.MeasureString(val,fnt);
				grfxTmp.Dispose();
				// Center: x = left + (width - text width) / 2, so the same numbers give 170.
				int p2 = pTmp.X + size.Width - (int)sizeD.Width ;
				int pdiff = p2 - pTmp.X;
				p2 = pTmp.X + pdiff/2;
                p = new Point(p2, pTmp.Y);
			}
	
			//set up dot matrix type printing:
			Point pDev = p;
			// pBase.Y - p.Y equals (int)(pdy * rect.Height), so boxes taller than 20 units are
			// drawn 10 lower; a box 30 tall shifts, one 15 tall does not.
			if (pBase.Y - p.Y > 20) pDev.Y += 10;
			
			
			SolidBrush brs = new SolidBrush(Color.Black);
			
			grfx.DrawString(val,new Font(FontFamily.GenericSansSerif,9),brs,pDev);
			
			brs.Dispose();
		}
		#endregion
    }
}
