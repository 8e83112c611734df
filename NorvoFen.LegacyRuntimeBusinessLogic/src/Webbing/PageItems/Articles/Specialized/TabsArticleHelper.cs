namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles.Specialized;

/// <summary>
/// Keys for the values of a tabs article; the indexed keys are formatted with the number of the
/// tab, from zero up to the tab count.
/// </summary>
public static class TabsArticleHelper
{
	/// <summary>
	/// Identifies the display style (list_text, list_image, toc, list_preview...)
	/// </summary>
	public const string KeyDisplayAs = "display";

	/// <summary>
	/// Identifies the possible values so one can re-create them for dyndialog
	/// </summary>
	public const string KeyDisplayAsValues = "_display_values";

	/// <summary>
	/// The primary color (maybe background, maybe font color)
	/// </summary>
	public const string KeyColorBackActive = "color_back_active";

	/// <summary>
	/// The secondary color (maybe background, maybe font color)
	/// </summary>
	public const string KeyColorBackInactive = "color_back_inactive";

	/// <summary>
	/// The text color when it is the active tab
	/// </summary>
	public const string KeyColorTextActive = "color_text_active";

	/// <summary>
	/// The text color when it is an inactive tab
	/// </summary>
	public const string KeyColorTextInactive = "color_text_inactive";

	/// <summary>
	/// The border color
	/// </summary>
	public const string KeyColorBorder = "color_border";

	/// <summary>
	/// Num of tabs
	/// </summary>
	public const string KeyTabCount = "tab-count";

	/// <summary>
	/// Private prefix format for format string "{0}"
	/// </summary>
	public const string KeyTabTitle = "tab-title-{0}";

	/// <summary>
	/// Private prefix format for format string "{0}"
	/// </summary>
	public const string KeyTabDescription = "tab-content-{0}";
}
