/*
 * Project choices for RSS generation: none, every item except marked articles, or no items except
 * marked articles. Each member's display text comes from a localized resource key.
 */
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Rss
{
	public enum ProjectRssGenerationOption
	{
		[LocalizableDescriptionAttribute("Str_ProjectRssGenerationOption_DoNotGenerateRssFeed", typeof(Properties.Resources))]
		DoNotGenerateRssFeed,

		[LocalizableDescriptionAttribute("Str_ProjectRssGenerationOption_GenerateRssFeedForAllItemsExceptTheMarkedArticles", typeof(Properties.Resources))]
		GenerateRssFeedForAllItemsExceptTheMarkedArticles,

		[LocalizableDescriptionAttribute("Str_ProjectRssGenerationOption_GenerateRssFeedForNoItemsExceptTheMarkedArticles", typeof(Properties.Resources))]
		GenerateRssFeedForNoItemsExceptTheMarkedArticles,
	}
}
