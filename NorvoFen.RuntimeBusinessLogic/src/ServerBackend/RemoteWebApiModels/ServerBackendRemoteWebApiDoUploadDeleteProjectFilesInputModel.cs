/*
 * Input for deleting uploaded project files: project token and relative paths.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
	public sealed class ServerBackendRemoteWebApiDoUploadDeleteProjectFilesInputModel
	{
		public string ProjectToken
		{
			get;set;
		}

		public string[] RelativePaths
		{
			get;set;
		}
	}
}
