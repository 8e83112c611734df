/*
 * Declares the IDocHostShowUI COM interface, matched by its fixed GUID, through which MSHTML can
 * ask its host to show message boxes and help.
 */
using System.Runtime.InteropServices;
using NorvoFen.RuntimeGui.MiscTools;
using System;

namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
	[ComImport()]
	[GuidAttribute("C4D244B0-D43E-11CF-893B-00AA00BDCE1A")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDocHostShowUI
	{
		/// <summary>
		/// PreserveSig returns the raw HRESULT rather than throwing on failure, and the chosen
		/// button comes back in lpResult.
		/// </summary>
		[PreserveSig]
		[return: MarshalAs(UnmanagedType.U4)]
		int ShowMessage(IntPtr hwnd, [MarshalAs(UnmanagedType.LPWStr)] string lpstrText, [MarshalAs(UnmanagedType.LPWStr)] string lpstrCaption, int dwType, [MarshalAs(UnmanagedType.LPWStr)] string lpstrHelpFile, int dwHelpContext, out int lpResult);

		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.U4)]
		int ShowHelp(IntPtr hwnd, [MarshalAs(UnmanagedType.LPWStr)] string pszHelpFile, int uCommand, int dwData, NativeMethods.POINT ptMouse, [MarshalAs(UnmanagedType.IDispatch)] object pDispatchObjectHit);
	}
}
