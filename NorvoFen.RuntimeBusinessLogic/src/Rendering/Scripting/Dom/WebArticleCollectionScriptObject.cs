/*
 * Presents a list of web articles to scripts as an indexed collection. The constructor wraps each
 * non-null article in a WebArticleScriptObject and hands these wrappers to the base collection.
 * item() fetches an entry through the base lookup and casts it back to that wrapper type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;


public sealed class WebArticleCollectionScriptObject : BaseCollectionScriptObject
{
    private readonly List<WebArticle> _associatedObject;

    internal WebArticleCollectionScriptObject(
        RenderingContext renderingContext,
        List<WebArticle> associatedObject)
        : base(convertArray(renderingContext, associatedObject))
    {
        _associatedObject = associatedObject;
    }

    #region Methods

    private static IList convertArray(
        RenderingContext renderingContext,
        IEnumerable<WebArticle> associatedObject)
    {
        var arr = new ArrayList();
        // A null list yields an empty collection instead of an exception.
        if (associatedObject != null)
        {
            // Skipping nulls shifts positions: for [a, null, b], b sits at collection index 1 but
            // at source index 2.
            foreach (var webArticle in associatedObject.Where(a => a != null))
                arr.Add(new WebArticleScriptObject(renderingContext, webArticle));
        }

        return arr;
    }

    #endregion

    #region Item Methods

    public WebArticleScriptObject item(int index) => (WebArticleScriptObject) GetItem(index);

    #endregion
}
