/*
 * Managed declaration of the COM host security manager interface, bound by its GUID with an
 * IUnknown-based layout.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable SYSLIB1054

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting;

[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("3af280b6-cb3f-11d0-891e-00c04fb6bfc4")]
internal interface IInternetHostSecurityManager
{
	/// <summary>
	/// PreserveSig keeps the HRESULT as the int return value, so failures come back as codes rather
	/// than exceptions.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int GetSecurityId([Out] byte[] pbSecurityId, [In, Out] ref IntPtr pcbSecurityId, IntPtr dwReserved);

	/// <summary>
	/// The [Out] arrays must be allocated by the caller, with their sizes given in cbPolicy and
	/// cbContext.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int ProcessUrlAction(int dwAction, [Out] int[] pPolicy, int cbPolicy, [Out] byte[] pContext, int cbContext, int dwFlags,
		int dwReserved);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int QueryCustomPolicy(Guid guidKey, out byte[] ppPolicy, out int pcbPolicy, byte[] pContext, int cbContext,
		int dwReserved);
}
