/*
 * Typed collection of web articles that can be filled from a list; a null or empty list gives an
 * empty collection.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

public class WebArticleTypedCollection : WebObjectBaseCollection<WebArticle>
{
    public WebArticleTypedCollection() { }

    public WebArticleTypedCollection(List<WebArticle>? collection)
    {
        if (collection != null && collection.Count > 0)
        {
            AddRange([.. collection]);
        }
    }
}
