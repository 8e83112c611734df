/*
 * Copies image assets into the store of a preview render by running the render engine with copy
 * jobs only. The constructor derives the rendering central from the first image's project.
 * RenderAsync builds an engine context from that central's folder-scope environments and asks a
 * file operation manager for each image's copy jobs. It then flattens those jobs into the engine
 * parameters and awaits processing.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using RenderEngine = NorvoFen.RuntimeBusinessLogic.Rendering.Engine.RenderEngine;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.SingleContainer;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.SingleImage;

internal sealed class SingleImagesRenderer
{
    private WebImageAsset[] _images;
    private readonly IRenderingCentral _central;

    public SingleImagesRenderer(WebImageAsset[] images, OutputFlavor outputFlavor = OutputFlavor.Preview)
    {
        this._images = images;
        // First throws InvalidOperationException on an empty array, so at least one image is
        // required, and every image is rendered against the first image's project.
        this._central = new MySimplySingleImagesDummyRenderingCentral(this._images.First().WebProject!, outputFlavor);
    }

    /// <summary>
    /// Copies the given image assets into the output of the rendering central's store.
    /// </summary>
    public async Task RenderAsync(CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();

        WebProject proj = this._images.First().WebProject!;


        var env = new RenderEngineContext
        {
            WebProject = proj,

            GlobalFolderEnvironment = this._central.FolderScopeSearchContext.GlobalFolderEnvironment,
            CachingEnvironment = this._central.FolderScopeSearchContext.CachingEnvironment,
            PersistanceEnvironment = this._central.FolderScopeSearchContext.PersistanceEnvironment,

            Gui = null,
            GuiServices = null,
            LayoutAndVariantLocator = new DefaultLayoutAndVariantLocator(proj),
            PreviewOutputWebServerEnvironment = null,
            FreewareVersionNotifyFetcher = null,
            ShopValidation = null
        };

        // The using declaration disposes the manager only when the method ends, after the awaited
        // engine run, so the manager stays alive while its jobs are processed.
        using var mgr =
            new RenderFileOperationManager(
                this._central.FolderScopeSearchContext.GlobalFolderEnvironment,
                proj,
                this._central.StoreInformation);

        // Deferred: GenerateTodoJobCopyImageAsset runs only when AddRange enumerates this sequence
        // below. Each image yields a collection of jobs, which SelectMany flattens into one
        // sequence.
        var jobsImageAsset =
            this._images.Select(i => mgr.GenerateTodoJobCopyImageAsset(i))
                .SelectMany(c => c);

        RenderEngine engine = new RenderEngine(env);
        // Non-copy jobs, web fonts and shop files are switched off, so only the queued image
        // copies are processed.
        RenderEngineParameterInfo para = new RenderEngineParameterInfo(
            proj,
            this._central.StoreInformation,
            isRebuild: false
        )
        {
            WantProcessNonCopyJobs = false, GenerateWebFontFilesIfApplicable = false,
            GenerateShopFilesIfApplicable = false
        };
        para.JobsToCopy.AddRange(jobsImageAsset);

        await engine.ProcessAsync(para, cancellationToken).ConfigureAwait(false);
    }
}
