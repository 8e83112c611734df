namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup
{
  /// <summary>
  /// What a backup run made: the ZIP file (or, for a folder target, the folder) that holds the
  /// backup; null when no backup was made.
  /// </summary>
  public sealed class CoreBackupResult
  {
    public string ResultingFileOrFolderPath { get; set; }
  }
}
