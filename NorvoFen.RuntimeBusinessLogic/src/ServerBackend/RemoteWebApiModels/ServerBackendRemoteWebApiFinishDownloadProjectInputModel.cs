/*
 * Input for finishing a project download: only the project token.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
	public sealed class ServerBackendRemoteWebApiFinishDownloadProjectInputModel
	{
		public string ProjectToken
		{
			get; set;
		}
	}
}
