/*
 * Local Excel parsing-type enum: delimited is 1, fixed width is 2.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlTextParsingType")]
    public enum XlTextParsingType
    {
        xlDelimited = 1,
        xlFixedWidth = 2
    }
}
