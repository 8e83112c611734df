namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
	/// <summary>
	/// Has no members; it serves as the result type of this call (the files are written below the
	/// destination folder).
	/// </summary>
	public sealed class ServerBackendRemoteWebApiDoDownloadProjectFilesResultModel
	{
	}
}
