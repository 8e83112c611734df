using NorvoFen.RuntimeBase.Code.Model;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects
{
	/// <summary>
	/// Represents a method that handles the WebEntityStoredSysEvent event.
	/// </summary>
	public delegate void WebEntityStoredEventHandler (object sender, WebEntityStoredEventArgs e) ;
}
