/*
 * Declares two methods that each take a sender plus HTML text or a local file path and return a
 * string.
 */
namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
    public interface IExternalWebServer
    {
        string SetDocumentText(object sender, string html);

        string SetDocumentFile(object sender, string localFilePath);
    }
}
