using System.IO;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Restore
{
	/// <summary>
	/// Which backup ZIP file to restore, under which project name (null: the name in the file name).
	/// </summary>
	public sealed class RestoreBackupInformation
	{
		public Cancelable Progress { get; set; }

		public FileInfo BackupZipFilePath { get; set; }

		public string NewWebName { get; set; }
	}
}
