/*
 * Holds every input for one CreateScreenshotAsync call: the project, rendering and engine
 * settings, the layout size and flags for error handling, building and forcing.
 */
using System.IO;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Webbing.ImageGeneration;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Screenshots;

public sealed class ProjectScreenshotterInformation
{
    public WebProject Project { get; set; }
    public IImageGenerationImplementation? ImageGenerationImplementation { get; set; }
    public DirectoryInfo ScreenshotEngineExeFolderPath { get; set; }
    public string WebView2RuntimeFolderPath { get; set; }
    public RenderEngineContext? RenderingContext { get; set; }
    public LoggingInfos LoggingInfos { get; set; }
    /// <summary>
    /// The layout width is the final width of the preview image. Together with the height it also
    /// gives the aspect ratio of the browser window.
    /// </summary>
    public int LayoutImageWidth { get; set; }
    public int LayoutImageHeight { get; set; }
    public bool IgnoreErrors { get; set; }
    public bool AllowBuild { get; set; }
    /// <summary>
    /// Multiplies the 1280-pixel base render width. Values below 1 are treated as 1.
    /// </summary>
    public float DpiScaleFactor { get; set; }
    public bool ForceGeneration { get; set; }
}
