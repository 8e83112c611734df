/*
 * Produces a screenshot of one web page. If allowed, it first builds that page in preview or
 * output flavor. It then builds the matching local URL and passes it to ScreenShotManager with
 * window size, wait time, engine paths and log folder. The temporary image is moved to print.png
 * in the project's temp folder. PrintAsync is the only public entry point, and the private methods
 * only feed it. The result always points at print.png; when no screenshot was produced, an older
 * print.png is deleted, so callers must check that the file exists.
 */
using System.Diagnostics;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Preview;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.ScreenShotter.ClientLibrary;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools.Imaging;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ImageGeneration;

public sealed class WebPageImageGenerationController
{
    /// <summary>
    /// Supplies the web project used for the build, the page lookup, URL completion and the temp
    /// folder.
    /// </summary>
    private readonly RenderEngineContext _renderEngineContext;

    public WebPageImageGenerationController(RenderEngineContext renderEngineContext) =>
        _renderEngineContext = renderEngineContext;

    public async Task<WebPageImageGenerationResult> PrintAsync(
        WebPageImageGenerationInformation information,
        CancellationToken cancellationToken = default)
    {
        // create result
        var result = new WebPageImageGenerationResult();

        // build page

        if (information.AllowBuild)
        {
            // A null Stopwatch leaves the elapsed time in these log lines empty.
            LogAndTraceHelper.LogInfo($"[SCRSHT {information.Stopwatch?.Elapsed:g}] Prüfe auf Build und baue ggf.");

            // The build flavor matches the flavor that getPageUrl later uses, so the screenshot
            // shows the variant that was just built.
            var buildController = new SinglePageBuildController(
                _renderEngineContext,
                information.PageIDToPrint,
                information.UsePreview ? OutputFlavor.Preview : OutputFlavor.Output);
            // The build is awaited completely before any image work starts.
            await buildController.RunAsync(information.Cancelable, false, cancellationToken).ConfigureAwait(false);

            LogAndTraceHelper.LogInfo($"[SCRSHT {information.Stopwatch?.Elapsed:g}] Macj Prüfung auf Build und ggf. Bauen.");
        }

        // The token is checked only here. The image step then runs synchronously and checks only
        // the Cancelable.
        cancellationToken.ThrowIfCancellationRequested();

        doGenerateImage(information, result);

        return result;

    }

    private void doGenerateImage(
        WebPageImageGenerationInformation information,
        WebPageImageGenerationResult result)
    {
        LogAndTraceHelper.LogInfo($"[SCRSHT {information.Stopwatch?.Elapsed:g}] Erstelle Bild.");

        CancelHelper.CheckThrowCancel(information.Cancelable, "Erstelle Bild");

        // If the page is not found, the URL is null and is passed on to the screenshot engine as
        // null.
        string? pageUrl = getPageUrl(information.PageIDToPrint, information.UsePreview);
        LogAndTraceHelper.LogInfo($@"Using URL „{pageUrl}“ for printing.");

        var screenShotInformation = new ScreenShotInformation
        {
            Stopwatch = information.Stopwatch,
            Url = pageUrl
        };

        screenShotInformation.ExecutableFolderPath = information.ScreenshotEngineExeFolderPath?.FullName;
        // The value is an empty string when logging is inactive or its folder does not exist.
        screenShotInformation.LogFolderLocation = getLogFolderLocation(information);

        ScreenShotResult screenShotResult;

        screenShotInformation.Width = information.BrowserWindowSize.Width;
        screenShotInformation.Height = information.BrowserWindowSize.Height;
        screenShotInformation.SleepSeconds = information.SleepSeconds;
        screenShotInformation.WebView2RuntimePath = information.WebView2RuntimeFolderPath;
        screenShotInformation.WantHideVerticalScrollbar = information.WantHideVerticalScrollbar;
        screenShotInformation.KeepTemporarySerializedFiles = information.KeepTemporarySerializedFiles;

        // Screenshot generation blocks this call and writes its progress through LogInfo.
        screenShotResult = ScreenShotManager.GenerateScreenShot(screenShotInformation, LogAndTraceHelper.LogInfo);

        // The target path is fixed, so every run reuses the same print.png.
        result.ImageFilePath = new FileInfo(ZspPathHelper.Combine(_renderEngineContext.WebProject?.SettingsGeneral.TempFolder.FullName, "print.png") ?? string.Empty);

        if (screenShotResult.TemporaryImageFilePath.SafeFileExists())
        {
            LogAndTraceHelper.LogInfo($@"[SCRSHT {information.Stopwatch?.Elapsed:g}] Verschiebe temporären Screenshot von '{screenShotResult.TemporaryImageFilePath}' nach '{result.ImageFilePath.FullName}'.");
            // The move overwrites a print.png left by an earlier run.
            File.Move(screenShotResult.TemporaryImageFilePath, result.ImageFilePath.FullName, true);
        }
        else
        {
            LogAndTraceHelper.LogInfo($@"[SCRSHT {information.Stopwatch?.Elapsed:g}] Temporärer Screenshot '{screenShotResult.TemporaryImageFilePath}' existiert nicht.");
            // Deleting the stale file keeps an earlier image from passing as this run's result.
            result.ImageFilePath.FullName.SafeDeleteFile();
        }
    }

    /// <summary>
    /// Completes the default local preview or output URL for the page and marks it as a screenshot
    /// request.
    /// </summary>
    private string? getPageUrl(int pageID, bool usePreview)
    {
        WebPage? pageToPrint = _renderEngineContext.WebProject?.PageManager.GetPageByID(pageID);

        // Immer die Browser-Pfade verwenden.
        string? s = pageToPrint?.WebProject.CompletePaths(
            usePreview ? GeneralPreviewHelper.DefaultLocalPreviewUrlUnexpanded : GeneralPreviewHelper.DefaultLocalOutputUrlUnexpanded,
            pageToPrint,
            new StoreInformation(usePreview ? OutputFlavor.Preview : OutputFlavor.Output));

        if (s is not null)
        {
            // A URL without a query gets "?for-zp-screenshot=true"; one like "page.html?lang=de"
            // gets "&for-zp-screenshot=true" instead.
            var delimiter = s.Contains('?') ? '&' : '?';

            s = $"{s}{delimiter}for-zp-screenshot=true";
        }

        return s;
    }

    /// <summary>
    /// Returns the configured base path only when logging is active and that folder exists, and an
    /// empty string otherwise.
    /// </summary>
    private string getLogFolderLocation(WebPageImageGenerationInformation information)
    {
        // only if writing has been configured
        if (information.LoggingInfos is not { IsActive: true }
            || !ZspSafeFileOperations.SafeDirectoryExists(information.LoggingInfos.LogFolderBasePath))
        {
            return string.Empty;
        }

        return information.LoggingInfos.LogFolderBasePath!;
    }
}
