using System.Globalization;

namespace Syvetix.GSUtils
{
	/// <summary>
	/// Number parsing that reports failure instead of throwing.
	/// </summary>
	public static class MathUtils
	{
		/// <summary>
		/// Parses a decimal written with '.' and optional thousands commas, sign or parentheses,
		/// e.g. "1,234.50" or "(12)".
		/// </summary>
		public static bool TryDecimal(string s, out decimal value)
		{
			return decimal.TryParse(s, NumberStyles.Number | NumberStyles.AllowParentheses, CultureInfo.InvariantCulture, out value);
		}

		/// <summary>
		/// Parses a whole number, e.g. " 42".
		/// </summary>
		public static bool TryInt(string s, out int value)
		{
			return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		}
	}
}
