/*
 * Page lookup filter on dirty state; OnlyDirty is zero, hence the default.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public enum PageRetrieveDirtyMode
	{
		OnlyDirty,
		DirtyAndClean
	}
}
