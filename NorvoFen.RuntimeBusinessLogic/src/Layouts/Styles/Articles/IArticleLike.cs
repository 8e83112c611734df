/*
 * An article-like item with ids for itself and its page, type and area names, a values dictionary,
 * CSS properties, and a style with a separate StyleSafe accessor.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

public interface IArticleLike:ICssProps
{
    int ID { get; }

    int PageID { get; }

    string TypeName { get; }

    string AreaName { get; }

    StringObjectDictionary Values { get; }

    IArticleStyleLike Style { get; }

    IArticleStyleLike StyleSafe { get; }
}
