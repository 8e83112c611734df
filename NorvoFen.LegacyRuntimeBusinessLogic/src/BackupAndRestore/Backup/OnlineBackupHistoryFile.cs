/*
 * Holds one online backup history entry: the uploaded file name and when it was recorded.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup
{
    internal sealed class OnlineBackupHistoryFile
    {
        public String   FileName {get;set;}
        public DateTime CreatedAt {get;set;}
    }
}
