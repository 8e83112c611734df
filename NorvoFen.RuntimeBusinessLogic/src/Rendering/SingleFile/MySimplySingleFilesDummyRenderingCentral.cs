/*
 * Supplies a minimal IRenderingCentral for preview rendering of standalone files, which
 * SingleWidgetFileRenderStuffProcessor creates fresh for each dispatcher or LESS step. The
 * property initializers consume the primary-constructor parameters when the object is constructed.
 * As a result, the folder-scope context and the store information stay fixed for the object's
 * lifetime.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Persistance;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.MenuCaching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.SingleFile;

public sealed class MySimplySingleFilesDummyRenderingCentral(WebProject project, OutputFlavor outputFlavor)
    : IRenderingCentral
{
    public RenderEngineContext RenderEngineContext { get; } = new RenderEngineContext();

    public IRenderingInputOutputContexts RenderingInputOutputContexts { get; set; } = new BlankInputOutputContexts();

    /// <summary>
    /// Resolved once at construction through project.Context, so a null project or context throws
    /// here rather than on first use.
    /// </summary>
    public FolderScopeSearchContext FolderScopeSearchContext { get; } = project.Context.GetFolderScopeSearchContext(project);

    public ScopedTemplateContentReadController ContentProvider { get; }

    public StoreInformation StoreInformation { get; } = new StoreInformation(outputFlavor);

    public void NotifyImageAssetContentCopyCreated(WebImageAsset imageAsset, StoreInformation storeInformation)
    {
        // No notification for this renderer.
    }

    public bool IsLayoutEditor => false;

    /// <summary>
    /// Reports a rebuild and never the layout editor, whatever the project's state.
    /// </summary>
    public bool IsRebuild => true;

    ScopedLifetimeRenderStorage IRenderingCentral.RenderLifetimeRenderStorage { get; }

    public WebMenuCacheController MenuCacheController { get; }

    public WebProjectCacheController ProjectCacheController { get; }

    public SystemCache SystemCacheController { get; }
}
