using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace NorvoFen.RuntimeBusinessLogic.Scripting
{
    /// <summary>
    /// Values are passed to the native script engine as raw numbers, so they must keep these exact
    /// values.
    /// </summary>
    enum ScriptThreadState : uint
    {
        NotInScript = 0,
        Running = 1,
    }

    /// <summary>
    /// http://msdn.microsoft.com/en-us/library/bb774709.aspx
    /// </summary>
    [Flags]
    enum ScriptInfo : uint
    {
        None = 0,
        IUnknown = 1,
        ITypeInfo = 2,
    }

    /// <summary>
    /// Only the bits declared here may be combined; the engine reads each bit, so renumbering
    /// breaks item registration.
    /// </summary>
    [Flags]
    enum ScriptItem : uint
    {
        None = 0,
        IsVisible = 2,
        IsSource = 4,
        GlobalMembers = 8,
        IsPersistent = 64,
        CodeOnly = 512,
        NoCode = 1024,
    }

    /// <summary>
    /// Flags are combined for the parse calls below; each must keep its bit value, for example
    /// IsExpression | IsVisible = 34.
    /// </summary>
    [Flags]
    enum ScriptText : uint
    {
        None = 0,

        DelayExecution = 1,
        IsVisible = 2,

        IsExpression = 32,
        IsPersistent = 64,
        HostManageSource = 128,
    }

    /// <summary>
    /// The engine reports state changes with these numbers through OnStateChange, so the values
    /// cannot be reordered.
    /// </summary>
    enum ScriptState : uint
    {
        Uninitialized = 0,
        Started = 1,
        Connected = 2,
        Disconnected = 3,
        Closed = 4,
        Initialized = 5,
    }

    /// <summary>
    /// Only the disallow value is declared, so any policy result built from this enum is always
    /// this one number.
    /// </summary>
    enum UrlPolicy
    {
        DisAllow = 0x03,
    }

    /// <summary>
    /// For an IUnknown-based COM interface the member order is the vtable order, so inserting or
    /// reordering members breaks every call after that slot.
    /// </summary>
    [ComImport]
    [GuidAttribute("DB01A1E3-A42B-11cf-8F20-00805F2CD064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IActiveScriptSite
    {
        void GetLCID(out Int32 lcid);

        /// <summary>
        /// The engine passes caller-allocated arrays here; the host fills them according to the
        /// bits set in returnMask.
        /// </summary>
        void GetItemInfo(String name, ScriptInfo returnMask, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.IUnknown)] object[] item, [Out, MarshalAs(UnmanagedType.LPArray)] IntPtr[] typeInfo);
        void GetDocVersionString(out string version);
        void OnScriptTerminate(object result, System.Runtime.InteropServices.ComTypes.EXCEPINFO exceptionInfo);
        void OnStateChange(ScriptState scriptState);
        void OnScriptError(IActiveScriptError scriptError);
        void OnEnterScript();
        void OnLeaveScript();
    }

    /// <summary>
    /// No PreserveSig on the methods of IActiveScriptSite above, so failures there surface as
    /// exceptions, while QueryService returns its HRESULT as an int.
    /// </summary>
    [ComImport]
    [GuidAttribute("6D5140C1-7436-11CE-8034-00AA006009FA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IOleServiceProvider
    {
        // Takes in a GUID, And returns an object that implementes the interface represented by the GUID.
        [PreserveSig]
        int QueryService([In] ref Guid guidService, [In] ref Guid riid, out IntPtr ppvObject);
    }

    /// <summary>
    /// Every method keeps PreserveSig, so callers must check the returned HRESULT themselves; a
    /// failure code never throws.
    /// </summary>
    [ComImport()]
    [Guid("3af280b6-cb3f-11d0-891e-00c04fb6bfc4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IInternetHostSecurityManager
    {
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int GetSecurityId(
            [Out] byte[] pbSecurityId,
            [In, Out] ref IntPtr pcbSecurityId,
            IntPtr dwReserved
            );

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int ProcessUrlAction(
            int dwAction,
            [Out] int[] pPolicy,
            int cbPolicy,
            [Out] byte[] pContext,
            int cbContext,
            int dwFlags,
            int dwReserved
            );

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int QueryCustomPolicy(
            System.Guid guidKey,
            out byte[] ppPolicy,
            out int pcbPolicy,
            byte[] pContext,
            int cbContext,
            int dwReserved
            );
    }

    /// <summary>
    /// This is the IDispatch IID, so calls such as FindProxyForURL are resolved by name at run time
    /// rather than by vtable slot.
    /// </summary>
    [ComImport]
    [GuidAttribute("00020400-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface IScript
    {
        object FindProxyForURL(string url, string host);
    }

    /// <summary>
    /// Both methods return the HRESULT directly; option masks are passed as plain Int32 bit sets.
    /// </summary>
    [ComImport,
    Guid("CB5BDC81-93C1-11cf-8F20-00805F2CD064"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
    ]
    interface IObjectSafety
    {
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        Int32 GetInterfaceSafetyOptions(
                        [In] ref Guid riid,
                        [Out] out Int32 pdwSupportedOptions,
                        [Out] out Int32 pdwEnabledOptions
                        );

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        Int32 SetInterfaceSafetyOptions(
                        [In] ref Guid riid,
                        [In] Int32 dwOptionSetMask,
                        [In] Int32 dwEnabledOptions
                        );
    }

    /// <summary>
    /// The method order must match the engine's vtable; InitNew has to run before scripts are
    /// parsed.
    /// </summary>
    [
    ComImport,
    Guid("C7EF7658-E1EE-480E-97EA-D52CB4D76D17"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IActiveScriptParse64
    {
        void InitNew();

        void AddScriptlet(
            [In] String defaultName,
            [In] String code,
            [In] String itemName,
            [In] String subItemName,
            [In] String eventName,
            [In] String delimiter,
            [In] IntPtr sourceContextCookie,
            [In] UInt32 startingLineNumber,
            [In] ScriptText flags,
            [Out] out String name,
            [Out] out System.Runtime.InteropServices.ComTypes.EXCEPINFO exceptionInfo);

        /// <summary>
        /// The result is marshalled as a VARIANT, so it comes back as a boxed managed value or
        /// null.
        /// </summary>
        void ParseScriptText(
            [In] String code,
            [In] String itemName,
            [In, MarshalAs(UnmanagedType.IUnknown)] Object context,
            [In] String delimiter,
            [In] IntPtr sourceContextCookie,
            [In] UInt32 startingLineNumber,
            [In] ScriptText flags,
            [Out, MarshalAs(UnmanagedType.Struct)] out Object result,
            [Out] out System.Runtime.InteropServices.ComTypes.EXCEPINFO exceptionInfo);
    }
}
