using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Users;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects
{
	/// <summary>
	/// Represents a method that handles the CheckOpen event.
	/// </summary>
	public delegate void WebProjectCheckOpenEventHandler (object sender, WebProjectCheckOpenEventArgs e) ;
}
