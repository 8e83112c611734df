/*
 * Project choices for sitemap generation: none, or every item except marked pages, each shown
 * through a localized resource key.
 */
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Sitemaps
{
	public enum ProjectSitemapGenerationOption
	{
		[LocalizableDescriptionAttribute("Str_ProjectSitemapGenerationOption_DoNotGenerateSitemap", typeof(Properties.Resources))]
		DoNotGenerateSitemap,
		[LocalizableDescriptionAttribute("Str_ProjectSitemapGenerationOption_GenerateSitemapForAllItemsExceptTheMarkedPages", typeof(Properties.Resources))]
		GenerateSitemapForAllItemsExceptTheMarkedPages,
	}
}
