/*
 * Declares the handler signature for events that pass ScriptErrorEventArgs.
 */
namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
	public delegate void ScriptErrorEventHandler(object sender, ScriptErrorEventArgs e);
}
