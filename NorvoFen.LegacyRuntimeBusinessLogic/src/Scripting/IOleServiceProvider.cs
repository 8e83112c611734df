/*
 * COM service-provider declaration for asking an object for a service by GUID.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable SYSLIB1054

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting;

[ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IOleServiceProvider
{
	/// <summary>
	/// The result comes back as a raw IntPtr, and the HRESULT as the int.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int QueryService([In] ref Guid guidService, [In] ref Guid riid, out IntPtr ppvObject);
}
