using System.Text;

namespace Syvetix.GSUtils
{
	/// <summary>
	/// File name helpers.
	/// </summary>
	public static class FileUtils
	{
		private const string UnsafeChars = "\\/:*?\"<>|";

		/// <summary>
		/// The name with each character that a Windows file name cannot hold (\ / : * ? " &lt; &gt; |
		/// and control characters) replaced by '_'; e.g. "A/B: Inc." gives "A_B_ Inc.".
		/// </summary>
		public static string GetFileSafeName(string name)
		{
			StringBuilder safe = new StringBuilder(name.Length);
			foreach (char c in name)
			{
				safe.Append(c < ' ' || UnsafeChars.IndexOf(c) >= 0 ? '_' : c);
			}
			return safe.ToString();
		}
	}
}
