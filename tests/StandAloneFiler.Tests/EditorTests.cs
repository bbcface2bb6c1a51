/*
 * Tests open the Advanced Mode Editor through EditorWindow, which builds it with the sample
 * registration and drives its tree, flex grids, text box and menu items by name. The WizardDriver
 * inside pumps messages and answers dialogs. Saved files are read back through Decrypt with
 * SaveKey, so each check covers both the grid and the bytes the Editor wrote. ShowModally instead
 * runs the Editor under ShowDialog with a timer that records and closes message boxes; the tests
 * use it for files that cannot be opened.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AxMSFlexGridLib;
using Syvetix.GSUtils;
using Syvetix.StandAloneFiler;
using Xunit;

namespace StandAloneFiler.Tests
{
	/// <summary>
	/// The Advanced Mode Editor on samples/editor: merged.mgd is merged.xml (one employer, two
	/// employees, a record count of 3) encrypted with the key the Editor saves with.
	/// </summary>
	public class EditorTests
	{
		/// <summary>
		/// Decrypt and Crypto.Encrypt64 use this key. It must match the key the Editor saves .mgd
		/// files with, or nothing read back here would parse.
		/// </summary>
		private const string SaveKey = "FALLBACK_KEY_000";

		[Fact]
		public void AnEditedFieldIsSavedEncryptedWhenEditingIsDone()
		{
			string file = TestFolders.CopySample("editor") + "merged.mgd";
			using (EditorWindow w = new EditorWindow(file, null))
			{
				TreeView tv = w.Find<TreeView>("tv");
				Assert.Equal("MergedFiling", tv.Nodes[0].Text);
				Assert.Equal(new[] { "Employee - Ann Able", "Employee - Bob Baker" },
					tv.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
				w.ShowEmployees();
				// Grid column 3 holds Wages, and totals row 1, column 0 holds their sum: 1200.00 +
				// 800.00 = 2000.
				Assert.Equal("Wages", w.Grid.get_TextMatrix(0, 3));
				Assert.Equal("2000", w.Totals.get_TextMatrix(1, 0));

				// Row 2 is the second employee. Replacing 800.00 with 950.00 makes the total 1200
				// + 950 = 2150, which is checked after reopening.
				w.Grid.Row = 2;
				w.Grid.Col = 3;
				w.Find<TextBox>("txtContents").Text = "950.00";
				w.Click("Done Editing");
				// Done Editing has to close or hide the Editor before the file is checked.
				Assert.True(w.Editor.IsDisposed || !w.Editor.Visible);
			}

			// A saved .mgd does not start with '<', so it is not written as plain XML.
			Assert.NotEqual((byte)'<', File.ReadAllBytes(file)[0]);
			string text = Decrypt(file);
			Assert.Contains("<Wages Start=\"40\" Value=\"950.00\" />", text);
			// After a newline, the XML ends with a comment giving the record count as ten digits.
			Assert.EndsWith("</MergedFiling>\n<!--0000000003-->", text);

			using (EditorWindow w = new EditorWindow(file, null))
			{
				w.ShowEmployees();
				Assert.Equal("950.00", w.Grid.get_TextMatrix(2, 3));
				Assert.Equal("2150", w.Totals.get_TextMatrix(1, 0));
				Assert.Empty(w.Messages);
			}
		}

		[Fact]
		public void DiscardChangesLeavesTheFileAsItWas()
		{
			string file = TestFolders.CopySample("editor") + "merged.mgd";
			byte[] before = File.ReadAllBytes(file);
			using (EditorWindow w = new EditorWindow(file, null))
			{
				w.ShowEmployees();
				w.Find<TextBox>("txtContents").Text = "999999999";
				// After Discard Changes the file must be byte-for-byte the same as before.
				w.Click("Discard Changes");
			}

			Assert.Equal(before, File.ReadAllBytes(file));
		}

		[Fact]
		public void APlainMergedFileIsSavedPlain()
		{
			string file = TestFolders.CopySample("editor") + "merged.xml";
			using (EditorWindow w = new EditorWindow(file, null))
			{
				w.ShowEmployees();
				w.Find<TextBox>("txtContents").Text = "111000111";
				w.Click("Done Editing");
			}

			string text = File.ReadAllText(file);
			// A plain input is saved plain, yet it still gets the record-count trailer.
			Assert.StartsWith("<MergedFiling", text);
			Assert.Contains("<SSN Start=\"3\" Value=\"111000111\" />", text);
			Assert.EndsWith("\n<!--0000000003-->", text);
		}

		[Fact]
		public void SaveACopyWritesTheEditsEncryptedToTheChosenFile()
		{
			string file = TestFolders.CopySample("editor") + "merged.mgd";
			byte[] before = File.ReadAllBytes(file);
			string copy = Path.Combine(Path.GetDirectoryName(file), "copy.mgd");
			using (EditorWindow w = new EditorWindow(file, null))
			{
				w.ShowEmployees();
				w.Grid.Col = 2;
				w.Find<TextBox>("txtContents").Text = "Ann Archer";
				w.FileName = copy;
				w.Click("Save a Copy");
				// Save a Copy writes only to the chosen file and leaves the open file untouched.
				Assert.Equal(before, File.ReadAllBytes(file));
				w.Click("Discard Changes");
			}

			string text = Decrypt(copy);
			Assert.Contains("<Name Start=\"12\" Value=\"Ann Archer\" />", text);
			Assert.EndsWith("\n<!--0000000003-->", text);
		}

		[Fact]
		public void RetotalSavesCallsTheDelegateAndReloadsTheFile()
		{
			string file = TestFolders.CopySample("editor") + "merged.mgd";
			List<string> calls = new List<string>();
			// The delegate records its arguments and whether the file it receives already holds
			// the edit, which shows that Retotal saves before it calls the delegate.
			TotalDelegate td = (filename, compname, regkey) =>
				calls.Add(filename + "|" + compname + "|" + regkey + "|" + Decrypt(filename).Contains("Value=\"700.00\""));
			using (EditorWindow w = new EditorWindow(file, td))
			{
				w.ShowEmployees();
				w.Grid.Row = 2;
				w.Grid.Col = 3;
				w.Find<TextBox>("txtContents").Text = "700.00";
				w.Click("Retotal");

				// The delegate gets the Editor's own file, with the company and key of the
				// registration the Editor was opened with.
				Assert.Equal(new[] { file + "|Example Payroll Bureau|SAMPLE-REGISTRATION-0001|True" }, calls);
				Assert.Empty(w.Messages);
				// After Retotal the Editor stays open, and reselecting the employer reloads the
				// saved value.
				Assert.True(w.Editor.Visible);
				w.ShowEmployees();
				Assert.Equal("700.00", w.Grid.get_TextMatrix(2, 3));
				w.Click("Discard Changes");
			}
		}

		[Fact]
		public void TypingInTheGridWithItsEditingKeysChangesTheFieldAndEnterRetotalsItsColumn()
		{
			string file = TestFolders.CopySample("editor") + "merged.mgd";
			using (EditorWindow w = new EditorWindow(file, null))
			{
				w.ShowEmployees();
				w.Grid.Row = 1;
				w.Grid.Col = 4;
				// Type hands WM_CHAR straight to the grid's window target. Press goes through
				// PreProcessMessage instead, which is where Back, Delete and Return are handled.
				w.Type("75");
				// Shift+Enter and Shift+Backspace reach the grid as these characters.
				w.Type("\r\b");
				// Typed as characters, carriage return and backspace leave the cell unchanged.
				Assert.Equal("75", w.Grid.get_TextMatrix(1, 4));
				w.Press(Keys.Back);
				Assert.Equal("7", w.Grid.get_TextMatrix(1, 4));
				w.Press(Keys.Back);
				Assert.Equal("", w.Grid.get_TextMatrix(1, 4));
				// Delete on an already empty cell keeps it empty.
				w.Press(Keys.Delete);
				Assert.Equal("", w.Grid.get_TextMatrix(1, 4));
				w.Type("75");
				// Return keeps the value, moves to the next row, and retotals the column:
				// Withholding becomes 75 + 40.00 = 115.
				w.Press(Keys.Return);

				Assert.Equal("75", w.Grid.get_TextMatrix(1, 4));
				Assert.Equal(2, w.Grid.Row);
				Assert.Equal("Withholding", w.Totals.get_TextMatrix(0, 1));
				Assert.Equal("115", w.Totals.get_TextMatrix(1, 1));
				w.Click("Done Editing");
			}

			Assert.Contains("<Withholding Start=\"51\" Value=\"75\" />", Decrypt(file));
		}

		[Fact]
		public void ExportWritesTheGridRowsAsTabSeparatedLines()
		{
			string file = TestFolders.CopySample("editor") + "merged.mgd";
			string export = Path.Combine(Path.GetDirectoryName(file), "employees.xls");
			using (EditorWindow w = new EditorWindow(file, null))
			{
				w.ShowEmployees();
				w.FileName = export;
				w.Click("Export To Excel");

				// Excel cannot be started here, but the message confirms the file was written
				// anyway.
				Assert.Contains(w.Messages, m => m.StartsWith("The data has been exported to the selected file, but Excel could not be launched."));
				w.Click("Discard Changes");
			}

			// There is one line per employee row, header excluded, with columns SSN, name, wages
			// and withholding joined by tabs.
			Assert.Equal(new[] { "111223333\tAnn Able\t1200.00\t60.00", "444556666\tBob Baker\t800.00\t40.00" },
				File.ReadAllLines(export));
		}

		[Fact]
		public void OpeningAnEncryptedFileLeavesNoPlainCopyOnDisk()
		{
			string file = TestFolders.CopySample("editor") + "merged.mgd";
			using (EditorWindow w = new EditorWindow(file, null))
			{
				w.ShowEmployees();
				Assert.Equal("Ann Able", w.Grid.get_TextMatrix(1, 2));
				// Opening an .mgd must not leave a decrypted .plain file beside it.
				Assert.False(File.Exists(file + ".plain"));
				w.Click("Discard Changes");
			}
		}

		[Fact]
		public void DecryptingGivesBackExactlyTheBytesThatWereEncrypted()
		{
			string folder = TestFolders.CopySample("editor");
			// The accented letter takes two bytes in UTF-8, so a decryption that re-encoded the
			// text differently would fail the byte comparison.
			byte[] plain = System.Text.Encoding.UTF8.GetBytes(File.ReadAllText(folder + "merged.xml").Replace("Ann Able", "Ann B\u00e9langer"));
			File.WriteAllBytes(folder + "accented.xml", plain);
			File.WriteAllBytes(folder + "accented.mgd", Crypto.Encrypt64(folder + "accented.xml", SaveKey));
			using (Editor editor = new Editor(folder + "accented.mgd", "", "", delegate { }, Color.White, Color.White, Color.White, Color.Black))
			{
				// Decrypt64 is a private instance method, so it is reached by reflection with the
				// source file, the key and the output path.
				typeof(Editor).GetMethod("Decrypt64", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(editor, new object[] { folder + "accented.mgd", SaveKey, folder + "decrypted.xml" });
			}

			Assert.Equal(plain, File.ReadAllBytes(folder + "decrypted.xml"));
		}

		[Fact]
		public void AFileThatIsNotXmlIsReportedAndLeftAsItWas()
		{
			string file = TestFolders.CopySample("editor") + "merged.xml";
			// The XML is cut off, so opening fails with a single Error Opening File box and the
			// file stays as it was.
			File.WriteAllText(file, "<MergedFiling Jurisdiction=\"US-KS\"");

			Assert.Equal(new[] { "Error Opening File" }, ShowModally(file));
			Assert.Equal("<MergedFiling Jurisdiction=\"US-KS\"", File.ReadAllText(file));
		}

		[Fact]
		public void AMissingFileIsReported()
		{
			string file = TestFolders.CopySample("editor") + "missing.mgd";

			Assert.Equal(new[] { "Error Opening File" }, ShowModally(file));
		}

		/// <summary>
		/// The plain text goes to file + ".test" and stays on disk after it is read.
		/// </summary>
		private static string Decrypt(string file)
		{
			string plain = file + ".test";
			Crypto.Decrypt64(file, SaveKey, plain);
			return File.ReadAllText(plain);
		}

		/// <summary>
		/// Shows the Editor modally, as intDLLCreator does, until it closes, and gives back the
		/// captions of the message boxes that opened meanwhile (each is answered OK). An Editor
		/// still open after five seconds is noted and its changes discarded.
		/// </summary>
		private static List<string> ShowModally(string file)
		{
			// A fresh data directory comes first, so ReadRegistration reads the sample
			// registration.
			TestFolders.NewDataDirectory();
			var ri = Program.ReadRegistration();
			List<string> captions = new List<string>();
			using (Editor editor = new Editor(file, ri.RegistrationKey, ri.CompanyName, delegate { }, Color.LemonChiffon, Color.PowderBlue, Color.FromKnownColor(KnownColor.Control), Color.Black))
			using (Timer closer = new Timer())
			{
				DateTime giveUp = DateTime.Now.AddSeconds(5);
				// The timer checks every 50 ms for open modal boxes and gives up five seconds
				// after the start.
				closer.Interval = 50;
				closer.Tick += delegate
				{
					// ToList copies the modal forms before any is closed, because closing changes
					// Application.OpenForms while it is enumerated.
					foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != editor && f.Modal).ToList())
					{
						captions.Add(box.Text);
						box.Close();
					}
					if (DateTime.Now > giveUp)
					{
						// The timer is stopped first, so Discard Changes is clicked only once.
						closer.Stop();
						captions.Add("The Editor stayed open.");
						editor.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>()).First(m => m.Text == "Discard Changes").PerformClick();
					}
				};
				closer.Start();
				// ShowDialog blocks until the Editor closes, and the timer's Tick runs inside that
				// modal loop.
				editor.ShowDialog();
			}
			return captions;
		}

		/// <summary>
		/// The Editor as intDLLCreator opens it (with the sample registration's key and company),
		/// shown for the test to use its controls and menus. Message boxes are answered OK and their
		/// texts kept; a file dialog is given FileName and saved.
		/// </summary>
		private sealed class EditorWindow : IDisposable
		{
			public readonly Editor Editor;
			private readonly WizardDriver driver;

			public EditorWindow(string file, TotalDelegate td)
			{
				// A fresh data directory comes first, so ReadRegistration reads the sample
				// registration's key and company.
				TestFolders.NewDataDirectory();
				var ri = Program.ReadRegistration();
				// A null td is replaced by an empty delegate, so the Editor always has one to
				// call.
				Editor = new Editor(file, ri.RegistrationKey, ri.CompanyName, td ?? delegate { }, Color.LemonChiffon, Color.PowderBlue, Color.FromKnownColor(KnownColor.Control), Color.Black);
				driver = new WizardDriver(Editor);
			}

			public AxMSFlexGrid Grid { get { return Find<AxMSFlexGrid>("grid2"); } }

			public AxMSFlexGrid Totals { get { return Find<AxMSFlexGrid>("totals2"); } }

			public T Find<T>(string name) where T : Control
			{
				// First throws InvalidOperationException when no control has that name.
				return (T)Editor.Controls.Find(name, true).First();
			}

			/// <summary>
			/// Selects the employer in the tree, which lists its employees in the grid.
			/// </summary>
			public void ShowEmployees()
			{
				TreeView tv = Find<TreeView>("tv");
				// The first child of the root node is the employer; selecting it fills the grid
				// with its employees.
				tv.SelectedNode = tv.Nodes[0].Nodes[0];
				Pump();
			}

			public void Click(string menuText)
			{
				// Only the items under each top-level menu are searched. Pumping afterwards lets
				// the click's dialogs and reloads run before the test goes on.
				Editor.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>()).First(m => m.Text == menuText).PerformClick();
				Pump();
			}

			/// <summary>
			/// Sends each character to the grid as a typed character (WM_CHAR).
			/// </summary>
			public void Type(string chars)
			{
				foreach (char c in chars)
				{
					// The character goes in wParam, and lParam stays zero.
					Message typed = Message.Create(Grid.Handle, 0x102, (IntPtr)c, IntPtr.Zero);
					Grid.WindowTarget.OnMessage(ref typed);
				}
			}

			/// <summary>
			/// Presses the key on the grid (WM_KEYDOWN), as the message loop hands it over.
			/// </summary>
			public void Press(Keys key)
			{
				// The key code goes in wParam. PreProcessMessage gives the grid's key handling the
				// same first look that the message loop would.
				Message down = Message.Create(Grid.Handle, 0x100, (IntPtr)(int)key, IntPtr.Zero);
				Grid.PreProcessMessage(ref down);
			}

			public List<string> Messages { get { return driver.Messages; } }

			public string FileName { set { driver.FileName = value; } }

			private void Pump()
			{
				driver.Pump();
			}

			public void Dispose()
			{
				driver.Dispose();
			}
		}
	}
}
