/*
 * Local Excel text-qualifier enum whose values must equal Excel's, including the no-qualifier
 * value -4142.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlTextQualifier")]
    public enum XlTextQualifier
    {
        xlTextQualifierDoubleQuote = 1,
        xlTextQualifierNone = -4142,
        xlTextQualifierSingleQuote = 2
    }
}
