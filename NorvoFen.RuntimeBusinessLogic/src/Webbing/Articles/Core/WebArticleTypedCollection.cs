/*
 * A typed collection of WebArticle items on the web-object base collection, which can be filled
 * from a list when it is built.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core
{
    /// <summary>
    /// Takes only WebArticle class instances (or descendents of).
    /// </summary>
    public class WebArticleTypedCollection : WebObjectBaseCollection<WebArticle>
    {
        public WebArticleTypedCollection()
        {
        }

        public WebArticleTypedCollection(List<WebArticle> collection)
        {
            // A null or empty list leaves the collection empty, so AddRange is never called with
            // nothing.
            if (collection != null &&
                collection.Count > 0)
            {
                AddRange(collection.ToArray());
            }
        }
    }
}
