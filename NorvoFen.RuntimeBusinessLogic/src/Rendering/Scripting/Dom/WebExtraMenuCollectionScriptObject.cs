/*
 * Wraps extra-menu models as script objects, giving each one its zero-based position and the total
 * count. For three menus, the last one receives index 2 and count 3. Entries are not filtered, so
 * indices match the source list one to one.
 */
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.ExtraMenu;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

public sealed class WebExtraMenuCollectionScriptObject : BaseCollectionScriptObject
{
    private readonly IList<ExtraMenuModel> _associatedObject;

    internal WebExtraMenuCollectionScriptObject(RenderingContext renderingContext, IList<ExtraMenuModel> associatedObject)
        : base(convertArray(renderingContext, associatedObject))
    {
        _associatedObject = associatedObject;
    }

    private static System.Collections.IList convertArray(RenderingContext renderingContext, IList<ExtraMenuModel> associatedObject)
    {
        var toReturn = new System.Collections.ArrayList();

        if (associatedObject != null)
        {
            // MoreEnumerable.Index pairs each element with its zero-based position as Key, and the
            // element is in Value.
            foreach (var indexedItem in MoreLinq.MoreEnumerable.Index(associatedObject))
            {
                toReturn.Add(new WebExtraMenuScriptObject(renderingContext, indexedItem.Value, indexedItem.Key, associatedObject.Count));
            }
        }

        return toReturn;
    }

    public WebExtraMenuScriptObject item(int index)
    {
        return (WebExtraMenuScriptObject)GetItem(index);
    }
}
