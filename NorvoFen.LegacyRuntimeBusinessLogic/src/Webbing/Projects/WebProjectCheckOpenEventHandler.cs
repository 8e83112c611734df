/*
 * Standard sender-plus-arguments event signature carrying WebProjectCheckOpenEventArgs.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects
{
	public delegate void WebProjectCheckOpenEventHandler(object sender, WebProjectCheckOpenEventArgs e);
}
