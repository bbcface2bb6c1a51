using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Excel's Application object, declared with only Workbooks and Visible; the members are reached
    /// through their dispatch IDs. Creating it starts Excel through its coclass, and fails where
    /// Excel (or COM) is missing.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("000208D5-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [CoClass(typeof(ApplicationClass))]
    public interface Application
    {
        [DispId(572)]
        Workbooks Workbooks { [DispId(572)] get; }

        [DispId(558)]
        bool Visible { [DispId(558)] set; }
    }

    /// <summary>
    /// Excel's Application coclass, which new Application() creates.
    /// </summary>
    [ComImport]
    [Guid("00024500-0000-0000-C000-000000000046")]
    [ClassInterface(ClassInterfaceType.None)]
    internal class ApplicationClass
    {
    }
}
