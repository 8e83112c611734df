using System.Collections.Generic;
using NorvoFen.RuntimeBase.Code.Model;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
    /// <summary>
    /// Typed collection of <see cref="WebArticle"/> objects.
    /// </summary>
    public class WebArticleTypedCollection : DBObjectBaseCollection<WebArticle>
    {
        /// <summary>
        /// Creates a new empty WebArticleTypedCollection instance.
        /// </summary>
        public WebArticleTypedCollection()
        {
        }

        /// <summary>
        /// Creates a new WebArticleTypedCollection instance with the specified articles.
        /// </summary>
        /// <param name="collection">The articles to add.</param>
        public WebArticleTypedCollection(IEnumerable<WebArticle> collection) :
            base(collection)
        {            
        }

        /// <summary>
        /// Creates a new WebArticleTypedCollection instance with the specified articles.
        /// </summary>
        /// <param name="collection">The articles to add.</param>
        public WebArticleTypedCollection(WebArticleCollection collection)
        {
            // A null or empty collection leaves this one empty.
            if (collection != null && collection.Count > 0)
            {
                // Throws if the list holds any item that is not a WebArticle.
                this.AddRange((WebArticle[])collection.ToArray(typeof(WebArticle)));
            }
        }
    }
}
