/*
 * Plain settings holder saying whether logging is on and where log files are based.
 */
namespace NorvoFen.RuntimeBusinessLogic.FolderStorages
{
	public class LoggingInfos
	{
		public bool IsActive { get; set; }

		public string LogFolderBasePath { get; set; }
	}
}
