/*
 * Declares the managed views of the Windows Active Scripting COM interfaces: the site handed to an
 * engine, the engine, the parse interface in 64-bit and 32-bit forms, the error object an engine
 * reports through the site, and an IDispatch view for calling a script's FindProxyForURL. In the
 * Active Scripting protocol, the host gives the engine its site, adds named items, initializes and
 * parses code, then sets the engine's state. The engine calls back into the site for item lookup,
 * state changes, errors and script entry and exit.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using EXCEPINFO = System.Runtime.InteropServices.ComTypes.EXCEPINFO;

namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    [ComImport]
    [GuidAttribute("DB01A1E3-A42B-11cf-8F20-00805F2CD064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IActiveScriptSite
    {
        /// <summary>
        /// With InterfaceIsIUnknown, vtable slots follow declaration order, so these site methods
        /// must not be reordered or removed.
        /// </summary>
        void GetLCID(out Int32 lcid);

        /// <summary>
        /// The engine asks for a named item. returnMask says whether it wants the object, the type
        /// info pointer or both, written to the first element of the matching one-element array.
        /// </summary>
        void GetItemInfo(String name, ScriptInfo returnMask, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.IUnknown)] object[] item, [Out, MarshalAs(UnmanagedType.LPArray)] IntPtr[] typeInfo);
        void GetDocVersionString(out string version);
        /// <summary>
        /// Called when the script finishes. EXCEPINFO is passed by value and describes any error
        /// that ended it.
        /// </summary>
        void OnScriptTerminate(object result, System.Runtime.InteropServices.ComTypes.EXCEPINFO exceptionInfo);
        void OnStateChange(ScriptState scriptState);
        /// <summary>
        /// The error object handed here gives its text through GetExceptionInfo and its place
        /// through GetSourcePosition.
        /// </summary>
        void OnScriptError(IActiveScriptError scriptError);
        /// <summary>
        /// OnEnterScript and OnLeaveScript bracket each run of script code, so they arrive in
        /// pairs.
        /// </summary>
        void OnEnterScript();
        void OnLeaveScript();
    }

    /// <summary>
    /// The IID is the standard IDispatch one, so calls are late-bound by name: FindProxyForURL
    /// reaches the script function of that name with the URL and its host.
    /// </summary>
    [ComImport]
    [GuidAttribute("00020400-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface IScript
    {
        object FindProxyForURL(string url, string host);
    }

    /// <summary>
    /// The cookie parameter is an IntPtr here and in the 32-bit form, so its width matches the
    /// process pointer size in each.
    /// </summary>
    [
    ComImport,
    Guid("C7EF7658-E1EE-480E-97EA-D52CB4D76D17"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IActiveScriptParse64
    {
        /// <summary>
        /// InitNew must be called once before any code is added or parsed.
        /// </summary>
        void InitNew();

        /// <summary>
        /// Adds a code fragment bound to an item's event. The engine returns the name it chose for
        /// the scriptlet and fills exceptionInfo on failure.
        /// </summary>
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
        /// The result is a pointer to a VARIANT that receives an expression's value; IntPtr.Zero
        /// asks for none.
        /// </summary>
        void ParseScriptText(
            [In] String code,
            [In] String itemName,
            [In, MarshalAs(UnmanagedType.IUnknown)] Object context,
            [In] String delimiter,
            [In] IntPtr sourceContextCookie,
            [In] UInt32 startingLineNumber,
            [In] ScriptText flags,
            [In] IntPtr result,
            [Out] out System.Runtime.InteropServices.ComTypes.EXCEPINFO exceptionInfo);
    }

    /// <summary>
    /// The 32-bit form of IActiveScriptParse64, for a process where IntPtr.Size is 4.
    /// </summary>
    [Guid("BB1A2AE2-A4F9-11cf-8F20-00805F2CD064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IActiveScriptParse32
    {
        void InitNew();

        /// <summary>
        /// Same parameters in the same order as the 64-bit form, so a caller can choose either by
        /// IntPtr.Size and pass identical arguments.
        /// </summary>
        void AddScriptlet(string defaultName, string code, string itemName, string subItemName, string eventName,
            string delimiter, IntPtr sourceContextCookie, uint startingLineNumber, ScriptText flags,
            out string name, out EXCEPINFO exceptionInfo);

        void ParseScriptText(string code, string itemName, [MarshalAs(UnmanagedType.IUnknown)] object context,
            string delimiter, IntPtr sourceContextCookie, uint startingLineNumber, ScriptText flags, IntPtr result,
            out EXCEPINFO exceptionInfo);
    }

    /// <summary>
    /// The engine itself. Only the members that the host calls are declared: the engines here are
    /// the Jint stand-ins (JScriptEngine, ChakraIe9ScriptEngine), no COM objects.
    /// </summary>
    [Guid("BB1A2AE1-A4F9-11cf-8F20-00805F2CD064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IActiveScript
    {
        /// <summary>
        /// The site must be set before the engine runs, because the engine calls back into it for
        /// items, errors and state changes.
        /// </summary>
        void SetScriptSite(IActiveScriptSite site);

        void SetScriptState(ScriptState state);

        /// <summary>
        /// After Close, the engine releases its site and named items and cannot be used again.
        /// </summary>
        void Close();

        /// <summary>
        /// Registers a name that scripts can use; the engine later asks the site's GetItemInfo for
        /// that name's object.
        /// </summary>
        void AddNamedItem(string name, ScriptItem flags);
    }

    /// <summary>
    /// Handed to IActiveScriptSite.OnScriptError; line numbers are zero-based.
    /// </summary>
    [Guid("EAE1BA61-A4ED-11cf-8F20-00805F2CD064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IActiveScriptError
    {
        /// <summary>
        /// Fills the error's EXCEPINFO fields, such as source, description and error code.
        /// </summary>
        void GetExceptionInfo(out EXCEPINFO exceptionInfo);

        /// <summary>
        /// characterPosition is signed while the context and line are unsigned. Add one to
        /// lineNumber to show a one-based line to users.
        /// </summary>
        void GetSourcePosition(out uint sourceContext, out uint lineNumber, out int characterPosition);
    }
}
