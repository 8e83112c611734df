/*
 * Declares a script-callable dispatch interface whose Call, at dispatch id 0, is the default
 * member.
 */
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IExternalWebBrowserGetSetValueFromScript
	{
		[DispId(0)]
		string Call(string function, string key);
	}
}
