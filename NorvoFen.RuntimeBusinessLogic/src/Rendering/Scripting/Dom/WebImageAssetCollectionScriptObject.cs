/*
 * Wraps a `WebImageAssetCollection` as a script collection of image asset wrappers. The wrappers
 * are built once in the constructor by `convertArray` and handed to the base class.
 */
using System.Collections;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom {

  public sealed class WebImageAssetCollectionScriptObject : BaseCollectionScriptObject {

    private readonly WebImageAssetCollection _associatedObject;

    internal WebImageAssetCollectionScriptObject(RenderingContext renderingContext, WebImageAssetCollection associatedObject) : base(convertArray(renderingContext, associatedObject)) {
      _associatedObject = associatedObject;
    }

    /// <summary>
    /// Keeps the source order. A null source gives an empty list instead of an error.
    /// </summary>
    private static IList convertArray(RenderingContext renderingContext, IEnumerable<WebImageAsset> associatedObject) {
      var list = new ArrayList();
      if (associatedObject != null) {
        foreach (var item in associatedObject) {
          list.Add(new WebImageAssetScriptObject(renderingContext, item));
        }
      }
      return list;
    }

    /// <summary>
    /// Hides the base accessor to return the typed wrapper. The cast holds because `convertArray`
    /// stores only `WebImageAssetScriptObject` instances.
    /// </summary>
    public new WebImageAssetScriptObject item(int index) { return (WebImageAssetScriptObject)GetItem(index); }

  }

}
