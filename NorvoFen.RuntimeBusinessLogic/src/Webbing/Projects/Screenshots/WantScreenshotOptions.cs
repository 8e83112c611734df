/*
 * Stores a request for a project screenshot as indented JSON in "content/screenshot.want.json"
 * under the project's base folder. MarkAsWantScreenshot writes the request and
 * MarkAsDoNotWantScreenshot deletes it. GetWantScreenshot reads it back and returns null when the
 * file is missing, holds invalid JSON or fails IsValid. A request that parses but fails IsValid is
 * deleted.
 */
using System.IO;
using Newtonsoft.Json;
using NorvoFen.RuntimeBase.Sys;
using ZetaShortPaths;

using NorvoFen.RuntimeBusinessLogic.FolderStorages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Screenshots;

public sealed class WantScreenshotOptions
{
    public bool Want { get; set; }
    public float DpiScaleFactor { get; set; }
    public int LayoutImageWidth { get; set; }
    public int LayoutImageHeight { get; set; }
    public string WebView2RuntimeFolderPath { get; set; }
    public LoggingInfos LoggingInfos { get; set; }
}



public static class WebProjectScreenshotHelper
{
    private const string Subfolder = "content";
    private const string Filename = "screenshot.want.json";

    public static WantScreenshotOptions GetWantScreenshot(DirectoryInfo projectBaseFolderPath)
    {
        // A null path or a missing file means no screenshot is wanted.
        var file = projectBaseFolderPath.CombineDirectory(Subfolder).CombineFile(Filename);
        if (file == null || !file.Exists)
            return null;

        var json = file.ReadAllText();
        // Text that isn't valid JSON returns null but leaves the file in place, unlike a parsed
        // request that fails validation.
        if (!NorvoFenJsonHelper.IsValidJson(json))
            return null;

        var result = JsonConvert.DeserializeObject<WantScreenshotOptions>(json);

        // Deleting a rejected request means it won't be read again. This includes one with Want
        // set to false.
        if (IsValid(result))
            return result;
        else
        {
            // ReSharper disable once RedundantNameQualifier
            ZetaShortPaths.ZspSafeFileExtensions.SafeDelete(file);
            return null;
        }
    }


    /// <summary>
    /// A request is valid only when it exists, has Want set and names a WebView2 runtime folder
    /// that is non-empty and exists on disk.
    /// </summary>
    private static bool IsValid(WantScreenshotOptions options)
    {
        if (options == null)
            return false;

        if (!options.Want)
            return false;

        if (string.IsNullOrEmpty(options.WebView2RuntimeFolderPath))
            return false;

        if (!Directory.Exists(options.WebView2RuntimeFolderPath))
            return false;

        return true;
    }


    /// <summary>
    /// Legt im Besonderen die Layout-Width und -Height fest, das dem
    /// Projekts-Screenshotter später sagt, wie groß der Original-Screenshot werden soll.
    /// 
    /// DpiScaleFactor: Skalierungsfaktor für Screen zum Zeitpunkt der Aufnahme
    /// </summary>
    public static void MarkAsWantScreenshot(
        DirectoryInfo projectBaseFolderPath,
        WantScreenshotOptions options)
    {
        var file = projectBaseFolderPath.CombineDirectory(Subfolder).CombineFile(Filename);

        if (file == null)
            return;

        // Creates the "content" folder if needed before the write.
        file.Directory.CheckCreate();

        var json = JsonConvert.SerializeObject(options, Formatting.Indented);

        file.WriteAllText(json);
    }


    public static void MarkAsDoNotWantScreenshot(DirectoryInfo projectBaseFolderPath)
    {
        // Deleting the file is how "no screenshot wanted" is recorded; GetWantScreenshot then
        // returns null.
        var file = projectBaseFolderPath.CombineDirectory(Subfolder).CombineFile(Filename);
        if (file == null)
            return;

        // ReSharper disable once RedundantNameQualifier
        ZetaShortPaths.ZspSafeFileExtensions.SafeDelete(file);
    }

    public static void CheckCopyDbFile(DirectoryInfo baseFolderPath)
    {
    }

}
