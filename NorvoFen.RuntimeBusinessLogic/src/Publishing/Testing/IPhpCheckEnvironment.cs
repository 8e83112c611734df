/*
 * Declares what a PHP check needs from its host: folder storage, URL parameter expansion, and
 * building an online command URL.
 */
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Testing
{
	public interface IPhpCheckEnvironment
	{
		FolderStorageManager FolderStorageManager { get; }
		string HighLevelExpandParameters(string url);
		string GetOnlineCommandUrl(string command);
	}
}
