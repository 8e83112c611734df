namespace NorvoFen.RuntimeBusinessLogic.Rendering.SingleFile;

using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Logging;


/// <summary>
/// Puts together single rendering operations needed in a couple of places to achieve
/// &quot;preview only&quot; rendering of single files which normally is part of a bigger
/// automatic scheme.
/// </summary>
public static class SingleFilesRenderController
{
    /// <summary>
    /// Runs the single-file renderer and logs its duration in milliseconds under the Timing log.
    /// </summary>
    public static void RenderFiles(WebFileAsset[] files)
    {
        var sw = new Stopwatch();
        sw.Start();

        var renderer = new SingleFilesRenderer(files);
        renderer.Render();

        sw.Stop();
        LogCentral.Current["Timing"].Info(
            $"[{nameof(SingleFilesRenderController)}]\t'-'\t{sw.ElapsedMilliseconds}\tms\t'-'");
    }
}
