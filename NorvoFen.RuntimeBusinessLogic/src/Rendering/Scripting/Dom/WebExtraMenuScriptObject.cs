/*
 * Wraps one extra menu model for scripts and adds position flags derived from its zero-based index
 * in a list of `totalCount` entries.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.ExtraMenu;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom {

  public sealed class WebExtraMenuScriptObject : BaseScriptObject {

    private readonly ExtraMenuModel _associatedObject;

    private readonly int _index;
    private readonly int _totalCount;

    internal WebExtraMenuScriptObject(RenderingContext renderingContext, ExtraMenuModel associatedObject, int index, int totalCount) : base(renderingContext) {
      _associatedObject = associatedObject;
      _index = index;
      _totalCount = totalCount;
    }

    public bool nofollow { get { return _associatedObject.NoFollow; } }
    public string name { get { return _associatedObject.Name; } }
    public string url { get { return _associatedObject.Url; } }
    public string target { get { return _associatedObject.Target; } }
    public bool isFirst { get { return _index == 0; } }
    /// <summary>
    /// With `totalCount` 1, index 0 is both first and last, so `isSide` is true and `isInside` is
    /// false. With `totalCount` 3, index 1 is inside.
    /// </summary>
    public bool isLast { get { return _index == (_totalCount - 1); } }
    public bool isInside { get { return !isFirst && !isLast; } }
    public bool isSide { get { return isFirst || isLast; } }

  }

}
