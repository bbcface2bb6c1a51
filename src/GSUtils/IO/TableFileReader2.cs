using System;
using System.IO;

namespace Syvetix.GSUtils.IO
{
	/// <summary>
	/// Opens a detail file (delimited text, even when named .xls) as a table whose top row is the
	/// first line holding any text; the reader stands after the top row until disposed.
	/// </summary>
	public class TableFileReader2 : IDisposable
	{
		/// <summary>
		/// The message of the error for a file without a top row; ViewFilingInfo looks for this text.
		/// </summary>
		private const string NoTopRowMessage = "Syvetix Software was unable to find the top row of information in your Excel worksheet.";

		private StreamReader reader;

		private TableFileReader2(string path)
		{
			this.reader = new StreamReader(path);
			string line;
			while ((line = this.reader.ReadLine()) != null)
			{
				if (line.Trim().Length > 0)
				{
					return;
				}
			}
			this.reader.Dispose();
			throw new UserFriendlyException(NoTopRowMessage);
		}

		/// <summary>
		/// Opens the file and finds its top row; throws UserFriendlyException when every line is blank.
		/// </summary>
		public static TableFileReader2 GetTableFileReader(string path)
		{
			return new TableFileReader2(path);
		}

		public void Dispose()
		{
			this.reader.Dispose();
		}
	}
}
