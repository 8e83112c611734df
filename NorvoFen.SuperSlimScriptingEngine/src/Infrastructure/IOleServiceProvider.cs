using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    // this interface provides a vend back if the host requests object container sevices from the scripting host
    // you can use this and use QueryService to get to other environment interfaces (e.g. obj models)
    [ComImport]
    [Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IOleServiceProvider
    {
        /// <summary>
        /// The HRESULT is returned directly; ppvObject is a raw interface pointer the caller must
        /// release.
        /// </summary>
        [PreserveSig]
        int QueryService(
            [In] ref Guid guidService,
            [In] ref Guid riid,
            out IntPtr ppvObject);
    }
}
