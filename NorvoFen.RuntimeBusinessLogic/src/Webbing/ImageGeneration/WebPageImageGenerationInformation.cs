/*
 * Carries the settings for one page screenshot run: the page ID, preview or output flavor, whether
 * to build first, browser window size, wait seconds, engine and WebView2 paths, logging,
 * cancellation and timing. WantHideVerticalScrollbar starts as true; every other property starts
 * at its type default.
 */
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using System.Diagnostics;
using System.Drawing;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ImageGeneration;

public sealed class WebPageImageGenerationInformation
{
    public IImageGenerationImplementation? ImageGenerationImplementation { get; set; }

    public bool WantHideVerticalScrollbar { get; set; } = true;

    public LoggingInfos? LoggingInfos { get; set; }

    public DirectoryInfo? ScreenshotEngineExeFolderPath { get; set; }

    public string? WebView2RuntimeFolderPath { get; set; }

    public Cancelable? Cancelable { get; set; }

    public int PageIDToPrint { get; set; }

    public Size BrowserWindowSize { get; set; }

    public int SleepSeconds { get; set; }

    public bool AllowBuild { get; set; }

    public bool UsePreview { get; set; }

    public bool KeepTemporarySerializedFiles { get; set; }

    public Stopwatch? Stopwatch { get; set; }
}
