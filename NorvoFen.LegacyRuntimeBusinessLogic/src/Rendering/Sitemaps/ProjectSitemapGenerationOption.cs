using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Sitemaps;

/// <summary>
/// Defines what to do when rendering the Sitemap feed
/// </summary>
public enum ProjectSitemapGenerationOption
{
	/// <summary>
	/// Do not generate a Sitemap
	/// </summary>
	[LocalizableDescription("Str_ProjectSitemapGenerationOption_DoNotGenerateSitemap", typeof(Resources))]
	DoNotGenerateSitemap = 0,

	/// <summary>
	/// Generate a Sitemap, but exclude pages that are marked with attribute and attribute value. 
	/// </summary>
	[LocalizableDescription("Str_ProjectSitemapGenerationOption_GenerateSitemapForAllItemsExceptTheMarkedPages", typeof(Resources))]
	GenerateSitemapForAllItemsExceptTheMarkedPages = 1,
}
