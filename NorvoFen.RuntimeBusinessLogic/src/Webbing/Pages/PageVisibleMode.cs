using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

/// <summary>
/// Nach sichtbaren oder nicht sichtbaren Seiten filtern
/// </summary>
public enum PageVisibleMode
{
	/// <summary>
	/// Visible is 0, so it is the default value.
	/// </summary>
	Visible,

	All
}
