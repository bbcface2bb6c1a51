/*
 * Tests shared utility code: the Editor's private Encrypt64 output against Crypto.Encrypt64 and
 * Crypto.Decrypt64, the defaults GeneralProperties falls back to when reset to null, the layout of
 * Logger's log lines, and the message TableFileReader2 gives for a detail file that has no top
 * row.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Syvetix.GSUtils;
using Syvetix.GSUtils.IO;
using Syvetix.StandAloneFiler;
using Xunit;

namespace StandAloneFiler.Tests
{
	/// <summary>
	/// xUnit does not run tests of the same collection in parallel; these tests reset the static
	/// GeneralProperties, so running them alongside others that read those properties would race.
	/// </summary>
	[Collection("GeneralProperties")]
	public class GSUtilsTests
	{
		/// <summary>
		/// The same key is given to the Editor's encryptor and to Crypto, so the two outputs can be
		/// compared.
		/// </summary>
		private const string Key = "ABCDEFGH12345678";

		/// <summary>
		/// Editor.Encrypt64 (Editor.cs), the Editor's own encryption of a merged file it saves.
		/// </summary>
		private static byte[] EditorEncrypt64(string fname, string skey)
		{
			using (Editor editor = new Editor(fname, skey, "", null, Color.Empty, Color.Empty, SystemColors.Control, Color.Black))
			{
				// Encrypt64 is a private instance method, so it is found through reflection and
				// called on a constructed Editor.
				MethodInfo encrypt64 = typeof(Editor).GetMethod("Encrypt64", BindingFlags.Instance | BindingFlags.NonPublic);
				return (byte[])encrypt64.Invoke(editor, new object[] { fname, skey });
			}
		}

		[Fact]
		public void MergedFilesKeepTheEditorsFormat()
		{
			string dir = TestFolders.NewTemp();
			string plain = Path.Combine(dir, "merged.mgd");
			// The trailing comment line is part of the text, so the round trip must keep
			// everything after the XML too.
			string text = "<Root><Employee Name=\"A\" /></Root>\n<!--0000000001-->";
			File.WriteAllText(plain, text);
			string encrypted = Path.Combine(dir, "merged.enc");
			File.WriteAllBytes(encrypted, EditorEncrypt64(plain, Key));

			// Crypto decrypts what the Editor encrypted, which shows the two formats agree in that
			// direction.
			Crypto.Decrypt64(encrypted, Key, Path.Combine(dir, "merged.out"));

			Assert.Equal(text, File.ReadAllText(Path.Combine(dir, "merged.out")));
			// Crypto's own encryption gives the Editor's exact bytes, so the output carries no
			// random part that changes between runs.
			Assert.Equal(File.ReadAllBytes(encrypted), Crypto.Encrypt64(plain, Key));
		}

		[Fact]
		public void SettingsHavePlainDefaults()
		{
			// Setting null makes each getter fall back to its default, which this test then reads.
			GeneralProperties.GSCDataDirectory = null;
			GeneralProperties.GSCCorePath = null;
			GeneralProperties.GlobalThemeInfo = null;

			string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StandAloneFiler");
			Assert.Equal(data, GeneralProperties.GSCDataDirectory);
			// Reading the default data directory also creates it.
			Assert.True(Directory.Exists(data));
			Assert.Equal(AppDomain.CurrentDomain.BaseDirectory, GeneralProperties.GSCCorePath);
			Assert.False(GeneralProperties.AtParks);
			Assert.Equal("StandAloneFiler", GeneralProperties.GlobalThemeInfo.ProductName);
			Assert.Null(GeneralProperties.GlobalThemeInfo.ThumbnailLocation);
		}

		[Fact]
		public void LogLinesGoToTheDataDirectory()
		{
			string dir = TestFolders.NewTemp();
			// The log file is written to whichever data directory is set.
			GeneralProperties.GSCDataDirectory = dir;
			try
			{
				Logger.WriteToLog("first line");
				Logger.WriteToLog(new InvalidOperationException("broken"), "second line");

				string[] lines = File.ReadAllLines(Path.Combine(dir, "StandAloneFiler.log"));
				Assert.EndsWith("  first line", lines[0]);
				// The first 19 characters of a line hold a parseable timestamp, followed by two
				// spaces and the message.
				Assert.True(DateTime.TryParse(lines[0].Substring(0, 19), out _));
				Assert.EndsWith("  second line", lines[1]);
				// The exception overload puts the message on one line and the exception's type and
				// message on the next.
				Assert.Contains("InvalidOperationException: broken", lines[2]);
			}
			finally
			{
				// Resets to the default so tests that run later do not log into the deleted temp
				// folder.
				GeneralProperties.GSCDataDirectory = null;
			}
		}

		[Fact]
		public void DetailFileWithoutTopRowGivesTheMessageTheViewPageChecks()
		{
			string file = Path.Combine(TestFolders.NewTemp(), "Excel Output.xls");
			// The file has only an empty line and a line of tabs, so there is no row with any
			// values.
			File.WriteAllText(file, "\r\n\t\t\r\n");

			Exception ex = Assert.ThrowsAny<Exception>(() => TableFileReader2.GetTableFileReader(file));

			Assert.Contains("Syvetix Software was unable to find the top row of information in your Excel worksheet.", ex.Message);
		}
	}
}
