/*
 * Result of finishing a download: an integer revision.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
	public sealed class ServerBackendRemoteWebApiFinishDownloadProjectResultModel
	{
		public int Revision
		{
			get; set;
		}
	}
}
