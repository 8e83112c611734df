using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss;

/// <summary>
/// Defines what to do when rendering the RSS feed
/// </summary>
public enum ProjectRssGenerationOption
{
	/// <summary>
	/// Do not generate a RSS feed
	/// </summary>
	[LocalizableDescription("Str_ProjectRssGenerationOption_DoNotGenerateRssFeed", typeof(Resources))]
	DoNotGenerateRssFeed = 0,

	/// <summary>
	/// Generate RSS feed, but exclude articles that are marked with attribute and attribute value. includes: The template is not rendered!
	/// </summary>
	[LocalizableDescription("Str_ProjectRssGenerationOption_GenerateRssFeedForAllItemsExceptTheMarkedArticles", typeof(Resources))]
	GenerateRssFeedForAllItemsExceptTheMarkedArticles = 1,

	/// <summary>
	/// Generate RSS feed, but exclude all articles but those that are marked with attribute and attribute value. The template is not rendered!
	/// </summary>
	[LocalizableDescription("Str_ProjectRssGenerationOption_GenerateRssFeedForNoItemsExceptTheMarkedArticles", typeof(Resources))]
	GenerateRssFeedForNoItemsExceptTheMarkedArticles = 2,
}
