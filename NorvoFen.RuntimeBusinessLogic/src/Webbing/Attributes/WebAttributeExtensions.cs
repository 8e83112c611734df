/*
 * Helpers that format an attribute for logs and set a page attribute by name.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;

public static class WebAttributeExtensions
{
	public static string ToShortLogInfo(this WebAttribute attribute)
	{
		if (attribute == null)
		{
			return "null";
		}
		return $"„{attribute.Name}“, ID {attribute.ID}";
	}

	public static void SetAttribute(this NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPage page, string name, string value, string categoryName = null)
	{
		// With a null page the call does nothing.
		page?.WebProject.AttributeManager.SetPageAttribute(page, name, value, categoryName, null, true, false, true, false);
	}
}
