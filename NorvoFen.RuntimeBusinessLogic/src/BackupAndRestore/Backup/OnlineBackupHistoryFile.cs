/*
 * Holds one entry of the online backup history: the uploaded file's name and its upload time.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup
{
    internal sealed class OnlineBackupHistoryFile
    {
        public string FileName { get; set; }

        public DateTime CreatedAt { get; set; }
    }
}
