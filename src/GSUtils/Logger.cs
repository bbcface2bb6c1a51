using System;
using System.IO;

namespace Syvetix.GSUtils
{
	/// <summary>
	/// Appends time-stamped lines to StandAloneFiler.log in the data directory.
	/// </summary>
	public static class Logger
	{
		private const string LogFileName = "StandAloneFiler.log";
		private static readonly object fileLock = new object();

		/// <summary>
		/// Writes one message line.
		/// </summary>
		public static void WriteToLog(string message)
		{
			Write(message, null);
		}

		/// <summary>
		/// Writes the message line followed by the exception with its stack trace.
		/// </summary>
		public static void WriteToLog(string message, Exception ex)
		{
			Write(message, ex);
		}

		/// <summary>
		/// Writes the message line followed by the exception with its stack trace.
		/// </summary>
		public static void WriteToLog(Exception ex, string message)
		{
			Write(message, ex);
		}

		private static void Write(string message, Exception ex)
		{
			string text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + message + Environment.NewLine;
			if (ex != null)
			{
				text += ex + Environment.NewLine;
			}

			// The callers log from inside their own error handling, so a log that cannot be
			// written is left out rather than thrown.
			try
			{
				lock (fileLock)
				{
					File.AppendAllText(Path.Combine(GeneralProperties.GSCDataDirectory, LogFileName), text);
				}
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
		}
	}
}
