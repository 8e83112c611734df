/*
 * Gives scripts a string key/value menu cache by forwarding each call to the `MenuCacheController`
 * of the shared rendering central. Every call requires `Shared` and `RenderingCentral` to be
 * present.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom {

  public sealed class WebMenuCacheScriptObject : BaseScriptObject {

    private readonly WebProject _associatedObject;

    internal WebMenuCacheScriptObject(RenderingContext renderingContext, WebProject associatedObject) : base(renderingContext) {
      _associatedObject = associatedObject;
    }

    /// <summary>
    /// `fallback` defaults to null and is passed on to the controller unchanged.
    /// </summary>
    public string get(string key, string fallback = null) { return RenderingContext.Shared.RenderingCentral.MenuCacheController.Get(key, fallback); }

    public void set(string key, string value) { RenderingContext.Shared.RenderingCentral.MenuCacheController.Set(key, value); }

    public void remove(string key) { RenderingContext.Shared.RenderingCentral.MenuCacheController.Remove(key); }

    /// <summary>
    /// Passes the controller a fixed reason string that names the scripting call.
    /// </summary>
    public void clear() { RenderingContext.Shared.RenderingCentral.MenuCacheController.ClearCache("Called 'clear()' from scripting."); }

  }

}
