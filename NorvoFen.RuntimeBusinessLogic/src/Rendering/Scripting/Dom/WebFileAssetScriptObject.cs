/*
 * Adds a script-visible path to the common asset wrapper for a file asset.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom {
  public sealed class WebFileAssetScriptObject : WebAssetScriptObject {

    private readonly WebFileAsset _associatedObject;

    internal WebFileAssetScriptObject(RenderingContext renderingContext, WebFileAsset associatedObject) : base(renderingContext, associatedObject) {
      _associatedObject = associatedObject;
    }

    /// <summary>
    /// The path is computed on every read by a new `WebFileAssetController`. It is relative to the
    /// project's layout and to the page being rendered, so the same asset can give different paths
    /// on different pages.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public string path { get { return new WebFileAssetController(_associatedObject).GetFileAssetRelativeVirtualFilePath(_associatedObject.WebProject.GetLayout(), RenderingContext.Page); } }

  }

}
