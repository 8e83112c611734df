using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Dispatching;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.FormatStuff;
using NorvoFen.RuntimeBusinessLogic.FormatStuff.Captioning;
using NorvoFen.RuntimeBusinessLogic.FormatStuff.Math;
using NorvoFen.RuntimeBusinessLogic.FormatStuff.Milestones;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Ml.Scanning;
using NorvoFen.RuntimeBusinessLogic.Performance.Runtime;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Alt;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.CacheCleaning;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.StaticRenderingFileCopying;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.PageSets.FaviconsEtAlGenerator;
using NorvoFen.RuntimeBusinessLogic.Rendering.Pages.PageEvaluation;
using NorvoFen.RuntimeBusinessLogic.Rendering.Pages.PostRenderCleaning;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Rendering.Sitemaps;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental.ConsoleExtras;
using NorvoFen.RuntimeBusinessLogic.Rendering.TemplateManagement;
using NorvoFen.RuntimeBusinessLogic.ScriptManagers;
using NorvoFen.RuntimeBusinessLogic.ScriptManagers.BundleCreation.OnDemand;
using NorvoFen.RuntimeBusinessLogic.VariableManagement;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Bundles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Scripts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageSets;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Rendering;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Engine;

public partial class RenderEngine : IRenderFileOperationImplementation, IRenderFileOperationManagerNotifySink, IRenderingCentral, IRenderingTelemetrySource
{
    /// <summary>
    /// Generates the sitemap for the given page in the Output flavor and queues the resulting file
    /// for upload. It only queues when a file was produced and the store information allows the
    /// Output flavor.
    /// </summary>
    private async Task createSitemapAsync(WebPage page, CancellationToken cancellationToken)
    {
        // Checks for cancellation first, so that a cancelled run never starts generating.
        cancellationToken.ThrowIfCancellationRequested();
        var generatedFileNameSitemap = await new SitemapGenerator(this, page, OutputFlavor.Output)
            .CreateSitemapAsync(cancellationToken)
            .ConfigureAwait(false);
        // A missing StoreInformation counts as allowing Output (the ?? true). A missing parameter
        // info suppresses queueing, but the build date below is still updated.
        if (generatedFileNameSitemap is not null
            && _parameterInfo is not null
            && (_parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true))
        {
            // Now add the rendered file at the proper position
            _publishManager.AddTodoJobCopy(generatedFileNameSitemap);
            _context.Gui?.IncPage();
        }
        // The build date is stamped even when nothing was queued, for example for a null file name
        // or a non-Output flavor.
        SitemapController controller = new(_context.WebProject);
        controller.LatestBuildDate = DateTime.Now;
    }

    /// <summary>
    /// Builds the URL-rewrite configuration both in memory and as a file. It queues a modify job
    /// that carries the in-memory text instead of a plain copy.
    /// </summary>
    private async Task createUrlRewriteConfigurationAsync(UrlRewritingRenderingGenerator rc, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // The in-memory text is what gets written into the server file through the modify job. The
        // file name only tells the job which target to modify.
        var generatedCode = rc.CreateInMemory();
        var generatedFileName = await rc.CreateAsync(cancellationToken)
            .ConfigureAwait(false);
        // The job is skipped when the generated text is empty. The Output-flavor rule is the same
        // as for the sitemap: a null StoreInformation allows it.
        if (!string.IsNullOrEmpty(generatedCode) && _parameterInfo is not null
            && (_parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true))
        {
            var jobs = _publishManager.GenerateTodoJobModify(generatedFileName);
            // Only the first generated job is filled with the configuration text. Any further jobs
            // are queued unchanged.
            Publishing.ModifyingInformation.ModifyServerFileInformationUrlRewriteConfiguration.FillJob(jobs.First(), generatedCode);
            _publishManager.AddTodoJobs(jobs);
            _context.Gui?.IncPage();
        }
        // Stamped whether or not a job was queued.
        rc.LatestBuildDate = DateTime.Now;
    }
}
