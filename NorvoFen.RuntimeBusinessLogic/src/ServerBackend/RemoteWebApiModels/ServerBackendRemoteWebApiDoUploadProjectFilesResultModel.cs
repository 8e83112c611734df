/*
 * Result of an upload, holding the compressed size as a long.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
	public sealed class ServerBackendRemoteWebApiDoUploadProjectFilesResultModel
	{
		public long CompressedSize
		{
			get; set;
		}
	}
}
