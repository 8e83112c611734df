/*
 * COM import of the object safety interface; its Guid must match the interface identifier exactly,
 * or the cast to it fails.
 */
using System;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBase.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Properties;
using XmlDocument = NorvoFen.RuntimeBase.Code.Xml.XmlDocument;

namespace NorvoFen.RuntimeBusinessLogic.Code.Scripting
{
    [ComImport,
    InterfaceType( ComInterfaceType.InterfaceIsIUnknown ),
    Guid( "CB5BDC81-93C1-11cf-8F20-00805F2CD064" )]
    internal interface IObjectSafety
    {
        /// <summary>
        /// PreserveSig makes the HRESULT the return value instead of an exception, so callers must
        /// check it. Supported and enabled options come back as bit masks for the given interface
        /// id.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs( UnmanagedType.I4 )]
        int GetInterfaceSafetyOptions( ref Guid riid, out int pdwSupportedOptions, out int pdwEnabledOptions );
        /// <summary>
        /// dwOptionSetMask chooses which bits dwEnabledOptions affects; for example, mask 8 with
        /// enabled 8 turns on INTERFACE_USES_SECURITY_MANAGER and leaves other bits alone.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs( UnmanagedType.I4 )]
        int SetInterfaceSafetyOptions( ref Guid riid, int dwOptionSetMask, int dwEnabledOptions );
    }
}
