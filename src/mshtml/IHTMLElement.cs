using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// Only the members used here are declared; ComImport with TypeIdentifier binds this to the
    /// MSHTML interface by its GUID.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLElement
    {
        /// <summary>
        /// Calls are routed by dispatch ID, so each DispId must match the COM member whatever its
        /// position here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-2147417610)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object getAttribute([In] [MarshalAs(UnmanagedType.BStr)] string strAttributeName, [In] int lFlags = 0);

        /// <summary>
        /// id can be read and written; tagName and all are read-only.
        /// </summary>
        [DispId(-2147417110)]
        string id { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417110)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417110)] [param: In]
            [param: MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Returns the element's tag name as a BSTR.
        /// </summary>
        [DispId(-2147417108)]
        string tagName { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417108)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Returned as an IDispatch object, so callers must cast it to the collection type they
        /// need.
        /// </summary>
        [DispId(-2147417074)]
        object all { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417074)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }
}
