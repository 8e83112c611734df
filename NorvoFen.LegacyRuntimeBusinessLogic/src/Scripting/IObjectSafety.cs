/*
 * COM IObjectSafety declaration for reading and setting which safety options an object supports
 * and has enabled, per interface ID.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable SYSLIB1054

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting;

// Ref: Q221992
[ComImport, Guid("CB5BDC81-93C1-11cf-8F20-00805F2CD064"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IObjectSafety
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int GetInterfaceSafetyOptions(ref Guid riid,
		out int pdwSupportedOptions, out int pdwEnabledOptions);

	/// <summary>
	/// Returns the HRESULT as an int; dwOptionSetMask picks which bits of dwEnabledOptions take
	/// effect.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask,
		int dwEnabledOptions);
}
