/*
 * Declares a host security manager interface whose methods return the raw HRESULT as an int
 * instead of throwing, so every caller must check the returned value itself.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    [ComImport]
    [Guid("3af280b6-cb3f-11d0-891e-00c04fb6bfc4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IInternetHostSecurityManager
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        int GetSecurityId([Out] byte[] pbSecurityId, [In] [Out] ref IntPtr pcbSecurityId, IntPtr dwReserved);

        /// <summary>
        /// pPolicy receives the policy chosen for the action, such as UrlPolicy.DisAllow, and
        /// pContext carries optional context bytes of length cbContext.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        int ProcessUrlAction(int dwAction, [Out] int[] pPolicy, int cbPolicy, [Out] byte[] pContext, int cbContext,
            int dwFlags, int dwReserved);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        int QueryCustomPolicy(Guid guidKey, out byte[] ppPolicy, out int pcbPolicy, byte[] pContext, int cbContext,
            int dwReserved);
    }
}
