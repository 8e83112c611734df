/*
 * Wraps every container in the collection as a WebContainerScriptObject for index access from
 * scripts. Unlike the tabular collections, entries are not filtered for null. A null source gives
 * an empty collection.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

public sealed class WebContainerCollectionScriptObject : BaseCollectionScriptObject
{
    private readonly WebContainerCollection _associatedObject;

    internal WebContainerCollectionScriptObject(RenderingContext renderingContext, WebContainerCollection associatedObject)
        : base(convertArray(renderingContext, associatedObject))
    {
        _associatedObject = associatedObject;
    }

    private static System.Collections.IList convertArray(RenderingContext renderingContext, IEnumerable<WebContainer> associatedObject)
    {
        var toReturn = new System.Collections.ArrayList();

        if (associatedObject != null)
        {
            foreach (var item in associatedObject)
            {
                toReturn.Add(new WebContainerScriptObject(renderingContext, item));
            }
        }

        return toReturn;
    }

    public WebContainerScriptObject item(int index)
    {
        return (WebContainerScriptObject)GetItem(index);
    }
}
