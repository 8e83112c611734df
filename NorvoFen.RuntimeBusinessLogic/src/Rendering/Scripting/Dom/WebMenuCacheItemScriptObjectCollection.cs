/*
 * Turns an array of menu cache item models into a script collection of item wrappers, built once
 * at construction. `WebMenuCacheItemScriptObject.Children` uses it for each nested level.
 */
using System.Collections;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.MenuCaching;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom {

  public sealed class WebMenuCacheItemScriptObjectCollection : BaseCollectionScriptObject {

    internal WebMenuCacheItemScriptObjectCollection(RenderingContext renderingContext, WebMenuCacheItemModel[] associatedObject) : base(convertArray(renderingContext, associatedObject)) {
    }

    /// <summary>
    /// Keeps the model order. A null array gives an empty list.
    /// </summary>
    private static IList convertArray(RenderingContext renderingContext, IEnumerable<WebMenuCacheItemModel> associatedObject) {
      var list = new ArrayList();
      if (associatedObject != null) {
        foreach (var item in associatedObject) {
          list.Add(new WebMenuCacheItemScriptObject(renderingContext, item));
        }
      }
      return list;
    }

    /// <summary>
    /// Hides the base accessor to return the typed wrapper. The cast holds because only item
    /// wrappers are stored.
    /// </summary>
    public new WebMenuCacheItemScriptObject item(int index) { return (WebMenuCacheItemScriptObject)GetItem(index); }

  }

}
