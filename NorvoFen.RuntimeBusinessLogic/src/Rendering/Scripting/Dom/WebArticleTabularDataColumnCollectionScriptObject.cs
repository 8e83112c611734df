/*
 * Exposes a list of tabular column models to scripts as an indexable collection. Each non-null
 * column becomes a WebArticleTabularDataColumnScriptObject, which receives the same context,
 * article and field name. Null entries are dropped, so an index counts only the non-null columns:
 * for [a, null, b], item(1) is b. A null list gives an empty collection.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

public sealed class WebArticleTabularDataColumnCollectionScriptObject : BaseCollectionScriptObject
{
    private readonly List<TabularDataColumnModel?> _associatedObject;

    internal WebArticleTabularDataColumnCollectionScriptObject(RenderingContext renderingContext, WebArticle article, string fieldName, List<TabularDataColumnModel?> associatedObject)
        : base(convertArray(renderingContext, article, fieldName, associatedObject))
    {
        _associatedObject = associatedObject;
    }

    /// <summary>
    /// The article and field name are passed through to each column object; the collection itself
    /// does not use them.
    /// </summary>
    private static System.Collections.IList convertArray(RenderingContext renderingContext, WebArticle article, string fieldName, IEnumerable<TabularDataColumnModel?> associatedObject)
    {
        var toReturn = new System.Collections.ArrayList();

        if (associatedObject != null)
        {
            foreach (var item in associatedObject.Where(a => a != null))
            {
                if (item != null)
                {
                    toReturn.Add(new WebArticleTabularDataColumnScriptObject(renderingContext, article, fieldName, item));
                }
            }
        }

        return toReturn;
    }

    public WebArticleTabularDataColumnScriptObject item(int index)
    {
        return (WebArticleTabularDataColumnScriptObject)GetItem(index);
    }
}
