/*
 * Minimal IRenderingCentral for rendering one container, used by SingleContainerRenderer. The
 * constructor derives the render engine context, the input/output contexts, the folder scope
 * search context and the store information from the project and output flavor. The editor and
 * rebuild flags are fixed.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Persistance;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.MenuCaching;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.SingleContainer;

internal sealed class MySimplySingleContainerDummyRenderingCentral : IRenderingCentral
{
    public MySimplySingleContainerDummyRenderingCentral(WebProject project, OutputFlavor outputFlavor)
    {
        // Only WebProject is set; SingleContainerRenderer reads PreviewOutputWebServerEnvironment
        // from this context after rendering.
        RenderEngineContext = new RenderEngineContext { WebProject = project };
        RenderingInputOutputContexts = new NormalRenderingInputOutputContexts(project);
        FolderScopeSearchContext = project.Context.GetFolderScopeSearchContext(project);
        StoreInformation = new StoreInformation(outputFlavor);
    }

    public RenderEngineContext RenderEngineContext { get; }
    /// <summary>
    /// The only settable context, so a caller may swap the input/output contexts after
    /// construction.
    /// </summary>
    public IRenderingInputOutputContexts RenderingInputOutputContexts { get; set; }
    public FolderScopeSearchContext FolderScopeSearchContext { get; }
    public ScopedTemplateContentReadController ContentProvider { get; }
    public StoreInformation StoreInformation { get; }

    public void NotifyImageAssetContentCopyCreated(WebImageAsset imageAsset, StoreInformation storeInformation)
    {
    }

    /// <summary>
    /// Fixed at false, so in single-container output inline editing placeholders are kept unless
    /// the flavor has Output.
    /// </summary>
    public bool IsLayoutEditor => false;
    /// <summary>
    /// Reports a rebuild, as the article counterpart does for preview rendering.
    /// </summary>
    public bool IsRebuild => true;
    ScopedLifetimeRenderStorage IRenderingCentral.RenderLifetimeRenderStorage { get; }
    public WebMenuCacheController MenuCacheController { get; }
    public WebProjectCacheController ProjectCacheController { get; }
    public SystemCache SystemCacheController { get; }
}
