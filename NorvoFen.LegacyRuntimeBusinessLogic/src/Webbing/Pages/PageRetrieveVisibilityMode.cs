/*
 * Page lookup filter; OnlyVisible is zero, so the default excludes invisible pages.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public enum PageRetrieveVisibilityMode
	{
		OnlyVisible,
		VisibleAndInvisible
	}
}
