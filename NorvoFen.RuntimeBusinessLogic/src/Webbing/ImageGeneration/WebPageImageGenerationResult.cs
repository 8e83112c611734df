/*
 * Holds the path of the generated screenshot image; only code in this assembly can set it.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.ImageGeneration;

public class WebPageImageGenerationResult
{
    public FileInfo? ImageFilePath { get; internal set; }
}
