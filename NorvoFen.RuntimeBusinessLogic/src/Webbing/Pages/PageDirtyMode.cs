using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
/// <summary>
/// Whether only dirty or all items
/// </summary>
public enum PageDirtyMode
{
	/// <summary>
	/// Dirty is 0, so it is the default value, unlike the other mode enums here.
	/// </summary>
	Dirty = 0, // 0

	All
}
