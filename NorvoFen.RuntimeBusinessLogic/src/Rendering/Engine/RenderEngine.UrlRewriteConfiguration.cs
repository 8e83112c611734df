/*
 * Builds a URL rewrite configuration and queues it for publishing when output is wanted. The
 * generator yields the text in memory and, separately, a created file whose name becomes the
 * target of a modify job carrying that text; the GUI page count then advances.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Rendering.Sitemaps;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Rendering;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Engine;

public partial class RenderEngine : IRenderFileOperationImplementation, IRenderFileOperationManagerNotifySink, IRenderingCentral, IRenderingTelemetrySource
{
    private async Task createUrlRewriteConfigurationAsync(UrlRewritingRenderingGenerator rc, CancellationToken cancellationToken)
    {
        // Checked before any generation work, so a cancelled run creates no file and queues no
        // job.
        cancellationToken.ThrowIfCancellationRequested();
        var generatedCode = rc.CreateInMemory();
        var generatedFileName = await rc.CreateAsync(cancellationToken)
            .ConfigureAwait(false);
        // When StoreInformation is missing, the flavor test yields null and falls back to true, so
        // output is assumed. With a flavor lacking Output, nothing is queued.
        if (!string.IsNullOrEmpty(generatedCode) && _parameterInfo is not null
            && (_parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true))
        {
            var jobs = _publishManager.GenerateTodoJobModify(generatedFileName);
            Publishing.ModifyingInformation.ModifyServerFileInformationUrlRewriteConfiguration.FillJob(jobs.First(), generatedCode);
            _publishManager.AddTodoJobs(jobs);
            _context.Gui?.IncPage();
        }
        // Stamped even when no job was queued, for example when the generated text is empty.
        rc.LatestBuildDate = DateTime.Now;
    }
}
