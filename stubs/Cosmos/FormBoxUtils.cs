// Stand-in for the form renderer's box helpers, which cannot be had here: numeric formats and a font
// fitted to a box.
using System.Drawing;
using System.Globalization;

namespace Syvetix.Cosmos
{
    /// <summary>
    /// Formatting and font helpers for box values.
    /// </summary>
    public static class FormBoxUtils
    {
        /// <summary>
        /// Formats a numeric value with a numeric format pattern (one holding 0 or #, e.g. "#,##0.00");
        /// any other format or value is returned unchanged.
        /// </summary>
        public static string ApplyFormat(string format, string value)
        {
            decimal number;
            if (string.IsNullOrEmpty(format) || format.IndexOfAny(new char[] { '0', '#' }) == -1
                || !decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                return value;
            return number.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The largest sans-serif font from 12 down to 6 points in which text fits the size.
        /// </summary>
        public static Font GetAppropFont(Size size, Graphics g, string text)
        {
            for (float points = 12f; points > 6f; points -= 0.5f)
            {
                Font font = new Font(FontFamily.GenericSansSerif, points);
                SizeF measured = g.MeasureString(text, font);
                if (measured.Width <= size.Width && measured.Height <= size.Height)
                    return font;
                font.Dispose();
            }
            return new Font(FontFamily.GenericSansSerif, 6f);
        }
    }
}
