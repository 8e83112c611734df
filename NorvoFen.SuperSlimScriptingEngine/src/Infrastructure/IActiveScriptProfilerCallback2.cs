/*
 * Extends the profiler callback with function entry and exit events that name the function and
 * give its script type, instead of passing numeric script and function IDs.
 */
using System.Runtime.InteropServices;

namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    [ComImport]
    [Guid("31B7F8AD-A637-409C-B22F-040995B6103D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IActiveScriptProfilerCallback2 : IActiveScriptProfilerCallback
    {
        void OnFunctionEnterByName([MarshalAs(UnmanagedType.LPWStr), In] string pwszFunctionName,
            [In] ProfilerScriptType scriptType);

        void OnFunctionExitByName([MarshalAs(UnmanagedType.LPWStr), In] string pwszFunctionName,
            [In] ProfilerScriptType scriptType);
    }
}
