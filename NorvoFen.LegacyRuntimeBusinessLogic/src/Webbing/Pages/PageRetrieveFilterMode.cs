/*
 * Page filter choices: all pages, menu-invisible pages, or inactive pages.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public enum PageRetrieveFilterMode
	{
		All,
		MenuInvisible,
		Inactive
	}
}
