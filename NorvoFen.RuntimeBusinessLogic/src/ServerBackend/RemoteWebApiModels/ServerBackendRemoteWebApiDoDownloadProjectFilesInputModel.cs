/*
 * Input for downloading a project's files: target base folder, project token, relative paths and a
 * compression flag.
 */
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
	public sealed class ServerBackendRemoteWebApiDoDownloadProjectFilesInputModel
	{
		public ZlpDirectoryInfo DestinationBaseFolderPath
		{
			get;set;
		}

		public string ProjectToken
		{
			get;set;
		}

		public string[] RelativePaths
		{
			get;set;
		}

		public bool IsCompressed
		{
			get;set;
		}
	}
}
