/*
 * Turns a local file path into an HTTP URL, given an absolute URL to work from.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Printing
{
	public interface ILocalFilePathToHttpUrlMapper
	{
		string MapLocalFilePathToHttpUrl(string localFilePath, string absoluteUrl);
	}
}
