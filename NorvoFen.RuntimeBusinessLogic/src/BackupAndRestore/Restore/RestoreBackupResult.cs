namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Restore
{
	/// <summary>
	/// Where the restored project now is, and whether it must be built again (it was upgraded).
	/// </summary>
	public sealed class RestoreBackupResult
	{
		public string DestinationFolderPath { get; set; }

		public bool WantRebuild { get; set; }
	}
}
