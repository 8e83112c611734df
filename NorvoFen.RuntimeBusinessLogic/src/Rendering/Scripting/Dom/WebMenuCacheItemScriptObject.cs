/*
 * Wraps one cached menu item model for scripts. It exposes the item's fields read-only, a page
 * wrapper looked up by ID, and child wrappers built lazily, so scripts can walk the cached menu
 * tree level by level.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.MenuCaching;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom {

  public sealed class WebMenuCacheItemScriptObject : BaseScriptObject {

    /// <summary>
    /// Set only in the constructor.
    /// </summary>
    private WebMenuCacheItemModel association;
    /// <summary>
    /// Null until `Children` is first read, then reused for every later read.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.AllowNull]
    [System.Diagnostics.CodeAnalysis.MaybeNull]
    private WebMenuCacheItemScriptObjectCollection bag;

    public WebMenuCacheItemScriptObject(RenderingContext renderingContext, WebMenuCacheItemModel associatedObject) : base(renderingContext) {
      association = associatedObject;
    }

    public int id { get { return association.ID; } }
    public int parentId { get { return association.ParentID; } }
    public int projectFolderId { get { return association.ProjectFolderID; } }
    public int orderPosition { get { return association.OrderPosition; } }
    /// <summary>
    /// Only `PageType.Page` maps to "page". Every other type value is reported as "projectFolder".
    /// </summary>
    public string type {
      get {
        return association.Type switch {
          Webbing.Pages.PageType.Page => "page",
          _ => "projectFolder",
        };
      }
    }
    public bool isActive { get { return association.IsActive; } }
    public bool isVisible { get { return association.IsVisible; } }
    public bool hideInTree { get { return association.HideInTree; } }
    public bool hasUrl { get { return association.HasUrl; } }
    public string name { get { return association.Name; } }
    public DateTime activeBegin { get { return association.ActiveBegin; } }
    public DateTime activeEnd { get { return association.ActiveEnd; } }

    /// <summary>
    /// Builds a new wrapper on every read by looking up the item ID in the current project's page
    /// manager. If the context chain up to `WebProject` is null, the wrapper receives a null page.
    /// </summary>
    public WebPageScriptObject asPage { get { return new WebPageScriptObject(RenderingContext, RenderingContext?.Shared?.RenderingCentral?.RenderEngineContext?.WebProject?.PageManager.GetPageByID(association.ID)); } }

    /// <summary>
    /// Built on the first read and cached in `bag`. A null `Children` array produces an empty
    /// collection.
    /// </summary>
    public WebMenuCacheItemScriptObjectCollection Children
      => bag ?? (bag = new WebMenuCacheItemScriptObjectCollection(RenderingContext, association.Children));
  }

}
