using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

public static class WebPageKeywordsHelper
{
    /// <summary>
    /// Rebuilds the stored search keywords of a page from its fields and its indexed articles.
    /// </summary>
    /// <param name="page">Page to update keywords for.</param>
    public static void UpdateKeywords(WebPage page)
    {
        if (page != null)
        {
            // Process fields of the page.
            var keywordsStorage = new RenderedPageKeywordsStorageNew(page.WebProject);

            // Existing keywords are discarded first so stale terms from removed fields or articles
            // do not survive the rebuild.
            keywordsStorage.Discard();
            keywordsStorage.AddKeywords(page, page.Name);
            keywordsStorage.AddKeywords(page, page.Title);
            keywordsStorage.AddKeywords(page, page.Description);
            keywordsStorage.AddKeywords(page, page.SeoKeywords);
            // Each meta keyword is added separately rather than as one joined string.
            var keywords = page.MetaKeywords;
            if (keywords != null)
            {
                foreach (var keyword in keywords)
                {
                    keywordsStorage.AddKeywords(page, keyword);
                }
            }

            // Get articles.
            var articles = page.WebProject.PageManager.GetArticles(page, PageActiveMode.Active)
                .Where(article => article != null && WantIncludeInIndex(article));

            // Process fields of the articles.
            foreach (var article in articles)
            {
                // Only active articles whose style does not exclude them from the search index
                // contribute.
                keywordsStorage.AddKeywords(page, article.Index);
            }

            // Nothing is persisted until Flush; an exception before this point leaves the stored
            // keywords as they were before Discard took effect.
            keywordsStorage.Flush();
        }
    }

    internal static bool WantIncludeInIndex(WebArticle article)
    {
        var style = article.GetStyle();
        // A missing style counts as included; only an explicit IncludeInSearchIndex of false
        // excludes the article.
        return style is not { IncludeInSearchIndex: false };
    }
}
