/*
 * COM import of a service provider that returns a raw interface pointer for a service id and an
 * interface id.
 */
using System;
using System.Runtime.InteropServices;



using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Localization;
using NorvoFen.RuntimeBase.Code.Scripting;
using NorvoFen.RuntimeBase.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Scripting
{
    [ComImport, Guid( "6D5140C1-7436-11CE-8034-00AA006009FA" ), InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
    internal interface IOleServiceProvider
    {
        /// <summary>
        /// The HRESULT is returned rather than thrown. On success ppvObject is an unmanaged pointer
        /// holding a reference that the caller owns and must release, for example with
        /// Marshal.Release.
        /// </summary>
        [PreserveSig]
        int QueryService(
            [In] ref Guid guidService,
            [In] ref Guid riid,
            out IntPtr ppvObject );
    }
}
