/*
 * Supplies a fixed rendering central for one shop project and output flavor. The constructor
 * builds the folder-search and engine contexts from the project's environments, and the store
 * information from the flavor. The flags report a rebuild outside the layout editor, and the
 * image-copy notification does nothing. The lifetime storage and the three cache controllers are
 * never assigned, so they stay null. Callers set the input/output contexts and the content
 * provider themselves.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Persistance;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.MenuCaching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering;

/// <summary>
/// Dummy-Rendering-Zentrale für den Shop-Generator.
/// </summary>
public sealed class MySimplyShopDummyRenderingCentral : IRenderingCentral
{
    /// <summary>
    /// Renders the shop's texts of one project in one output flavor, outside a render engine run.
    /// </summary>
    public MySimplyShopDummyRenderingCentral(ShopContext context, OutputFlavor outputFlavor)
    {
        // A null project makes the following statements throw, because every value below is read
        // through project.Context.
        var project = context.Project;
        // Both contexts take the same global folder, caching and persistence environments from the
        // project, so folder searches and the engine work on one set of stores.
        FolderScopeSearchContext = new FolderScopeSearchContext(project.Context.GlobalFolderEnvironment,
            project.Context.CachingEnvironment, project.Context.PersistanceEnvironment, project);
        // Only these five members are set here; any other member keeps what the
        // RenderEngineContext constructor gives it.
        RenderEngineContext = new RenderEngineContext
        {
            WebProject = project,
            GlobalFolderEnvironment = project.Context.GlobalFolderEnvironment,
            CachingEnvironment = project.Context.CachingEnvironment,
            PersistanceEnvironment = project.Context.PersistanceEnvironment,
            LayoutAndVariantLocator = new DefaultLayoutAndVariantLocator(project)
        };
        // The flavor is stored as given and may be combined; a consumer can clone the store
        // information for one single flavor.
        StoreInformation = new StoreInformation(outputFlavor);
    }

    /// <inheritdoc />
    public RenderEngineContext RenderEngineContext { get; }

    /// <inheritdoc />
    public IRenderingInputOutputContexts RenderingInputOutputContexts { get; set; }

    /// <inheritdoc />
    public FolderScopeSearchContext FolderScopeSearchContext { get; }

    /// <inheritdoc />
    public ScopedTemplateContentReadController ContentProvider { get; set; }

    /// <inheritdoc />
    public StoreInformation StoreInformation { get; }

    /// <inheritdoc />
    public void NotifyImageAssetContentCopyCreated(WebImageAsset imageAsset, StoreInformation storeInformation)
    {

    }

    /// <inheritdoc />
    public bool IsLayoutEditor => false;

    /// <inheritdoc />
    public bool IsRebuild => true;

    /// <inheritdoc />
    ScopedLifetimeRenderStorage IRenderingCentral.RenderLifetimeRenderStorage { get; }

    /// <inheritdoc />
    public WebMenuCacheController MenuCacheController { get; }
    
    /// <inheritdoc />
    public WebProjectCacheController ProjectCacheController { get; }

    /// <inheritdoc />
    public SystemCache SystemCacheController { get; }
}
