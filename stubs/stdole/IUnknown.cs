// Stand-in for the OLE type library's IUnknown and IDispatch (the served stdole package lacks them): the COM interfaces that 017's browser event args carry.
using System.Runtime.InteropServices;

namespace stdole
{
    [ComImport, Guid("00000000-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUnknown
    {
    }

    [ComImport, Guid("00020400-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDispatch
    {
    }
}
