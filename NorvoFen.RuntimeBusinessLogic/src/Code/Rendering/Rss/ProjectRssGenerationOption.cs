/*
 * Choices for whether and how a project produces an RSS feed. Each label is looked up by resource
 * key through LocalizableDescription.
 */
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Sys.Logging;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBase.Code.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Rss
{
    /// <summary>
    /// Values are implicit, 0 to 2, so inserting a member shifts the numbers of every member after
    /// it.
    /// </summary>
    public enum ProjectRssGenerationOption
    {
        [LocalizableDescription( "Str_ProjectRssGenerationOption_DoNotGenerateRssFeed", typeof( Resources ) )]
        DoNotGenerateRssFeed,

        /// <summary>
        /// Marked articles are left out here, while the next option reverses the rule and takes
        /// only the marked articles.
        /// </summary>
        [LocalizableDescription( "Str_ProjectRssGenerationOption_GenerateRssFeedForAllItemsExceptTheMarkedArticles", typeof( Resources ) )]
        GenerateRssFeedForAllItemsExceptTheMarkedArticles,

        [LocalizableDescription( "Str_ProjectRssGenerationOption_GenerateRssFeedForNoItemsExceptTheMarkedArticles", typeof( Resources ) )]
        GenerateRssFeedForNoItemsExceptTheMarkedArticles,
    }
}
