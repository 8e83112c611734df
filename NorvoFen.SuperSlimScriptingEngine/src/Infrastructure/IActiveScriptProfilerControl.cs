/*
 * Declares the engine-side control that starts a profiler object by CLSID with an event mask and
 * context value, changes the mask, and stops it with a reason code; SlimScriptEngineProfiler
 * drives it.
 */
using System;
using System.Runtime.InteropServices;

namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    [ComImport]
    [Guid("784b5ff0-69b0-47d1-a7dc-2518f4230e90")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IActiveScriptProfilerControl
    {
        void StartProfiling(
            [In] ref Guid clsidProfilerObject,
            [In] ProfilerEventMask eventMask,
            [In] uint dwContext);

        void SetProfilerEventMask([In] ProfilerEventMask eventMask);

        void StopProfiling([In] HRESULT hrShutdownReason);
    }
}
