using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

/// <summary>
/// Whether only active or all items
/// </summary>
public enum PageActiveMode
{
	/// <summary>
	/// All is 0, so it is the default value.
	/// </summary>
	All, // 0

	Active
}
