/*
 * Lets a page set one of its attributes through its project's attribute manager; a null page is
 * silently ignored.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes
{
	public static class WebAttributeExtensions
	{
		public static void SetAttribute(this WebPage page, string name, string value, string categoryName = null)
		{
			if (page != null)
			{
				page.WebProject.AttributeManager.SetPageAttribute(page, name, value, categoryName);
			}
		}
	}
}
