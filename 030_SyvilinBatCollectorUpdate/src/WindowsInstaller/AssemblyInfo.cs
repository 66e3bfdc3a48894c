using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WindowsInstaller
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("000C109C-0000-0000-C000-000000000046")]
    public interface View
    {
        [DispId(1)]
        void Execute([In, MarshalAs(UnmanagedType.Interface)] Record Params = null);


        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Record Fetch();
        
        [DispId(4)]
        void Close();

    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("000C1093-0000-0000-C000-000000000046")]
    public interface Record
    {
        [IndexerName("StringData")]
        [DispId(1)]
        string this[[In] int Field] { [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get; [DispId(1)]
        [param: In]
        [param: MarshalAs(UnmanagedType.BStr)]
        set; }

        [DispId(0)]
        int FieldCount { [DispId(0)]
        get;
        }

    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("000C109D-0000-0000-C000-000000000046")]
    public interface Database
    {
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        View OpenView([In, MarshalAs(UnmanagedType.BStr)] string Sql);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("000C1090-0000-0000-C000-000000000046")]
    public interface Installer
    {
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Database OpenDatabase([In, MarshalAs(UnmanagedType.BStr)] string DatabasePath, [In, MarshalAs(UnmanagedType.Struct)] object OpenMode);
    }
}
