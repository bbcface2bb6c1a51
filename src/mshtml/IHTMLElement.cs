using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// Only the members used here are declared; ComImport with TypeIdentifier binds this to the
    /// MSHTML interface by its GUID. The interface is dual and early-bound calls go through its
    /// vtable, so the _VtblGap methods hold the slots of the members left out.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLElement
    {
        void _VtblGap1_1();

        /// <summary>
        /// Each DispId must match the COM member's for late-bound callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-2147417610)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object getAttribute([In] [MarshalAs(UnmanagedType.BStr)] string strAttributeName, [In] int lFlags = 0);

        void _VtblGap2_3();

        /// <summary>
        /// id can be written and read (put_id comes before get_id in the vtable); tagName and all
        /// are read-only.
        /// </summary>
        [DispId(-2147417110)]
        string id { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417110)] [param: In]
            [param: MarshalAs(UnmanagedType.BStr)] set; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417110)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Returns the element's tag name as a BSTR.
        /// </summary>
        [DispId(-2147417108)]
        string tagName { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417108)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        void _VtblGap3_78();

        /// <summary>
        /// Returned as an IDispatch object, so callers must cast it to the collection type they
        /// need.
        /// </summary>
        [DispId(-2147417074)]
        object all { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417074)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }
}
