/*
 * Declares a handler delegate for app-command events and a three-way routing choice.
 */
namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
	public delegate void AppCommandEventHandler(object sender, AppCommandEventArgs e);

	public enum EventHandled
	{
		Default,
		StopRouting,
		ContinueRouting
	}
}
