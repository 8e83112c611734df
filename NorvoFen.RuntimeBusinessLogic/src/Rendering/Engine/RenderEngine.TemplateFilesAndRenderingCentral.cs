/*
 * Part of the render engine that handles template file jobs, image asset copy notifications, the
 * state it shares with rendering code and the creation of pages. Template jobs are rendered per
 * output flavor and written to their destination. Only the Output flavor is compressed. Most
 * cached helpers are built lazily on first access from _context and then reused. Values taken from
 * _parameterInfo fall back to false or null while no parameters are set. Pages are created one at
 * a time, with cancellation checks and periodic memory cleanup.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using TemplateFileProcessor = NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing.TemplateFileProcessor;
using CompressionProcessor = NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing.CompressionProcessor;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Layouts;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Persistance;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.MenuCaching;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using Newtonsoft.Json.Serialization;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing;
using System.Threading;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using System.Threading.Tasks;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using System.Security;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
namespace NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
#nullable enable

public partial class RenderEngine : IRenderFileOperationImplementation, IRenderFileOperationManagerNotifySink, IRenderingCentral, IRenderingTelemetrySource {

    /// <summary>
    /// Returns true only when this method wrote the destination file itself, and false when the job
    /// is left unhandled. Server backend, shop and web font jobs are always refused before any file
    /// is touched.
    /// </summary>
    private bool checkAndProcessProcessableTemplateFile(RenderFileOperationJobInfo job) {

        if (job.IsServerBackendJob) {
            return false;
        }
        if (job.IsShopJob) {
            return false;
        }
        if (job.IsWebFontJob) {
            return false;
        }

        // AbsolutePath1 is read as the source and AbsolutePath2 is written as the destination.
        FileInfo sourceFilePath = new(job.AbsolutePath1);
        FileInfo destinationFilePath = new(job.AbsolutePath2);

        var projectSettingsGeneral = _context.WebProject.SettingsGeneral;

        var writeEncoding = projectSettingsGeneral.WrittenTextFileEncoding;
        var writeBom = projectSettingsGeneral.WriteTextFilesWithBomIfApplicable;
        // Every write below passes Leave, so the written text keeps whatever HTML charset
        // declaration it already has.
        var parametrizeHtmlCharSetChange = UnicodeString.HtmlCharSetChange.Leave;

        // Whether a job counts as processable is decided from the destination path, not the
        // source.
        if (processor.IsProcessableJob(destinationFilePath)) {

            // Handle Less and LessCss Files:
            if (TemplateFileProcessor.IsLessCssJob(sourceFilePath)) {
                // A job without StoreInformation counts as OutputFlavor.All, so both the Preview
                // and the Output pass run for it.
                if ((job.StoreInformation?.OutputFlavor ?? OutputFlavor.All).HasFlag(OutputFlavor.Preview)) {
                    processor.ProcessLessCssFile(sourceFilePath, destinationFilePath, OutputFlavor.Preview, true);
                }
                if ((job.StoreInformation?.OutputFlavor ?? OutputFlavor.All).HasFlag(OutputFlavor.Output)) {
                    processor.ProcessLessCssFile(sourceFilePath, destinationFilePath, OutputFlavor.Output, true);
                }
                // Less jobs end here, so the template text read below is never loaded for them.
                return true;
            }

            // Handle all other template files:
            string templateText = UnicodeString.ReadTextFile(sourceFilePath, out _);
            // The source is read once and the same text feeds both flavor passes.
            bool isLayoutEditorMode = ((IRenderingCentral)this).IsLayoutEditor;

            if ((job.StoreInformation?.OutputFlavor ?? OutputFlavor.All).HasFlag(OutputFlavor.Preview)) {
                string renderedTemplatePreview = processor.Process(templateText, sourceFilePath, destinationFilePath, OutputFlavor.Preview);

                var previewManager = new PreviewManager(_context.GlobalFolderEnvironment, _context.PreviewOutputWebServerEnvironment);
                // Layout editing placeholders are expanded first and inline editing placeholders
                // second. The inline step receives the negated layout editor flag.
                renderedTemplatePreview = previewManager.ExpandInlineEditingPlaceholdersExtended(LayoutPreviewManager.ExpandLayoutEditingPlaceholdersExtended(isLayoutEditorMode, renderedTemplatePreview), !isLayoutEditorMode);

                // The Preview result is written without compression.
                UnicodeString.WriteTextFile(destinationFilePath, renderedTemplatePreview, writeEncoding, writeBom, parametrizeHtmlCharSetChange);
            }

            if ((job.StoreInformation?.OutputFlavor ?? OutputFlavor.All).HasFlag(OutputFlavor.Output)) {

                string renderedTemplateOutput = processor.Process(templateText, sourceFilePath, destinationFilePath, OutputFlavor.Output);
                // In Output, the inline editing placeholders are stripped rather than expanded, so
                // no editing markup reaches the output.
                renderedTemplateOutput = LayoutPreviewManager.ExpandLayoutEditingPlaceholdersExtended(isLayoutEditorMode, renderedTemplateOutput);
                renderedTemplateOutput = PreviewManager.RemoveInlineEditingPlaceholders(renderedTemplateOutput, false);

                // The compression switches come straight from the project's general settings, and
                // the HTML encoding matches the encoding used for writing.
                CompressionProcessorInformation compressionConfiguration = new() {
                    DestinationFilePath = destinationFilePath,
                    CompressCssFiles = projectSettingsGeneral.CompressCssFiles,
                    CompressJavaScriptFiles = projectSettingsGeneral.CompressJavaScriptFiles,
                    CompressHtml = projectSettingsGeneral.CompressHtmlFiles,
                    CompressJavaScriptInline = projectSettingsGeneral.CompressJavaScriptInline,
                    CompressCssInline = projectSettingsGeneral.CompressCssInline,
                    HtmlEncoding = writeEncoding,
                };
                CompressionProcessor compressionProcessor = new(compressionConfiguration, _context.Gui);
                renderedTemplateOutput = compressionProcessor.CheckCompress(renderedTemplateOutput);

                UnicodeString.WriteTextFile(destinationFilePath, renderedTemplateOutput, writeEncoding, writeBom, parametrizeHtmlCharSetChange);
            }
            // Reached for processable non-Less jobs whichever flavors ran, even when neither flag
            // was set.
            return true;
        } else {
            // A non-processable file is only handled for the Output flavor, and only when
            // compression applies to it.
            if ((job.StoreInformation?.OutputFlavor ?? OutputFlavor.All).HasFlag(OutputFlavor.Output)) {
                CompressionProcessorInformation compressionConfiguration = new() {
                    DestinationFilePath = destinationFilePath,
                    CompressCssFiles = projectSettingsGeneral.CompressCssFiles,
                    CompressJavaScriptFiles = projectSettingsGeneral.CompressJavaScriptFiles,
                    CompressHtml = projectSettingsGeneral.CompressHtmlFiles,
                    CompressJavaScriptInline = projectSettingsGeneral.CompressJavaScriptInline,
                    CompressCssInline = projectSettingsGeneral.CompressCssInline,
                    HtmlEncoding = writeEncoding,
                };
                CompressionProcessor compressionProcessor = new(compressionConfiguration, _context.Gui);
                // When no compression setting applies to this destination, the method returns
                // false without reading or writing anything.
                if (compressionProcessor.HasAnythingToCompress) {
                    string renderedTemplateOutput = UnicodeString.ReadTextFile(sourceFilePath, out _);
                    renderedTemplateOutput = compressionProcessor.CheckCompress(renderedTemplateOutput);

                    UnicodeString.WriteTextFile(destinationFilePath, renderedTemplateOutput, writeEncoding, writeBom, parametrizeHtmlCharSetChange);
                    return true;
                }
                return false;
            }
        }
        // Reached when the file is not processable and the job lacks the Output flavor.
        return false;
    }

    /// <summary>
    /// Replaces queued copy jobs for one image asset. Matching jobs are Copy operations of the same
    /// image ID with the same output flavor (a missing flavor equals All) and OriginalSubType 3.
    /// They are removed, deleted, and regenerated for the given store information.
    /// </summary>
    void IRenderingCentral.NotifyImageAssetContentCopyCreated(WebImageAsset imageAsset, StoreInformation? storeInformation) {
        LogAndTraceHelper.LogInfo($"Called 'NotifyImageAssetContentCopyCreated' with image ID = {imageAsset.ID}.");
        // Null entries are skipped. When _parameterInfo is null, toRemove is null and nothing is
        // removed.
        var toRemove = _parameterInfo?.JobsToCopy.Where(job => job is not null && job.OperationType == RenderFileOperationType.Copy && job.OriginalType == FileOperationOriginalType.ImageAsset && job.OriginalID == imageAsset.ID && (job.StoreInformation?.OutputFlavor ?? OutputFlavor.All) == (storeInformation?.OutputFlavor ?? OutputFlavor.All) && job.OriginalSubType == 3).ToList();
        if (toRemove is not null && toRemove.Any()) {
            // Jobs leave the queue before Delete runs on them, so the list never holds a deleted
            // job.
            toRemove.ForEach(j => _parameterInfo?.JobsToCopy.Remove(j));
            toRemove.ForEach(j => j.Delete());
            LogAndTraceHelper.LogInfo($"Removing {toRemove.Count} job in 'NotifyImageAssetContentCopyCreated'.");
        }

        RenderFileOperationManager fileOperationManager = new(_context.GlobalFolderEnvironment, _context.WebProject, storeInformation);
        // The jobs are regenerated from the image asset by a fresh manager scoped to
        // storeInformation. When _parameterInfo is null they are created but not queued.
        var newJobs = fileOperationManager.GenerateTodoJobCopyImageAsset(imageAsset, true);
        
        if (newJobs.Any()) {
            LogAndTraceHelper.LogInfo($"Adding again {newJobs.Count} working-copy-only jobs in 'NotifyImageAssetContentCopyCreated'.");
        }
        _parameterInfo?.JobsToCopy.AddRange(newJobs);
    }

    /// <summary>
    /// Both flags read false while no parameter info is set.
    /// </summary>
    bool IRenderingCentral.IsLayoutEditor => this._parameterInfo?.IsLayoutEditor == true;
    bool IRenderingCentral.IsRebuild => this._parameterInfo?.IsRebuild == true;

    /// <summary>
    /// Built once on first access and cached in _folderScopeSearchContext. The layout is fetched
    /// with false and the variant with true.
    /// </summary>
    FolderScopeSearchContext IRenderingCentral.FolderScopeSearchContext => _folderScopeSearchContext ?? (_folderScopeSearchContext = new FolderScopeSearchContext(_context.GlobalFolderEnvironment, _context.CachingEnvironment, _context.PersistanceEnvironment, _context.WebProject, _context.WebProject.GetLayout(false), _context.WebProject.GetVariant(true)));

    private WebPage? getPageById(int id) {
        return _context.WebProject.PageManager.GetPageByID(id);
    }

    /// <summary>
    /// Performs the same lookup as getPageById, so callers must pass the parent's ID themselves.
    /// </summary>
    private WebPage? getParentPageById(int id) {
        return _context.WebProject.PageManager.GetPageByID(id);
    }

    IRenderingInputOutputContexts? IRenderingCentral.RenderingInputOutputContexts => this._parameterInfo?.RenderingInputOutputContexts;
    RenderEngineContext IRenderingCentral.RenderEngineContext => _context;
    /// <summary>
    /// Unlike the cached properties, this creates a new controller on every access, built on the
    /// shared folder scope search context.
    /// </summary>
    ScopedTemplateContentReadController IRenderingCentral.ContentProvider => new(((IRenderingCentral)this).FolderScopeSearchContext, _context.WebProject?.Context?.WidgetDownloader);

    StoreInformation? IRenderingCentral.StoreInformation => this._parameterInfo?.StoreInformation;

    /// <summary>
    /// Statistics are created on first read and then kept for the engine's lifetime.
    /// </summary>
    RenderingDispatcherStatistics IRenderingTelemetrySource.RenderingStatistics => _renderingStatistics ??= new RenderingDispatcherStatistics();

    ScopedLifetimeRenderStorage IRenderingCentral.RenderLifetimeRenderStorage { get; }

    /// <summary>
    /// The menu, project and system caches are each created on first access and reused afterwards.
    /// </summary>
    WebMenuCacheController IRenderingCentral.MenuCacheController => _webMenuCacheController ?? (_webMenuCacheController = new WebMenuCacheController(_context.WebProject));

    WebProjectCacheController IRenderingCentral.ProjectCacheController => _webProjectCacheController ?? (_webProjectCacheController = new WebProjectCacheController(_context.WebProject));

    SystemCache IRenderingCentral.SystemCacheController => _systemCache ?? (_systemCache = new SystemCache(_context.GlobalFolderEnvironment));

    private async Task createPagesAsync(RenderEngineParameterInfo parameterInfo, PageBuiltStateHolder pageBuiltStateHolder, CancellationToken cancellationToken) {
        // The page total is the larger of the two counts. For example, 3 IDs and 0 Pages give 3,
        // and with no parameter info it is 0 and nothing happens.
        int totalPagesCount = Math.Max(parameterInfo?.PageIDs?.Count ?? default, parameterInfo?.Pages.Count ?? default);
        if (totalPagesCount > default(int)) {
            _context.Gui?.SetProgressText("Seiten erstellen:");
            _context.Gui?.SetPageCount(totalPagesCount);

            // Page objects take precedence. IDs are only used when Pages is null or empty.
            if (parameterInfo?.Pages is not null && parameterInfo.Pages.Count > default(int)) {
                int cnt = 0;
                foreach (var page in parameterInfo.Pages) {
                    // Cancellation is checked before each page. It throws, which skips the
                    // remaining pages and the build state reset below.
                    cancellationToken.ThrowIfCancellationRequested();
                    await this.createPageAsync(page, pageBuiltStateHolder, cancellationToken).ConfigureAwait(false);
                    ++cnt;
                    // Memory cleanup runs after every pagesCheckInterval pages. With an interval
                    // of 10 it runs after pages 10, 20 and so on, and zero or a negative interval
                    // turns it off.
                    if ((RenderEngine.pagesCheckInterval > default(int)) && (cnt % RenderEngine.pagesCheckInterval == default(int))) {
                        this.checkCleanupMemory(true);
                    }
                }
            } else {
                int cnt = 0;
                // IDs are resolved one at a time during iteration. An ID with no page yields null,
                // which is passed on to createPageAsync.
                foreach (var page in (parameterInfo?.PageIDs?.Select(id => _context.WebProject.PageManager.GetPageByID(id)) ?? Array.Empty<WebPage>())) {
                    cancellationToken.ThrowIfCancellationRequested();
                    await this.createPageAsync(page, pageBuiltStateHolder, cancellationToken).ConfigureAwait(false);
                    ++cnt;
                    if ((RenderEngine.pagesCheckInterval > default(int)) && (cnt % RenderEngine.pagesCheckInterval == default(int))) {
                        this.checkCleanupMemory(true);
                    }
                }
            }

            // Only the folder of the page with the first listed ID has its BuildStateModified flag
            // cleared, and only after every page has been created.
            var firstPage = _context.WebProject.PageManager.GetPageByID(parameterInfo?.PageIDs?.First());
            if (firstPage?.ProjectFolder is { } folder) {
                folder.BuildStateModified = false;
            }
        }
    }

}
#nullable restore
