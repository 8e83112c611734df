/*
 * Exposes a list of tabular cell models to scripts as an indexable collection. The constructor
 * wraps each non-null cell in a WebArticleTabularDataCellScriptObject and hands the resulting list
 * to the base class. item casts whatever the base returns for that index. Because null cells are
 * skipped, indices count only the non-null cells: for [a, null, b], item(1) is b.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

public sealed class WebArticleTabularDataCellCollectionScriptObject : BaseCollectionScriptObject
{
    private readonly List<TabularDataCellModel?> _associatedObject;

    internal WebArticleTabularDataCellCollectionScriptObject(RenderingContext renderingContext, WebArticle article, string fieldName, List<TabularDataCellModel?> associatedObject)
        : base(convertArray(renderingContext, associatedObject))
    {
        _associatedObject = associatedObject;
    }

    /// <summary>
    /// A null source list gives an empty collection rather than an error.
    /// </summary>
    private static System.Collections.IList convertArray(RenderingContext renderingContext, IEnumerable<TabularDataCellModel?> associatedObject)
    {
        var toReturn = new System.Collections.ArrayList();

        if (associatedObject != null)
        {
            foreach (var item in associatedObject.Where(a => a != null))
            {
                if(item != null)
                {
                    toReturn.Add(new WebArticleTabularDataCellScriptObject(renderingContext, item));
                }
            }
        }

        return toReturn;
    }

    public WebArticleTabularDataCellScriptObject item(int index)
    {
        return (WebArticleTabularDataCellScriptObject)GetItem(index);
    }
}
