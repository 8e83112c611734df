/*
 * Input for uploading files: the base folder, the file infos to send and the project token.
 */
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
	public sealed class ServerBackendRemoteWebApiDoUploadProjectFilesInputModel
	{
		public ZlpDirectoryInfo BaseFolderPath
		{
			get; set;
		}

		public ZlpFileInfo[] FilesToUpload
		{
			get; set;
		}

		public string ProjectToken
		{
			get; set;
		}
	}
}
