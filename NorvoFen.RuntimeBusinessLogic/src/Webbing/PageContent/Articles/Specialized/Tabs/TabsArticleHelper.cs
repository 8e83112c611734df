/*
 * Value keys for the tabs article: fixed color and icon keys, a tab count, and per-tab title and
 * content keys formatted with a tab index.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Tabs;

public static class TabsArticleHelper
{
	public const string KeyColorBackActive = "color_back_active";
	public const string KeyColorBackInactive = "color_back_inactive";
	public const string KeyColorTextActive = "color_text_active";
	public const string KeyColorTextInactive = "color_text_inactive";
	public const string KeyColorBorder = "color_border";

	public const string KeyShowIcons = "show_icons";

	public const string KeyTabCount = "tab-count";
	public const string KeyTabTitle = "tab-title-{0}";
	/// <summary>
	/// The string is tab-content-{0}, matching the help text, even though the constant is named
	/// Description.
	/// </summary>
	public const string KeyTabDescription = "tab-content-{0}";
}
