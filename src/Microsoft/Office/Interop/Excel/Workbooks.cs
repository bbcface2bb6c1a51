/*
 * Declares a local COM view of Excel's Workbooks collection holding only the OpenText text-import
 * method. ComImport with TypeIdentifier binds the interface to the Excel type by its GUID, and
 * IEnumerable lets callers use foreach over the collection.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [ComImport]
    [TypeIdentifier]
    [Guid("000208DB-0000-0000-C000-000000000046")]
    [DefaultMember("_Default")]
    public interface Workbooks : IEnumerable
    {
        /// <summary>
        /// LCIDConversion(18) makes the marshaler pass the locale ID as unmanaged argument 18,
        /// after all eighteen declared ones; DispId 1924 must match Excel's member for late-bound
        /// calls.
        /// </summary>
        [LCIDConversion(18)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1924)]
        void OpenText([In] [MarshalAs(UnmanagedType.BStr)] string Filename,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object Origin,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object StartRow,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object DataType,
                        [DefaultParameterValue(XlTextQualifier.xlTextQualifierDoubleQuote)]
                        [In][Optional] XlTextQualifier TextQualifier,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object ConsecutiveDelimiter,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object Tab,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object Semicolon,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object Comma,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object Space,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object Other,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object OtherChar,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object FieldInfo,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object TextVisualLayout,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object DecimalSeparator,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object ThousandsSeparator,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object TrailingMinusNumbers,
                        [MarshalAs(UnmanagedType.Struct)][In][Optional] object Local);
    }
}
