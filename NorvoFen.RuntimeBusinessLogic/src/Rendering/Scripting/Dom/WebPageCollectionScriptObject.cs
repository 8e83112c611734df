/*
 * Wraps a `WebPageCollection` as a script collection of page wrappers. The wrappers are built once
 * in the constructor by `convertArray` and handed to the base class.
 */
using System.Collections;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom {

  public sealed class WebPageCollectionScriptObject : BaseCollectionScriptObject {

    private readonly WebPageCollection _associatedObject;

    internal WebPageCollectionScriptObject(RenderingContext renderingContext, WebPageCollection associatedObject) : base(convertArray(renderingContext, associatedObject)) {
      _associatedObject = associatedObject;
    }

    /// <summary>
    /// Keeps the page order. A null source gives an empty list instead of an error.
    /// </summary>
    private static IList convertArray(RenderingContext renderingContext, IEnumerable<WebPage> associatedObject) {
      var list = new ArrayList();
      if (associatedObject != null) {
        foreach (var item in associatedObject) {
          list.Add(new WebPageScriptObject(renderingContext, item));
        }
      }
      return list;
    }

    /// <summary>
    /// Hides the base accessor to return the typed page wrapper. The cast holds because
    /// `convertArray` stores only `WebPageScriptObject` instances.
    /// </summary>
    public new WebPageScriptObject item(int index) { return (WebPageScriptObject)GetItem(index); }

  }

}
