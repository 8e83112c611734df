/*
 * Maps a local file path to an HTTP URL, given an absolute URL.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Printing
{
    public interface ILocalFilePathToHttpUrlMapper
    {
        string MapLocalFilePathToHttpUrl(string localFilePath, string absoluteUrl);
    }
}
