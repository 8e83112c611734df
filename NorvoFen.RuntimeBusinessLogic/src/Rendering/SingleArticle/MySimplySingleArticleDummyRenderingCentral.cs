/*
 * Minimal IRenderingCentral for rendering one article outside a full build. The constructor
 * derives the render engine context, the input/output contexts, the folder scope search context
 * and the store information from the given project and output flavor. The editor and rebuild flags
 * are fixed values.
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

namespace NorvoFen.RuntimeBusinessLogic.Rendering.SingleArticle;

#pragma warning disable CA1707 // Identifizierer dürfen keine Unterstriche enthalten
/// <summary>
/// Created by SingleArticleRenderer, which reads FolderScopeSearchContext, RenderEngineContext and
/// IsLayoutEditor from it after rendering.
/// </summary>
public sealed class MySimplySingleArticleDummyRenderingCentral : IRenderingCentral
#pragma warning restore CA1707 // Identifizierer dürfen keine Unterstriche enthalten
{
    public MySimplySingleArticleDummyRenderingCentral(WebProject project, OutputFlavor outputFlavor)
    {
        // Only WebProject is set here; SingleArticleRenderer later reads
        // PreviewOutputWebServerEnvironment from this context.
        RenderEngineContext = new RenderEngineContext { WebProject = project };
        RenderingInputOutputContexts = new NormalRenderingInputOutputContexts(project);
        FolderScopeSearchContext = project.Context.GetFolderScopeSearchContext(project);
        // The output flavor is kept in StoreInformation; with the renderer's default it is
        // Preview.
        StoreInformation = new StoreInformation(outputFlavor);
    }

    public RenderEngineContext RenderEngineContext { get; }
    /// <summary>
    /// The only settable context, so a caller can replace the input/output contexts after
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
    /// Fixed at false, which lets SingleArticleRenderer keep inline editing placeholders whenever
    /// the flavor lacks Output.
    /// </summary>
    public bool IsLayoutEditor => false;

    public bool IsRebuild => true; // wichtig beim Rendern in den Preview

    ScopedLifetimeRenderStorage IRenderingCentral.RenderLifetimeRenderStorage { get; }
    public WebMenuCacheController MenuCacheController { get; }
    public WebProjectCacheController ProjectCacheController { get; }
    public SystemCache SystemCacheController { get; }
}
