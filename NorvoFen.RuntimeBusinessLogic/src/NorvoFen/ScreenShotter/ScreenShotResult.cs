// NorvoFen.ScreenShotter's client library (see ScreenShotManager): the picture file taken, if any.
namespace NorvoFen.ScreenShotter.ClientLibrary
{
    public class ScreenShotResult
    {
        public string TemporaryImageFilePath { get; set; }
    }
}
