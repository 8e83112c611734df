/*
 * Keeps "preview.zp.png" in a project's base folder up to date. The screenshot shows the first
 * global page of the first active project folder. WantScreenshot compares against the page's
 * preview build state and preview output file; CreateScreenshotAsync compares against the normal
 * output. When a screenshot is due or forced, the page's two preview build states are set to
 * Changed and inline editing is switched on unless disabled. Then WebPageImageGenerationController
 * renders the page into a browser window sized from the DPI factor and layout aspect ratio, and
 * the result is scaled to the layout width into the preview file. A finally block restores the
 * page and editing mode. The persisted setting "screenshot.enabled" switches the feature off.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.BaseImaging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.ImageGeneration;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.InlineEditing;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using Ralvenor.VoyagerLibrary.Common;
using ZetaShortPaths;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Screenshots;

public static class ProjectScreenshotter
{
    public const string PreviewFileName = "preview.zp.png";


    /// <summary>
    /// Returns false when screenshots are disabled, the project isn't loaded or there is no page.
    /// Returns true when the file path can't be built or checkNeedCreate reports the preview file
    /// as outdated against the preview flavor.
    /// </summary>
    public static bool WantScreenshot(WebProject project)
    {
        if (!isScreenshotsEnabled)
            return false;

        if (project == null || !project.IsLoaded)
            return false;

        var page = getPage(project);

        if (page == null)
            return false;

        var screenshotFilePath = project.BaseFolderPath.CombineFile(PreviewFileName);

        return screenshotFilePath == null || checkNeedCreate(screenshotFilePath, page, true);
    }


    public static async Task<string> CreateScreenshotAsync(ProjectScreenshotterInformation info,
        CancellationToken cancellationToken = default)
    {
        // One stopwatch is shared by every log line and passed on to the image generation, so all
        // elapsed times in the "[SCRSHT …]" entries count from this start.
        var sw = new Stopwatch();
        sw.Start();
        LogAndTraceHelper.LogInfo($"[SCRSHT {sw.Elapsed:g}] Starte das Erstellen eines Projekt-Screenshots.");
        return await doCreateScreenshotAsync(sw, info, cancellationToken).ConfigureAwait(false);
    }


    /// <summary>
    /// Returns the path of the written preview file, or null in every case where none is written.
    /// Any exception, including cancellation, is logged and rethrown unless IgnoreErrors is set;
    /// with IgnoreErrors set, null is returned.
    /// </summary>
    private static async Task<string?> doCreateScreenshotAsync(Stopwatch sw, ProjectScreenshotterInformation info,
        CancellationToken cancellationToken)
    {
        LogAndTraceHelper.LogInfo($"[SCRSHT {sw.Elapsed:g}] Beginne das Erstellen eines Projekt-Screenshots.");

        try
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (isScreenshotsEnabled)
            {
                LogAndTraceHelper.LogInfo($"[SCRSHT {sw.Elapsed:g}] Erstelle Projekt-Screenshot.");

                var project = info.Project;
                if (project != null && project.IsLoaded)
                {
                    LogAndTraceHelper.LogInfo($"[SCRSHT {sw.Elapsed:g}] Erstelle wirklich Projekt-Screenshot.");

                    var page = getPage(info.Project);

                    if (page != null)
                    {
                        LogAndTraceHelper.LogInfo($"[SCRSHT {sw.Elapsed:g}] Erstelle wirklich und ehrlich Projekt-Screenshot.");

                        var filePath = info.Project.BaseFolderPath.CombineFile(PreviewFileName);

                        // This check uses the output flavor, unlike WantScreenshot. An up-to-date
                        // screenshot is kept unless ForceGeneration is set. A null path skips the
                        // check and goes on to render.
                        if (filePath != null && !checkNeedCreate(filePath, page, false) && !info.ForceGeneration)
                        {
                            LogAndTraceHelper.LogInfo(
                                $"[SCRSHT {sw.Elapsed:g}] Erstelle KEINEN Projekt-Screenshot, weil " +
                                $"bestehender Screenshot jünger ist als die Quellseite, aus der er erstellt werden würde.");
                            return null;
                        }

                        // The original states are captured before any change, so the finally block
                        // can put them back exactly.
                        var beforePreviewBuildState = page.PreviewBuildState;
                        var beforePreviewDelayedBuildState = page.PreviewDelayedBuildState;
                        var beforeMainWindowInlineEditingMode =
                            new PreviewVisibilityHelper(info.Project).Mode;

                        bool storePage = false;
                        bool storeIeMode = false;

                        // storePage is set only when a state really changes, so the page is
                        // stored, and later restored and stored again, only when needed.
                        if (page.PreviewBuildState != PageBuildState.Changed)
                        {
                            page.PreviewBuildState = PageBuildState.Changed;
                            storePage = true;
                        }

                        if (page.PreviewDelayedBuildState != PageBuildState.Changed)
                        {
                            page.PreviewDelayedBuildState = PageBuildState.Changed;
                            storePage = true;
                        }

                        if (storePage)
                            page.Store(StoreInformation.All);

                        // Only a mode other than Disabled is switched to InlineEditing. A disabled
                        // project keeps its mode, and storeIeMode stays false, so nothing is
                        // restored.
                        if (new PreviewVisibilityHelper(info.Project).Mode != MainWindowInlineEditingMode.Disabled)
                        {
                            new PreviewVisibilityHelper(info.Project).Mode = MainWindowInlineEditingMode.InlineEditing;
                            storeIeMode = true;
                        }

                        try
                        {
                            LogAndTraceHelper.LogInfo($"[SCRSHT {sw.Elapsed:g}] Erstelle Projekt-Screenshot.");

                            if (info.RenderingContext != null)
                            {
                                LogAndTraceHelper.LogInfo($"[SCRSHT {sw.Elapsed:g}] Erstelle tatsächlich Projekt-Screenshot.");

                                var generationController =
                                    new WebPageImageGenerationController(info.RenderingContext);

                                // The width starts at 1280 and is multiplied by the DPI factor,
                                // with factors below 1 treated as 1. The height keeps the layout's
                                // aspect ratio. For a factor of 1.5 and a 800×600 layout: width
                                // 1920, ratio 0.75, height 1440.
                                var width = 1280 * Math.Max(1, info.DpiScaleFactor);
                                var aspectRatio = (float)info.LayoutImageHeight / info.LayoutImageWidth;

                                var height = width * aspectRatio;

                                info.Project.CheckThrowTbbProjectMonitoringPaused();

                                // Rendering uses the non-preview output (UsePreview false) and
                                // waits the configured sleep seconds. With no RenderingContext
                                // nothing is rendered and the method ends with null.
                                var result = await
                                    generationController.PrintAsync(new WebPageImageGenerationInformation
                                        {
                                            Stopwatch = sw,
                                            ImageGenerationImplementation = info.ImageGenerationImplementation,
                                            Cancelable = null, //weil es hier in einem thread weitergeht, darf könnte es zwar gehen, aber lieber nicht abbrechbar machen (bei EXE-Beenden-Aktion)
                                            ScreenshotEngineExeFolderPath = info.ScreenshotEngineExeFolderPath,
                                            WebView2RuntimeFolderPath = info.WebView2RuntimeFolderPath,
                                            BrowserWindowSize = new(width: (int)width, height: (int)height),
                                            LoggingInfos = info.LoggingInfos,
                                            PageIDToPrint = page.ID,
                                            SleepSeconds = getSleepSeconds(),
                                            AllowBuild = info.AllowBuild,
                                            UsePreview = false,
                                            WantHideVerticalScrollbar = VerticalScrollbarHideMode.HideDuringRendering.HasFlag(VerticalScrollbarHideMode.HideDuringRendering)
                                        },
                                        cancellationToken)
                                    .ConfigureAwait(false);

                                LogAndTraceHelper.LogInfo($"[SCRSHT {sw.Elapsed:g}] Projekt-Screenshot ERFOLGREICH erstellt nach '{result.ImageFilePath}' " +
                                                       $"(File exists?: '{result.ImageFilePath?.Exists ?? false}').");

                                // ReSharper disable once RedundantNameQualifier
                                if (ZetaShortPaths.ZspSafeFileOperations.SafeFileExists(result.ImageFilePath.FullName))
                                {
                                    LogAndTraceHelper.LogInfo($"[SCRSHT {sw.Elapsed:g}] Skaliere Projekt-Screenshot nach '{filePath}'.");

                                    if (filePath?.FullName != null)
                                    {
                                        if (VerticalScrollbarHideMode.HideDuringRendering.HasFlag(VerticalScrollbarHideMode.CutAwayAfterRendering))
                                        {
                                            //A bit off to right and bottom so no blurring or the vertical scrollbar is visible
                                            //this is factor between considered height/width (screenshot size) and cut-away
                                            //1/100 => 2160 * 0,0125 = 27
                                            var cutFactor = 0.01278f;
                                            cutAwayFromRightAndBottomSide(result.ImageFilePath?.FullName, cutFactor);
                                        }

                                        // Scales a copy of the rendered image to LayoutImageWidth
                                        // and writes it to the preview path, so the stored
                                        // screenshot has the layout width whatever the DPI factor
                                        // was.
                                        new ZetaImagingScaler().CopyAndScaleImageFile(
                                            result.ImageFilePath?.FullName,
                                            filePath.FullName,
                                            info.LayoutImageWidth,
                                            ZetaImagingFuncUsageInformation.Default,
                                            info.Project.SettingsImages.LoadImagesWithColorProfile,
                                            ZetaImagingWebPCompressionMode.NotDefined);
                                    }

                                    LogAndTraceHelper.LogInfo($"[SCRSHT {sw.Elapsed:g}] Projekt-Screenshot ERFOLGREICH skaliert nach '{filePath}'.");

                                    return filePath?.FullName;
                                }
                                else
                                    LogAndTraceHelper.LogWarn(
                                        $"[SCRSHT {sw.Elapsed:g}] Projekt-Screenshot wird NICHT skaliert " +
                                        $"nach '{filePath}', weil Quelldatei nicht vorhanden ist.");
                            }
                        }
                        finally
                        {
                            // page anderen InlineEditing-Zustand wieder zurücksetzen

                            if (storePage)
                            {
                                // Restores both build states and stores the page again, whether
                                // rendering succeeded, returned early or threw.
                                page.PreviewBuildState = beforePreviewBuildState;
                                page.PreviewDelayedBuildState = beforePreviewDelayedBuildState;
                                page.Store(StoreInformation.All);
                            }

                            if (storeIeMode)
                            {
                                new PreviewVisibilityHelper(info.Project).Mode =
                                    beforeMainWindowInlineEditingMode;
                            }
                        }
                    }
                    else
                    {
                        LogAndTraceHelper.LogInfo($"[SCRSHT {sw.Elapsed:g}] Erstelle KEINEN Projekt-Screenshot, weil Seite NULL ist.");
                    }
                }
                else
                {
                    LogAndTraceHelper.LogInfo($"[SCRSHT {sw.Elapsed:g}] Erstelle KEINEN Projekt-Screenshot, weil Projekt nicht geladen ist.");
                }
            }
            else
            {
                LogAndTraceHelper.LogInfo(
                    $"[SCRSHT {sw.Elapsed:g}] Erstelle KEINEN Projekt-Screenshot, " +
                    "weil über Konfigurationswert 'screenshot.enabled' deaktiviert ist.");
            }
        }
        catch (Exception ex)
        {
            LogAndTraceHelper.LogWarn(
                ex,
                $"[SCRSHT {sw.Elapsed:g}] Fehler '{ex.Message}' beim Projekt-Screenshot-Erstellen.");

            // A null info also rethrows, because then there is no IgnoreErrors flag to read.
            if (info == null || !info.IgnoreErrors)
                throw;
        }
        finally
        {
            sw.Stop();
            LogAndTraceHelper.LogInfo(
                $"[SCRSHT {sw.Elapsed:g}] Beende das Erstellen eines Projekt-Screenshots. Dauer: {sw.Elapsed:g}.");
        }

        return null;
    }

    /// <summary>
    /// Crops a share of the width and height given by cutFactor and overwrites the file in its
    /// original format. Both cut sizes are truncated to whole pixels: 2560 × 0.01278 = 32.7 gives
    /// 32 pixels cut and a new width of 2528. Factors outside 0 to 1 throw before the file is
    /// opened.
    /// </summary>
    private static void cutAwayFromRightAndBottomSide(string imageFilePath, float cutFactor)
    {
        if (cutFactor < 0 || cutFactor > 1)
        {
            throw new ArgumentOutOfRangeException(nameof(cutFactor), "cutFactor must be between 0 and 1.");
        }

        using (var originalImage = new System.Drawing.Bitmap(imageFilePath))
        {
            int originalWidth = originalImage.Width;
            int originalHeight = originalImage.Height;

            int cutAwayWidth = (int)(originalWidth * cutFactor);
            int newWidth = originalWidth - cutAwayWidth;

            int cutAwayHeight = (int)(originalHeight * cutFactor);
            int newHeight = originalHeight - cutAwayHeight;

            if (newWidth < 1)
            {
                throw new InvalidOperationException("Cut factor is too large, resulting image width is less than 1 pixel.");
            }

            if (newHeight < 1)
            {
                throw new InvalidOperationException("Cut factor is too large, resulting image height is less than 1 pixel.");
            }

            using (var croppedImage = new System.Drawing.Bitmap(newWidth, originalHeight))
            {
                using (var g = System.Drawing.Graphics.FromImage(croppedImage))
                {
                    g.DrawImage(originalImage,
                        new System.Drawing.Rectangle(0, 0, newWidth, newHeight),
                        new System.Drawing.Rectangle(0, 0, newWidth, newHeight),
                        System.Drawing.GraphicsUnit.Pixel);
                }

                // Save the cropped image to the same file path, overwriting the original image
                croppedImage.Save(imageFilePath, originalImage.RawFormat);
            }
        }
    }

    /// <summary>
    /// Missing or unconvertible values count as enabled.
    /// </summary>
    private static bool isScreenshotsEnabled =>
        ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("screenshot.enabled", true), true);

    /// <summary>
    /// Returns true when a new screenshot is needed. That is the case when the screenshot file is
    /// missing, when the page's build state for the chosen flavor is Changed, when the page's
    /// output file for that flavor is missing, or when that output file was written after the
    /// screenshot. A null page always returns false.
    /// </summary>
    private static bool checkNeedCreate(FileInfo screenshotFilePath, WebPage page, bool usePreview)
    {
        if (page == null)
            return false;

        if (screenshotFilePath.Exists == false)
            return true;

        var flavor = usePreview ? OutputFlavor.Preview : OutputFlavor.Output;

        switch (flavor)
        {
            case OutputFlavor.Preview:
                if (page.PreviewBuildState == PageBuildState.Changed || page.PreviewDelayedBuildState == PageBuildState.Changed)
                    return true;
                break;
            case OutputFlavor.Output:
                if (page.OutputBuildState == PageBuildState.Changed)
                    return true;
                break;
        }

        var project = page.WebProject;
        var outputFilePath = project.PageManager.GetAbsolutePageOutputFilePath(
            page, project.GetLayout(false), new(flavor));

        if (outputFilePath.Exists == false)
            return true;

        // A page output written at 12:10 against a screenshot from 12:00 gives true. Equal times
        // give false.
        return outputFilePath.LastWriteTime > screenshotFilePath.LastWriteTime;
    }


    /// <summary>
    /// Seconds to wait before the image is taken, read from "screenshot.sleepSeconds", with 3 as
    /// the default.
    /// </summary>
    private static int getSleepSeconds() =>
        ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("screenshot.sleepSeconds"), 3);


    /// <summary>
    /// Takes the first active project folder of any visibility, then that folder's first global
    /// page whatever its active or visible state. Returns null when there is no such folder.
    /// </summary>
    private static WebPage getPage(WebProject project)
    {
        var folder = project.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.All);

        if (folder == null)
            return null;

        return project.PageManager.GetFirstGlobalPage(folder, PageActiveMode.All, PageVisibleMode.All);
    }




    /// <summary>
    /// Bit flags, so Both is the combination of the two single modes and HasFlag tests individual
    /// bits.
    /// </summary>
    [Flags]
    private enum VerticalScrollbarHideMode
    {
        None = 0,
        HideDuringRendering = 0x01,
        CutAwayAfterRendering = 0x02,
        Both = 0x03,
    }
}
