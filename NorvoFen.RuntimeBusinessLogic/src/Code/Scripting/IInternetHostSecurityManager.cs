using System;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBase.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Properties;
using XmlDocument = NorvoFen.RuntimeBase.Code.Xml.XmlDocument;

namespace NorvoFen.RuntimeBusinessLogic.Code.Scripting
{
        /// <summary>
        /// COM interface bound by GUID, with IUnknown layout. Method order sets the vtable slots,
        /// so members must not be reordered, added or removed.
        /// </summary>
        [ComImport,
        InterfaceType( ComInterfaceType.InterfaceIsIUnknown ),
        Guid( "3af280b6-cb3f-11d0-891e-00c04fb6bfc4" )]
    internal interface IInternetHostSecurityManager
    {
        /// <summary>
        /// Retrieve unique identifier for the security context.
        /// </summary>
        /// <param name="pbSecurityId">Security ID.</param>
        /// <param name="pcbSecurityId">Size of security ID.</param>
        /// <param name="dwReserved">Reserved.</param>
        /// <returns>
        /// If the method succeeds, the return value is S_OK.
        /// If the method fails, the return value is an HRESULT error code.
        /// </returns>
        [PreserveSig]
        [return: MarshalAs( UnmanagedType.I4 )]
        int GetSecurityId( [Out] byte[] pbSecurityId, [In, Out] ref IntPtr pcbSecurityId, IntPtr dwReserved );

        /// <summary>
        /// Retrieves the policy for the specified URL action.
        /// </summary>
        /// <param name="dwAction">Flag indicating the URL action.</param>
        /// <param name="pPolicy">Buffer to receive the policy for the URL action.</param>
        /// <param name="cbPolicy">Size of buffer to receive policy.</param>
        /// <param name="pContext">Additional context provided by some URL actions</param>
        /// <param name="cbContext">Size of additional context provided by some URL actions.</param>
        /// <param name="dwFlags">Flags specifying action-specific behavior.</param>
        /// <param name="dwReserved">
        /// Reserved and must be 0.
        /// </param>
        /// <returns>
        /// If the method succeeds, the return value is S_OK.
        /// If the method fails, the return value is an HRESULT error code.
        /// </returns>
        [PreserveSig]
        [return: MarshalAs( UnmanagedType.I4 )]
        int ProcessUrlAction( int dwAction, [Out] int[] pPolicy, int cbPolicy, [Out] byte[] pContext, int cbContext, int dwFlags, int dwReserved );

        /*Retrieves a custom policy.*/
        [PreserveSig]
        [return: MarshalAs( UnmanagedType.I4 )]
        int QueryCustomPolicy( Guid guidKey, out byte[] ppPolicy, out int pcbPolicy, byte[] pContext, int cbContext, int dwReserved );
    }
}
