/*
 * Renders one page's template into a preview file, an output file, or both, depending on the flags
 * in StoreInformation.OutputFlavor. The template is read once. Each flavor is then dispatched
 * separately from that same raw text, but only if the text contains dispatchable code. Preview
 * text has its layout and inline editing placeholders expanded and is written as is. Output text
 * has its placeholders removed, its URLs made absolute if a page attribute asks for it, and is
 * compressed according to project settings and page attributes. Every file is trimmed before
 * writing. CreatePageAsync and CreatePage run the same steps, and only the async one honours
 * cancellation. Timings go to the central's statistics when it exposes any. Static helpers compute
 * relative paths from a page's folder to "/assets" or "/media".
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Caching;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;

/// <summary>
/// For rendering pages.
/// </summary>
internal sealed class RenderPageNew
{
    /// <summary>
    /// For rendering pages.
    /// </summary>
    /// <param name="central">For rendering. Not NULL.</param>
    /// <param name="page">Page to render. Not NULL. Must not be of type <see cref="PageType.ProjectFolder"/></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException">
    /// If <see cref="page"/> is of type <see cref="PageType.ProjectFolder"/>
    /// </exception>
    public RenderPageNew(IRenderingCentral central, WebPage page)
    {
        _central = central;
        _page = page;
        
        // A null page passes this check; only a page of type ProjectFolder is rejected.
        if (page != null && page.Type == PageType.ProjectFolder)
        {
            throw new ArgumentException($@"ProjectFolders are pages but never can get rendered.", nameof(page));
        }
    }

    /// <summary>
    /// For diagnostics, can be null.
    /// </summary>
    private RenderingDispatcherStatistics? statistics => (_central as IRenderingTelemetrySource)?.RenderingStatistics;



    /// <summary>
    /// Called by <see cref="RenderingDispatcher"/>.
    /// </summary>
    /// <param name="cancellationToken">Default None.</param>
    /// <returns></returns>
    public async Task CreatePageAsync(CancellationToken cancellationToken = default)
    {
        // Checked before anything is read, so a cancelled call touches no file.
        cancellationToken.ThrowIfCancellationRequested();
        // The template path depends on both the page and the project's layout.
        string renderFilePath =
            PageTemplateFileManager.GetPageTemplateFilePath(_page,
                _central.RenderEngineContext?.WebProject.GetLayout()).FullName;
        var timing = System.Diagnostics.Stopwatch.StartNew();
        // The detected encoding is not used afterwards; files are written with the project's
        // WrittenTextFileEncoding instead.
        string text = UnicodeString.ReadTextFile(new FileInfo(renderFilePath), out Encoding encoding);
        timing.Stop();
        statistics?.RecordPageTiming("Template lesen", timing.Elapsed);
        // This stays the raw template until the output branch dispatches it. The output flavor
        // therefore starts from the unprocessed template, not from the preview result.
        string dispatchedText = text;
        WebProject? webProject = _central.RenderEngineContext?.WebProject;
        // One attribute cache serves the dispatcher, the absolute-URL check and both flavors.
        CachedWebAttributeController? attributesCache = CachedWebAttributeControllerFactory.Get(webProject);

        // HasFlag lets Preview and Output both be set, in which case both files are produced from
        // this one template read.
        if (_central.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Preview) ?? false)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // For preview, layout editing placeholders are expanded first, then inline editing
            // placeholders. Inline editing is switched off when the central is a layout editor.
            string renderTextPreview = doDispatch(text, renderFilePath, OutputFlavor.Preview, attributesCache);
            await writeCodeAsync(
                    new PreviewManager(_central.RenderEngineContext.GlobalFolderEnvironment,
                            _central.RenderEngineContext.PreviewOutputWebServerEnvironment)
                        .ExpandInlineEditingPlaceholdersExtended(
                            LayoutPreviewManager.ExpandLayoutEditingPlaceholdersExtended(_central.IsLayoutEditor, renderTextPreview),
                            inlineEditingEnabled: !_central.IsLayoutEditor),
                _central.RenderEngineContext.WebProject.SettingsGeneral.WrittenTextFileEncoding,
                _central.RenderEngineContext.WebProject.SettingsGeneral.WriteTextFilesWithBomIfApplicable,
                OutputFlavor.Preview, cancellationToken).ConfigureAwait(false);
        }

        // For output, layout placeholders are expanded and inline placeholders removed before the
        // optional absolute-URL pass, which then sees the text without editing markers.
        if (_central.StoreInformation.OutputFlavor.HasFlag(OutputFlavor.Output))
        {
            cancellationToken.ThrowIfCancellationRequested();
            dispatchedText = doDispatch(dispatchedText, renderFilePath, OutputFlavor.Output, attributesCache);
            await writeCodeAsync(checkMakeAbsoluteUrls(
                        PreviewManager.RemoveInlineEditingPlaceholders(LayoutPreviewManager.
                            ExpandLayoutEditingPlaceholdersExtended(_central.IsLayoutEditor, dispatchedText)), attributesCache),
                _central.RenderEngineContext.WebProject.SettingsGeneral.WrittenTextFileEncoding,
                _central.RenderEngineContext.WebProject.SettingsGeneral.WriteTextFilesWithBomIfApplicable,
                OutputFlavor.Output, cancellationToken).ConfigureAwait(false);
        }
    }


    /// <summary>
    /// Called by <see cref="RenderingDispatcher"/>.
    /// </summary>
    public void CreatePage()
    {
        // Synchronous counterpart of CreatePageAsync, with the same steps and the same order but
        // no cancellation checks.
        string renderFilePath =
            PageTemplateFileManager.GetPageTemplateFilePath(_page,
                _central.RenderEngineContext?.WebProject.GetLayout()).FullName;
        var timing = System.Diagnostics.Stopwatch.StartNew();
        string text = UnicodeString.ReadTextFile(new FileInfo(renderFilePath), out Encoding encoding);
        timing.Stop();
        statistics?.RecordPageTiming("Template lesen", timing.Elapsed);
        string dispatchedText = text;
        CachedWebAttributeController attributesCache = CachedWebAttributeControllerFactory.Get(_central.RenderEngineContext?.WebProject);

        // The same flavor handling applies as in the async version: Preview dispatches the raw
        // template, and Output dispatches its own copy.
        if (_central.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Preview) ?? false)
        {
            string renderTextPreview = doDispatch(text, renderFilePath, OutputFlavor.Preview, attributesCache);

            writeCode(new PreviewManager(_central.RenderEngineContext.GlobalFolderEnvironment,
                        _central.RenderEngineContext.PreviewOutputWebServerEnvironment)
                    .ExpandInlineEditingPlaceholdersExtended(
                        LayoutPreviewManager.ExpandLayoutEditingPlaceholdersExtended(_central.IsLayoutEditor, renderTextPreview),
                        inlineEditingEnabled: !_central.IsLayoutEditor),
                _central.RenderEngineContext.WebProject.SettingsGeneral.WrittenTextFileEncoding,
                _central.RenderEngineContext.WebProject.SettingsGeneral.WriteTextFilesWithBomIfApplicable,
                OutputFlavor.Preview);
        }

        if (_central.StoreInformation.OutputFlavor.HasFlag(OutputFlavor.Output))
        {
            dispatchedText = doDispatch(dispatchedText, renderFilePath, OutputFlavor.Output, attributesCache);

            writeCode(checkMakeAbsoluteUrls(
                    PreviewManager.RemoveInlineEditingPlaceholders(LayoutPreviewManager.ExpandLayoutEditingPlaceholdersExtended(_central.IsLayoutEditor, dispatchedText)),
                    attributesCache),
                _central.RenderEngineContext.WebProject.SettingsGeneral.WrittenTextFileEncoding,
                _central.RenderEngineContext.WebProject.SettingsGeneral.WriteTextFilesWithBomIfApplicable,
                OutputFlavor.Output);
        }
    }

    /// <summary>
    /// Returns the text unchanged, without creating a context or recording a timing, when no
    /// dispatchable code is found. Otherwise the result is the dispatcher's output with template
    /// media links rewritten.
    /// </summary>
    private string doDispatch(string textToProcess, string filePath, OutputFlavor outputFlavor,
        CachedWebAttributeController attributesCache)
    {
        if (!RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess))
        {
            return textToProcess;
        }

        var timing = System.Diagnostics.Stopwatch.StartNew();
        // Statistics falls back to a fresh instance when the central has none, so the dispatcher
        // always has a target. That fresh instance is only seen in the log line below.
        // MakeAllRenderedUrlsAbsolute comes from the page attribute.
        RenderingContext renderContext = new()
        {
            Page = _page,
            FilePath = filePath,
            CurrentlyRenderedOutputFlavor = outputFlavor,
            Shared =
            {
                RenderingCentral = _central,
                AttributesCache = attributesCache,
                Statistics = statistics ?? new RenderingDispatcherStatistics()
            },
            MakeAllRenderedUrlsAbsolute = wantMakeAllRenderedUrlsAbsolute(attributesCache)
        };

        try
        {
            RenderingDispatcher dispatcher = new RenderingDispatcher(renderContext);
            string dispatchedText = dispatcher.Process(textToProcess);
            // The media-link rewrite runs after dispatch, so links produced by dispatched code are
            // rewritten too.
            convertTemplateMediaLinks(ref dispatchedText);
            LogAndTraceHelper.LogInfo($"Dispatcher result: {renderContext.Shared.Statistics}");
            return dispatchedText;
        }
        finally
        {
            // Timing and context cleanup run even if the dispatcher throws. The timing label is
            // prefixed with the flavor, for example "Preview/Dispatch".
            timing.Stop();
            statistics?.RecordPageTiming($"{outputFlavor}/Dispatch", timing.Elapsed);
            renderContext.Cleanup();
        }
    }

    private bool wantMakeAllRenderedUrlsAbsolute(CachedWebAttributeController attributesCache)
    {
        // Reads the per-page attribute through the cache, using page ID 0 when there is no page.
        // How a missing value converts is decided by ConvertHelper.ToBoolean.
        return ConvertHelper.ToBoolean(
            attributesCache.GetAttribute(_page?.ID ?? 0, "make-all-rendered-urls-absolute")?.Value);
    }

    private string checkMakeAbsoluteUrls(string renderText, CachedWebAttributeController attributesCache)
    {
        // The page attribute is checked a second time here, independent of the dispatcher's
        // context flag.
        if (!wantMakeAllRenderedUrlsAbsolute(attributesCache))
        {
            return renderText;
        }

        // The base URL is the project's WWW address combined with the page's virtual relative
        // output path. The last two arguments pass false to GetVirtualRelativePageOutputFilePath.
        string? wwwAddressWithProtoccol = _central.RenderEngineContext?.WebProject?.SettingsGeneral
            .WwwAddressWithProtocol;
        string pageAbsoluteUrl = ZspPathHelper.CombineVirtual(wwwAddressWithProtoccol,
            WebPageManager.GetVirtualRelativePageOutputFilePath(_page, _central.RenderEngineContext?.WebProject.GetLayout(), false,
                false));
        // Both layout and inline editing placeholders are stripped before rewriting URLs.
        renderText = PreviewManager.RemoveInlineEditingPlaceholders(LayoutPreviewManager.RemoveLayoutEditingPlaceholders(!_central.IsLayoutEditor, renderText, false));
        
        return UrlAbsoluter.MakeUrlsAbsolute(renderText, pageAbsoluteUrl);
    }

    /// <summary>
    /// The output path is resolved for the given flavor. Preview text is trimmed and written
    /// directly, while output text may pass through the compressor first. The timing is recorded
    /// under the flavor, for example "Output/Schreiben".
    /// </summary>
    async Task writeCodeAsync(string renderedText, Encoding encoding, bool useBomIfApplicable, OutputFlavor outputFlavor,
        CancellationToken cancellationToken)
    {
        var timing = System.Diagnostics.Stopwatch.StartNew();
        try
        {
            cancellationToken.ThrowIfCancellationRequested();
            // CloneAsOutputFlavor produces store information for this one flavor, which lets
            // preview and output resolve to their own file paths.
            string? renderFilePath = _central.RenderingInputOutputContexts?.GetOutputFilePath(_page, _central.RenderEngineContext?.WebProject.GetLayout(),
                _central.StoreInformation?.CloneAsOutputFlavor(outputFlavor)).FullName;
            FileInfo fileInfo = new FileInfo(renderFilePath);

            // Preview files are never compressed.
            if (outputFlavor == OutputFlavor.Preview)
            {
                await UnicodeString.WriteTextFileAsync(fileInfo, renderedText?.Trim(), encoding,
                    useBomIfApplicable,
                    UnicodeString.HtmlCharSetChange.Change, cancellationToken).ConfigureAwait(false);
                return;
            }

            WebProjectSettingsGeneral webProjectSettingsGeneral = _central.RenderEngineContext!.WebProject.SettingsGeneral;

            // Each compression switch is on only when the project setting allows it and the page
            // does not turn it off through its attribute (see addComprBoolFlag).
            CompressionProcessor compressor =
                new CompressionProcessor(new CompressionProcessorInformation()
                    {
                        DestinationFilePath = fileInfo,
                        CompressCssFiles =
                            addComprBoolFlag(webProjectSettingsGeneral.CompressCssFiles, "compress-css"),
                        CompressJavaScriptFiles = addComprBoolFlag(
                            webProjectSettingsGeneral.CompressJavaScriptFiles, "compress-js"),
                        CompressHtml = addComprBoolFlag(webProjectSettingsGeneral.CompressHtmlFiles,
                            "compress-html"),
                        CompressJavaScriptInline = addComprBoolFlag(
                            webProjectSettingsGeneral.CompressJavaScriptInline,
                            "compress-inline-js"),
                        CompressCssInline = addComprBoolFlag(webProjectSettingsGeneral.CompressCssInline,
                            "compress-inline-css"),
                        HtmlEncoding = webProjectSettingsGeneral.WrittenTextFileEncoding
                    }, _central.RenderEngineContext.Gui);

            // CheckCompress is skipped entirely when no switch is on.
            string stringToWrite =
                compressor.HasAnythingToCompress
                    ? compressor.CheckCompress(renderedText)
                    : renderedText;

            await UnicodeString.WriteTextFileAsync(fileInfo, stringToWrite?.Trim(), encoding,
                useBomIfApplicable,
                UnicodeString.HtmlCharSetChange.Change, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            // Runs in finally, so a failed write is still timed.
            timing.Stop();
            statistics?.RecordPageTiming($"{outputFlavor}/Schreiben", timing.Elapsed);
        }
    }

    /// <summary>
    /// Synchronous twin of writeCodeAsync, with the same path resolution, compression and trimming
    /// but no cancellation.
    /// </summary>
    void writeCode(string renderedText, Encoding encoding, bool useBomIfApplicable, OutputFlavor outputFlavor)
    {
        var timing = System.Diagnostics.Stopwatch.StartNew();
        try
        {
            string? renderFilePath = _central.RenderingInputOutputContexts?.GetOutputFilePath(_page, _central.RenderEngineContext?.WebProject.GetLayout(),
                _central.StoreInformation?.CloneAsOutputFlavor(outputFlavor)).FullName;
            FileInfo fileInfo = new FileInfo(renderFilePath);

            if (outputFlavor == OutputFlavor.Preview)
            {
                UnicodeString.WriteTextFile(fileInfo, renderedText?.Trim(), encoding,
                    useBomIfApplicable,
                    UnicodeString.HtmlCharSetChange.Change);
                return;
            }

            WebProjectSettingsGeneral webProjectSettingsGeneral = _central.RenderEngineContext!.WebProject.SettingsGeneral;

            CompressionProcessor compressor =
                new CompressionProcessor(new CompressionProcessorInformation()
                    {
                        DestinationFilePath = fileInfo,
                        CompressCssFiles =
                            addComprBoolFlag(webProjectSettingsGeneral.CompressCssFiles, "compress-css"),
                        CompressJavaScriptFiles = addComprBoolFlag(
                            webProjectSettingsGeneral.CompressJavaScriptFiles, "compress-js"),
                        CompressHtml = addComprBoolFlag(webProjectSettingsGeneral.CompressHtmlFiles,
                            "compress-html"),
                        CompressJavaScriptInline = addComprBoolFlag(
                            webProjectSettingsGeneral.CompressJavaScriptInline,
                            "compress-inline-js"),
                        CompressCssInline = addComprBoolFlag(webProjectSettingsGeneral.CompressCssInline,
                            "compress-inline-css"),
                        HtmlEncoding = webProjectSettingsGeneral.WrittenTextFileEncoding
                    }, _central.RenderEngineContext.Gui);

            string stringToWrite = compressor.HasAnythingToCompress
                ? compressor.CheckCompress(renderedText)
                : renderedText;

            UnicodeString.WriteTextFile(fileInfo, stringToWrite?.Trim(), encoding,
                useBomIfApplicable, UnicodeString.HtmlCharSetChange.Change);
        }
        finally
        {
            timing.Stop();
            statistics?.RecordPageTiming($"{outputFlavor}/Schreiben", timing.Elapsed);
        }
    }

    /// <summary>
    /// Uses <see cref="WebPage.GetAttributeByName"/>
    /// </summary>
    /// <param name="globalFlag"></param>
    /// <param name="localAttributeName"></param>
    /// <returns></returns>
    private bool addComprBoolFlag(bool globalFlag, string localAttributeName)
    {
        // A page attribute can only switch compression off, never on. If the global flag is false,
        // or there is no page, the result is false regardless of any attribute.
        if (!globalFlag || _page == null)
        {
            return false;
        }

        WebAttribute? attribute = _page.GetAttributeByName(localAttributeName);
        // A missing attribute keeps the global setting. A present one is parsed with a default of
        // true. Example: global true with "compress-css" set to "false" gives false; global true
        // with no attribute gives true.
        return attribute == null || attribute.Value.ToBoolean(defaultValue: true);
    }

    private readonly IRenderingCentral _central;
    private readonly WebPage _page;

    /// <summary>
    /// Convert <code>../assets/</code> to be relative to a template (and not a layout variant). 
    /// </summary>
    /// <param name="renderText"></param>
    private void convertTemplateMediaLinks(ref string renderText)
    {
        // A null text stays null.
        if (renderText == null)
        {
            return;
        }

        // This cheap substring test skips the path lookup and the regex when no "../assets"
        // occurs.
        if (renderText.Contains(@"../assets"))
        {
            // Only the relative path to "/assets" is used here; the folder part is discarded.
            GetRelativeTemplateAssetsPath(_page, out string _, out string relativeMediaPath);
            // The lookbehind replaces only a "../assets" that is not preceded by another "../". A
            // chain such as "../../assets" matches nowhere and stays unchanged. The replacement is
            // escaped so that characters like "$" in the path are taken literally.
            renderText = Regex.Replace(renderText, @"(?<!\.\./)\.\./assets",
                relativeMediaPath.EscapeRXReplacement() ?? string.Empty);
        }
    }

    /// <param name="page">Can be null.</param>
    /// <param name="relativePath">Like: <code>/assets/templates/docs/</code> (forward slashes). Never NULL.</param>
    /// <param name="relativeMediaPath">Like: <code>/assets/templates/docs/media/</code> (forward slashes). Never NULL.</param>
    public static void GetRelativeTemplateAssetsPath(WebPage? page,
        out string relativePath, out string relativeMediaPath)
    {
        // The target folder is "/assets"; see doGetRelativeCertainPath for how both outputs are
        // built.
        doGetRelativeCertainPath("/assets", page, out relativePath, out relativeMediaPath);
    }

    /// <param name="page">Can be null.</param>
    /// <param name="relativeMediaPath">Like: <code>/assets/templates/docs/media/</code> (forward slashes). Never NULL.</param>
    public static void GetRelativeMediaPath(WebPage? page,
        out string relativeMediaPath)
    {
        // Same computation with "/media" as the target; only the full relative path is returned.
        doGetRelativeCertainPath("/media", page, out _, out relativeMediaPath);
    }

    /// <param name="folderPathToMakeRelativeTo"></param>
    /// <param name="page">Can be null.</param>
    /// <param name="relativePath">Like: <code>/{<paramref name="folderPathToMakeRelativeTo"/>}/templates/docs/</code> (forward slashes). Never NULL.</param>
    /// <param name="relativeMediaPath">Like: <code>/{<paramref name="folderPathToMakeRelativeTo"/>}/templates/docs/media/</code> (forward slashes). Never NULL.</param>
    /// <exception cref="ZpRuntimeBusinessLogicException"></exception>
    private static void doGetRelativeCertainPath(string folderPathToMakeRelativeTo,
        WebPage? page,
        out string relativePath, out string relativeMediaPath)
    {
        // A null or empty folder name becomes an empty string.
        string? pageFolderName = page?.FolderName;
        if (string.IsNullOrEmpty(pageFolderName))
        {
            pageFolderName = String.Empty;
        }

        string pageRootFolderName = page?.RootFolderName ?? string.Empty;
        // The root and folder names are joined with "/" only when both are non-empty. For example,
        // root "en" and folder "docs" give "en/docs/", while an empty folder gives just the root
        // name.
        if (pageRootFolderName != String.Empty && pageFolderName!=String.Empty)
        {
            pageRootFolderName += @"/";
        }

        if (pageFolderName == null)
        {
            throw new ZpRuntimeBusinessLogicException("Page folder name is NULL.");
        }
            
        // A folder name starting with "/" is treated as already rooted, so the root folder is not
        // prefixed. A non-empty folder name can only come from a non-null page.
        if (pageFolderName.StartsWith(@"/"))
        {
            relativeMediaPath =
                page!.WebProject!.PageManager.GetRelativePathFromTo(page.FolderName + @"/",
                    folderPathToMakeRelativeTo);
        }
        else
        {
            // If the page or its project is null, this yields null, which the code below turns
            // into an empty string.
            relativeMediaPath =
                page?.WebProject?.PageManager.GetRelativePathFromTo(
                    pageRootFolderName + pageFolderName + @"/",
                    folderPathToMakeRelativeTo);
        }

        // The folder part is cut by the length of the target only. For example, "../../assets" (12
        // characters) minus "/assets" (7) leaves "../..". Math.Max keeps the length from going
        // negative.
        relativePath = relativeMediaPath?.Substring(
            0, Math.Max(0, (relativeMediaPath.Length - folderPathToMakeRelativeTo?.Length) ?? 0)) ?? String.Empty;
        relativeMediaPath ??= String.Empty;

        // Add "/" at the end (preferably forward slash, not backslash),
        // because it is more convenient to write afterwards in editor code
        if (!string.IsNullOrEmpty(relativePath))
        {
            // Ensures a trailing forward slash, so "../.." becomes "../../". An empty path stays
            // empty.
            relativePath = ZspPathHelper.SetForwardSlashEnd(relativePath, true) ?? String.Empty;
        }
    }
}
