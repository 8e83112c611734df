/*
 * Remembers the last-write time of files in a per-project FileChange table, so later runs can tell
 * whether a file changed since it was last recorded. MarkFileAsChanged stores the file's current
 * write time under its path, made relative to the project's base folder and lower-cased.
 * HasFileChanged looks that key up and compares the stored time with the file's current one,
 * allowing five seconds either way. An optional Unique value narrows both the lookup and the
 * stored row. CleanupOldEntries removes rows whose record date is more than a year old.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.FileChange
{
    #region Using Directives

    using System;
    using System.Data;
    using System.IO;
    using Ralvenor.VoyagerLibrary.Common;
    using Ralvenor.VoyagerLibrary.Data;
    using Ralvenor.VoyagerLibrary.Data.Base;
    using Ralvenor.VoyagerLibrary.Data.Caching;
    using ZetaLongPaths;
    using NorvoFen.LegacyRuntimeBusinessLogic.Gui;
    using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

    #endregion

    public class WebFileChangeManager : WebManagerBase
    {
        public WebFileChangeManager(WebProject webProject)
            : base(webProject)
        {
        }

        /// <summary>
        /// Checks by path alone: the query then ignores the Unique column, so a row stored under
        /// any Unique value for that path counts.
        /// </summary>
        public bool HasFileChanged(ZlpFileInfo filePath)
        {
            return this.HasFileChanged(filePath, null);
        }

        private bool HasFileChanged(ZlpFileInfo filePath, string unique)
        {
            // With empty general settings, nothing is queried and every file reports as unchanged.
            if (this.WebProject.SettingsGeneral.IsEmpty)
            {
                return false;
            }

            DataRow row;
            if (string.IsNullOrEmpty(unique))
            {
                // The "FileChange" cache tag is the same one the writer and the cleanup below use.
                row = this.WebProject.DataQuerier.ExecuteRow(
                    @"SELECT [FileDate]
						FROM [FileChange] 
						WHERE [FilePath]=@FilePath",
                    this.WebProject.DataQuerier.CreateParameterCollection(
                        this.WebProject.DataQuerier.CreateParameter(
                            "@FilePath",
                            this.makePathRelativeToWeb(new ZlpFileOrDirectoryInfo(filePath)).FullName)),
                    new DataCacheInformation("FileChange"));
            }
            else
            {
                row = this.WebProject.DataQuerier.ExecuteRow(
                    @"SELECT [FileDate]
						FROM [FileChange] 
						WHERE [FilePath]=@FilePath AND [Unique]=@Unique",
                    this.WebProject.DataQuerier.CreateParameterCollection(
                        this.WebProject.DataQuerier.CreateParameter(
                            "@FilePath",
                            this.makePathRelativeToWeb(new ZlpFileOrDirectoryInfo(filePath)).FullName),
                        this.WebProject.DataQuerier.CreateParameter("@Unique", unique)),
                    new DataCacheInformation("FileChange"));
            }

            // No stored row means the file was never marked, which counts as changed.
            if (row == null)
            {
                return true;
            }

            // If the write time cannot be read, a warning is logged when a log target exists and
            // MinValue is compared instead. That reports the file as changed unless the stored
            // date is within five seconds of MinValue.
            var timeLastWrite = DateTime.MinValue;
            try
            {
                timeLastWrite = filePath.LastWriteTime;
            }
            catch (IOException ex)
            {
                if (GuiAbstractor.Current.LogTarget != null)
                {
                    string logMessage = string.Format(
                        Resources.Str_WebFileChangeManager_StatusOfTheFileCannotBeRetrieved,
                        filePath,
                        ex.Message);
                    GuiAbstractor.Current.LogTarget.LogWarning(logMessage);
                }
            }

            // The tolerance is five seconds either way: a stored time of 10:00:00 and a file time
            // of 10:00:04 differ by 4 seconds, so the file is unchanged, while 10:00:06 would
            // count as changed.
            if (equalsDelta(DBHelper.ReadFieldDateTime(row["FileDate"]), timeLastWrite, 5))
            {
                return false;
            }

            return true;
        }

        public void MarkFileAsChanged(ZlpFileInfo filePath)
        {
            this.MarkFileAsChanged(filePath, null);
        }

        private void MarkFileAsChanged(ZlpFileInfo filePath, string unique)
        {
            // A missing file leaves the table untouched, so HasFileChanged keeps answering from
            // the earlier row.
            if (filePath.Exists)
            {
                var timeLastWrite = DateTime.MinValue;
                try
                {
                    timeLastWrite = filePath.LastWriteTime;
                }
                catch (IOException ex)
                {
                    if (GuiAbstractor.Current.LogTarget != null)
                    {
                        string logMessage = string.Format(
                            Resources.Str_WebFileChangeManager_StatusOfTheFileCannotBeRetrieved,
                            filePath,
                            ex.Message);
                        GuiAbstractor.Current.LogTarget.LogWarning(logMessage);
                    }
                }

                // The updater's SELECT picks the row for this key; the path and the Unique value
                // are escaped into the literal SQL text, because this Open call takes a plain
                // command string.
                using (IAdoNetUpdater updater = this.WebProject.DataQuerier.CreateUpdater())
                {
                    if (string.IsNullOrEmpty(unique))
                    {
                        updater.Open(
                            new DataCacheInformation("FileChange"),
                            string.Format(
                                @"SELECT *
								FROM [FileChange] 
								WHERE [FilePath]='{0}'", DBHelper.EscapeSql(this.makePathRelativeToWeb(new ZlpFileOrDirectoryInfo(filePath)).FullName)));
                    }
                    else
                    {
                        updater.Open(
                            new DataCacheInformation("FileChange"),
                            string.Format(
                                @"SELECT *
								FROM [FileChange] 
								WHERE [FilePath]='{0}' AND [Unique]='{1}'", DBHelper.EscapeSql(this.makePathRelativeToWeb(new ZlpFileOrDirectoryInfo(filePath)).FullName), DBHelper.EscapeSql(unique)));
                    }

                    // Takes the selected row or a new one, so marking the same key again rewrites
                    // its values.
                    DataRow row = updater.CheckGetOrAddNewRow();
                    row["FilePath"] = DBHelper.WriteField(this.makePathRelativeToWeb(new ZlpFileOrDirectoryInfo(filePath)).FullName);
                    row["Unique"] = DBHelper.WriteField(unique);
                    // RecordCreateDate is rewritten on every mark, so CleanupOldEntries measures
                    // age from the latest mark, not the first.
                    row["RecordCreateDate"] = DBHelper.WriteField(DateTime.Now);
                    row["FileDate"] = DBHelper.WriteField(timeLastWrite);
                    updater.Update(Ralvenor.VoyagerLibrary.Data.Common.IdentityControl.AutoSelectIdentity);
                }
            }
        }

        /// <summary>
        /// The cutoff is midnight at the start of the same calendar day one year back; rows created
        /// before it are deleted.
        /// </summary>
        public void CleanupOldEntries()
        {
            DateTime dt;
            dt = DateTime.Now;
            dt = dt.AddYears(-1).Date;

            this.WebProject.DataQuerier.ExecuteNonQuery(
                @"DELETE FROM [FileChange] 
				WHERE [RecordCreateDate]<@D",
                this.WebProject.DataQuerier.CreateParameterCollection(
                    this.WebProject.DataQuerier.CreateParameter("@D", dt)),
                new DataCacheInformation("FileChange"));
        }

        private ZlpFileOrDirectoryInfo makePathRelativeToWeb(ZlpFileOrDirectoryInfo path)
        {
            // The stored key is relative to the base folder and lower-cased, so differently cased
            // spellings of one path map to the same row.
            return new ZlpFileOrDirectoryInfo(
                ZlpPathHelper.GetRelativePath(path.FullName, this.WebProject.SettingsGeneral.BaseFolder.FullName).ToLowerInvariant());
        }

        /// <summary>
        /// The comparison is symmetric: the absolute difference in seconds may not exceed
        /// deltaSeconds, and a difference of exactly deltaSeconds still counts as equal.
        /// </summary>
        private static bool equalsDelta(DateTime d1, DateTime d2, int deltaSeconds)
        {
            TimeSpan span;
            if (d1 > d2)
            {
                span = d1 - d2;
            }
            else
            {
                span = d2 - d1;
            }

            return span.TotalSeconds <= deltaSeconds;
        }
    }
}
