using System.Runtime.InteropServices;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting;

// Dummy interface to check whether we have a given COM object
[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
	Guid("00020400-0000-0000-C000-000000000046")]
internal interface IScript
{
	/// <summary>
	/// The GUID is the one for IDispatch, so this cast checks for a dispatch object.
	/// </summary>
	object FindProxyForURL(string url, string host);
}
