/*
 * Gathers what a page render needs behind one interface: engine and input/output contexts,
 * folder-scope search, template content reading, store information, lifetime storage and the menu,
 * project and system caches. Flags tell implementations whether the run is a rebuild or comes from
 * the layout editor.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Persistance;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.MenuCaching;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core;

/// <summary>
/// Acts as central point for rendering of pages.
/// </summary>
public interface IRenderingCentral
{
    RenderEngineContext RenderEngineContext { get; }
    IRenderingInputOutputContexts RenderingInputOutputContexts { get; }
    FolderScopeSearchContext FolderScopeSearchContext { get; }
    ScopedTemplateContentReadController ContentProvider { get; }
    StoreInformation StoreInformation { get; }
    /// <summary>
    /// Receives the image asset whose content copy was created and the store information it was
    /// created for.
    /// </summary>
    void NotifyImageAssetContentCopyCreated(WebImageAsset imageAsset, StoreInformation storeInformation);
    bool IsRebuild { get; }
    bool IsLayoutEditor { get; }
    ScopedLifetimeRenderStorage RenderLifetimeRenderStorage { get; }
    WebMenuCacheController MenuCacheController { get; }
    WebProjectCacheController ProjectCacheController { get; }
    SystemCache SystemCacheController { get; }
}
