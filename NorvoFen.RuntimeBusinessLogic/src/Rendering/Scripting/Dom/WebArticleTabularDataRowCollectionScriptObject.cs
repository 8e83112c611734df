/*
 * Exposes a list of tabular row models to scripts as an indexable collection. Each non-null row
 * becomes a WebArticleTabularDataRowScriptObject that carries the article and field name, which it
 * needs later to look up its cells. Null rows are skipped, so the indices are positions among the
 * non-null rows only.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

public sealed class WebArticleTabularDataRowCollectionScriptObject : BaseCollectionScriptObject
{
    private readonly List<TabularDataRowModel?> _associatedObject;

    internal WebArticleTabularDataRowCollectionScriptObject(RenderingContext renderingContext, WebArticle article, string fieldName, List<TabularDataRowModel?> associatedObject )
        : base(convertArray(renderingContext, article, fieldName, associatedObject))
    {
        _associatedObject = associatedObject;
    }

    /// <summary>
    /// A null list gives an empty collection.
    /// </summary>
    private static System.Collections.IList convertArray(RenderingContext renderingContext, WebArticle article, string fieldName, IEnumerable<TabularDataRowModel?> associatedObject )
    {
        var toReturn = new System.Collections.ArrayList();

        if (associatedObject != null)
        {
            foreach (var item in associatedObject.Where(a => a != null))
            {
                if (item != null)
                {
                    toReturn.Add(new WebArticleTabularDataRowScriptObject(renderingContext, article, fieldName, item));
                }
            }
        }

        return toReturn;
    }

    public WebArticleTabularDataRowScriptObject item(int index)
    {
        return (WebArticleTabularDataRowScriptObject)GetItem(index);
    }
}
