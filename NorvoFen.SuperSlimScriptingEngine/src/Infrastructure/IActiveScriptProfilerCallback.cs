/*
 * Declares the callback interface through which a script engine reports profiling events: setup
 * and shutdown, compiled scripts and functions, and entry to and exit from functions identified by
 * script and function IDs. Being IUnknown-based, its member order fixes the native slots, so
 * members must not be reordered.
 */
using System;
using System.Runtime.InteropServices;

namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    [ComImport]
    [Guid("740eca23-7d9d-42e5-ba9d-f8b24b1c7a9b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IActiveScriptProfilerCallback
    {
        void Initialize([In] uint dwContext);

        void Shutdown([In] HRESULT hrReason);

        void ScriptCompiled([In] int scriptId, [In] ProfilerScriptType type, [In] IntPtr pIDebugDocumentContext);

        void FunctionCompiled(
            [In] int functionId,
            [In] int scriptId,
            [MarshalAs(UnmanagedType.LPWStr), In] string pwszFunctionName,
            [MarshalAs(UnmanagedType.LPWStr), In] string pwszFunctionNameHint,
            [In] IntPtr pIDebugDocumentContext);

        void OnFunctionEnter([In] int scriptId, [In] int functionId);

        void OnFunctionExit([In] int scriptId, [In] int functionId);
    }
}
