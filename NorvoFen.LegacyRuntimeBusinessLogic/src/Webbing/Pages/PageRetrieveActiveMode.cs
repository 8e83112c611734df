/*
 * Page lookup filter: all pages, or only active ones; there is no inactive-only option.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public enum PageRetrieveActiveMode
	{
		ActiveAndInactive,
		OnlyActive
	}
}
