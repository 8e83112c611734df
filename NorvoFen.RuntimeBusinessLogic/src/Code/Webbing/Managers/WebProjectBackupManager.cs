/*
 * Creates and restores zip backups of a web project. CreateBackup gathers the web folder, the
 * optional output, template and layout folders, and an XML dump of each database table into one
 * archive named after the project title, then optionally uploads it over FTP.
 * CreateScheduledBackup wraps this with a due-date check and the pruning of old archives.
 * RestoreBackup closes the project, lays down the host's stationary project folder, extracts an
 * archive over it and reloads the project. Backup options are stored as strings in the project's
 * DynamicSettings and read through properties with built-in defaults, while a Cancelable callback
 * is polled throughout and a Cancel answer surfaces as CancelOperationException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Common.IO.Compression;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBase.Code.Ftp;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Data;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using Zeta.EnterpriseLibrary.Common;

using ICSharpCode.SharpZipLib.Zip;
using Zeta.EnterpriseLibrary;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers
{
    /// <summary>
    /// Operates on the WebProject handed to the base class, reading and writing its backup options
    /// in that project's settings.
    /// </summary>
    public class WebProjectBackupManager : WebEntityBase
    {
        /// <summary>
        /// Old scheduled archives are kept for this many backup periods. With the default frequency
        /// of 7 days, archives older than 28 days are deleted.
        /// </summary>
        private const int KeepOldBackupsFactor = 4;

        public WebProjectBackupManager(WebProject webProject)
            : base(webProject)
        {
        }

        /// <summary>
        /// Runs the scheduled backup only when ShouldCreateScheduledBackupNow says it is due.
        /// </summary>
        public void CreateScheduledBackup(Cancelable progress)
        {
            CreateScheduledBackup(progress, false);
        }

        /// <summary>
        /// When forced or due, this writes a backup with the stored options, prunes this project's
        /// old archives in the destination folder and records the current time. A cancel before
        /// MarkScheduledBackupCreated leaves the last-backup date unchanged, so the backup still
        /// counts as due next time.
        /// </summary>
        public void CreateScheduledBackup(Cancelable progress, bool force)
        {

            if (force || ShouldCreateScheduledBackupNow)
            {
                CreateBackup(DestinationFolderPath, ScheduledBackupIncludeMedia, ScheduledBackupIncludeTemplates,
                             ScheduledBackupIncludeOutputFolder, BackupCurrentLayoutFolder, PublishToFtp ? WebPublishingServer : null, progress);
                // CreateBackup catches CancelOperationException itself, so the callback is asked
                // again here. This turns a cancel into an exception and skips both pruning and
                // marking the backup as created.
                if (progress != null)
                {
                    if (progress(null) == CancelMode.Cancel)
                    {
                        throw new CancelOperationException();
                    }
                }

                if (ScheduledBackupDeleteOldBackups)
                {
                    // Matches the file names CreateBackup produces for this title: the prefix, the
                    // title, then any timestamp and GUID.
                    string wildCard = string.Format("Backup - {0} - *.zip", WebProject.Settings.Title);
                    // The cutoff is now minus factor times frequency in days. For example, with a
                    // frequency of 7 the cutoff is 28 days back.
                    var threshold = DateTime.Now.AddDays(-(KeepOldBackupsFactor*ScheduledBackupFrequencyDays));
                    var filePaths = DestinationFolderPath.GetFiles(wildCard);
                    foreach (var path in filePaths)
                    {
                        if (progress != null)
                        {
                            if (progress(null) == CancelMode.Cancel)
                            {
                                throw new CancelOperationException();
                            }
                        }

                        // Age is judged by the file's last write time, not by the timestamp in its
                        // name.
                        if (path.LastWriteTime < threshold)
                        {
                            SafeFileOperations.SafeDeleteFile(path.FullName);
                        }
                    }
                }
                MarkScheduledBackupCreated();
            }
        }

        /// <summary>
        /// Builds one zip archive in backupDestinationFolderPath and uploads it when
        /// publishingServer is not null. A cancel during collection, compression or upload is
        /// caught and ends the method quietly, so whatever already finished stays, for example a
        /// written zip without an upload. Afterwards the closed connection pools are reopened and
        /// the project is reloaded from its base folder.
        /// </summary>
        public void CreateBackup(DirectoryInfo backupDestinationFolderPath, bool includeMedia,
                                 bool includeTemplates, bool includeOutputFolder, bool includeCurrentLayout,
                                 WebPublishingServer publishingServer, Cancelable progress)
        {
            // The host's reload-on-folder-change flag is switched off for the whole backup. The
            // previous value is restored in both finally blocks, and the explicit Load at the end
            // does the reload instead.
            bool oldReloadValue = Host.Current.ReloadWebProjectOnFolderPathChange;
            try
            {
                Host.Current.ReloadWebProjectOnFolderPathChange = false;
                // Each connection string whose pool is closed is recorded here, so the finally
                // block reopens exactly those pools.
                var connList = new List<SmartConnectionString>();
                bool isMsAccessWeb = WebProject.IsMicrosoftAccessWebDatabase;
                var sConn = WebProject.ConnectionString;
                ConnectionPoolGuardingConnection.CloseAllSimilar(sConn);
                connList.Add(sConn);
                try
                {
                    var inf = new CompressHeterogeneousInfos();
                    // includeMedia is passed as the recurse flag. Without media, only the files
                    // directly in the web folder are collected, not its subfolders.
                    doCollectFiles(inf, WebProject.Settings.WebFolder, includeMedia, progress);
                    doCollectDatabaseContent(inf, progress);
                    if (includeOutputFolder)
                    {
                        // The output folder is always collected with all of its subfolders.
                        doCollectFiles(inf, WebProject.Settings.OutputBaseFolder, true, progress);
                    }
                    if (includeTemplates)
                    {
                        var links = WebProject.Settings.TemplateLinks;
                        if (links != null)
                        {
                            // For each template link, the template project's pool is closed and
                            // recorded, and the whole template folder is collected.
                            foreach (var link in links)
                            {
                                var tp = link.TemplateProject;
                                var connString = tp.ConnectionString;
                                ConnectionPoolGuardingConnection.CloseAllSimilar(connString);
                                connList.Add(connString);

                                doCollectFiles(inf, link.TemplateFolder, true, progress);
                            }
                        }
                    }
                    Layout layout;
                    if (includeCurrentLayout)
                    {
                        // The desktop layout folder is added only when the project has a layout
                        // set.
                        layout = WebProject.Settings.DesktopLayout;
                        if (layout != null)
                        {
                            doCollectFiles(inf, layout.BaseFolderPath, true, progress);
                        }
                    }

                    // Underscores replace colons because colons are not allowed in Windows file
                    // names. The GUID keeps names distinct for two backups made in the same
                    // second. The title sits between "Backup - " and the timestamp, which is where
                    // ExtractWebProjectNameFromZipFileName looks for it.
                    string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss");
                    string guid = Guid.NewGuid().ToString("N");
                    string outName = string.Format("Backup - {0} - {1} - {2}.zip", WebProject.Settings.Title, timestamp, guid);
                    string outPath = PathHelper.Combine(backupDestinationFolderPath.FullName, outName);

                    CompressionHelper.CompressHeterogeneousToFile(inf, progress, outPath);

                    if (publishingServer != null)
                    {
                        // The sink routes FTP events to the progress callback, so a cancel aborts
                        // the upload, and it writes the FTP log lines.
                        var ftp = new FtpEngine(new MinimalFtpEventSink(progress));
                        // The proxy is set only when the server asks for one; otherwise it is
                        // cleared explicitly.
                        if (publishingServer.UseProxy)
                        {
                            var proxy = publishingServer.Proxy;
                            ftp.Proxy = proxy;
                        }
                        else
                        {
                            ftp.Proxy = null;
                        }
                        ftp.OpenConnection(publishingServer.ServerName, publishingServer.UserName,
                                           publishingServer.Password, publishingServer.Port,
                                           publishingServer.UsePassive, publishingServer.AdditionalConfigurationSettings);

                        var fi = new FileInfo(outPath);
                        // Uploads the finished archive into the server's configured folder.
                        ftp.SendFile(fi, publishingServer.ServerFolder);
                    }
                }
                catch (CancelOperationException)
                {
                }
                finally
                {
                    // Runs after success, cancel or error alike: every pool closed above is
                    // reopened, the reload flag is restored, and the project is loaded again from
                    // its base folder.
                    foreach (var s in connList)
                    {
                        ConnectionPoolGuardingConnection.OpenAllSimilar(s);
                    }

                    Host.Current.ReloadWebProjectOnFolderPathChange = oldReloadValue;
                    WebProject.Load(new FileOrDirectoryInfo(WebProject.BaseFolder));
                }
            }
            finally
            {
                // Restores the flag again, which also covers an exception thrown before the inner
                // try began.
                Host.Current.ReloadWebProjectOnFolderPathChange = oldReloadValue;
            }
        }

        /// <summary>
        /// Writes each table returned by GetTableNames as its own archive entry, polling for a
        /// cancel before each one.
        /// </summary>
        private void doCollectDatabaseContent(CompressHeterogeneousInfos compressInfos, Cancelable progress)
        {
            var tableNames = WebProject.DataQuerier.GetTableNames();
            foreach (var name in tableNames)
            {
                pumpProgress(progress);
                doCollectDatabaseTableContent(name, compressInfos, progress);
            }
        }

        private void doCollectDatabaseTableContent(string tableName, CompressHeterogeneousInfos compressInfos, Cancelable progress)
        {
            pumpProgress(progress);
            // The name is wrapped in brackets with each "]" doubled, so table "a]b" is queried as
            // "SELECT * FROM [a]]b]". A null name becomes "[]".
            var tbl = WebProject.DataQuerier.ExecuteTable(string.Format("SELECT * FROM [{0}]", (tableName ?? string.Empty).Replace("]", "]]")));
            pumpProgress(progress);
            string xml = serializeTableToString(tbl, tableName);
            pumpProgress(progress);
            // For table Orders the entry path is "Database-Dump/database-table-Orders.xml". The
            // XML declaration is rewritten to utf-8 so it matches the UTF-8 bytes actually stored.
            compressInfos.AddBytes(Encoding.UTF8.GetBytes(changeEncoding(xml, "utf-16", "utf-8")), string.Format("Database-Dump/database-table-{0}.xml", tableName));
        }

        /// <summary>
        /// Replaces only the exact text encoding="old" with encoding="new". Null or empty input
        /// passes through, and text without that declaration comes back unchanged.
        /// </summary>
        private static string changeEncoding(string raw, string oldEncoding, string newEncoding)
        {
            if (string.IsNullOrEmpty(raw))
            {
                return raw;
            }

            return raw.Replace(string.Format("encoding=\"{0}\"", oldEncoding), string.Format("encoding=\"{0}\"", newEncoding));
        }

        /// <summary>
        /// Writes the table as indented XML inside a "data" root element, and returns null for a
        /// null table. Because StringWriter reports UTF-16, the declaration it produces says
        /// utf-16, which changeEncoding later rewrites.
        /// </summary>
        private static string serializeTableToString(DataTable table, string tableName)
        {
            if (table == null)
            {
                return null;
            }

            using (var sw = new StringWriter())
            {
                using (var xw = new XmlTextWriter(sw))
                {
                    // DataTable XML serialization needs a table name, and this also makes the
                    // written elements carry the database table's name.
                    table.TableName = tableName;
                    xw.Formatting = Formatting.Indented;
                    xw.WriteStartDocument();
                    xw.WriteStartElement("data");

                    // Through IXmlSerializable the table writes itself into the already open
                    // writer, nested in the data element rather than as a document of its own.
                    IXmlSerializable iser = table;
                    iser.WriteXml(xw);

                    xw.WriteEndElement();
                    xw.WriteEndDocument();
                    // The writers are flushed and closed before reading the string, so all
                    // buffered output is in sw.
                    xw.Flush();
                    xw.Close();
                    sw.Flush();
                    return sw.ToString();
                }
            }
        }


        /// <summary>
        /// This is the shared cancellation check: the callback is asked with null and an answer of
        /// Cancel throws. A null callback never cancels.
        /// </summary>
        private static void pumpProgress(Cancelable progress)
        {
            if (progress != null)
            {
                if (progress(null) == CancelMode.Cancel)
                {
                    throw new CancelOperationException();
                }
            }
        }

        /// <summary>
        /// Restores into the project's own base folder.
        /// </summary>
        public void RestoreBackup(FileInfo backupZipFilePath, Cancelable progress)
        {
            RestoreBackup(backupZipFilePath, null, progress);
        }
        /// <summary>
        /// Closes the project, copies the stationary project folder tree into the destination, and
        /// then extracts each zip entry over it, overwriting files with the same path. Unlike
        /// CreateBackup, this method does not catch a cancel, so it reaches the caller. The finally
        /// block still loads the project from the destination, which may then hold a partly
        /// restored tree.
        /// </summary>
        public void RestoreBackup(FileInfo backupZipFilePath, string destinationFolderPath, Cancelable progress)
        {
            // A null or empty destination means the backup is restored in place.
            if (string.IsNullOrEmpty(destinationFolderPath))
            {
                destinationFolderPath = WebProject.Settings.BaseFolder.FullName;
            }
            if (progress != null)
            {
                if (progress(null) == CancelMode.Cancel)
                {
                    throw new CancelOperationException();
                }
            }
            // The project is closed before any of its files are overwritten.
            WebProject.Close();
            try
            {
                var emptyWebFolder = Host.Current.StationaryReceiveProjectFolder;
                // CopySink polls for a cancel during the copy and leaves out hidden and system
                // items.
                ProducerFileHelper.CopyFolderTree(emptyWebFolder.FullName, destinationFolderPath, new CopySink(progress));
                string newBaseFolderPath = destinationFolderPath;
                using (var inp = File.OpenRead(backupZipFilePath.FullName))
                {
                    using (var zipStr = new ZipInputStream(inp))
                    {
                        ZipEntry ent;
                        while ((ent = zipStr.GetNextEntry()) != null)
                        {
                            if (progress != null)
                            {
                                if (progress(null) == CancelMode.Cancel)
                                {
                                    throw new CancelOperationException();
                                }
                            }
                            // Entry names are resolved against the destination folder, so names
                            // containing ".." can point outside it.
                            string outpath = PathHelper.GetAbsolutePath(ent.Name, newBaseFolderPath);
                            // Entries whose resolved path does not lie under the destination
                            // folder are skipped without notice.
                            if (!isInsideFolder(outpath, newBaseFolderPath))
                            {
                                continue;
                            }
                            string outfolder = Path.GetDirectoryName(outpath);
                            // Creates any missing parent folders for the entry before its file is
                            // written.
                            ProducerFileHelper.CheckCreateFolder(new DirectoryInfo(outfolder));

                            using (var outp = File.Create(outpath))
                            {
                                // Copies the current entry in 4096-byte chunks until Read returns
                                // 0 at the end of that entry. File.Create truncates any existing
                                // file first.
                                int size = 4096;

                                byte[] data = new byte[size];
                                while (true)
                                {
                                    size = zipStr.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        outp.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Loads the project from the destination whether or not extraction finished.
                WebProject.Load(new FileOrDirectoryInfo(destinationFolderPath));
            }
        }

        /// <summary>
        /// Both paths are made absolute, and the folder gets exactly one trailing separator, so
        /// "C:\Site" accepts "C:\Site\a.txt" but not "C:\SiteOld\a.txt". Case is ignored, and the
        /// folder path itself does not count as inside.
        /// </summary>
        private static bool isInsideFolder(string filePath, string folderPath)
        {
            string fullFolder = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) +
                                Path.DirectorySeparatorChar;
            string fullFile = Path.GetFullPath(filePath);
            return fullFile.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Recovers the project title from a name written by CreateBackup. A null or empty name, or
        /// any name not starting exactly with "Backup - ", is returned unchanged.
        /// </summary>
        public static string ExtractWebProjectNameFromZipFileName(string zipFileName)
        {
            if (string.IsNullOrEmpty(zipFileName))
            {
                return zipFileName;
            }

            if (zipFileName.IndexOf("Backup - ") != 0)
            {
                return zipFileName;
            }

            // The last " - " is taken so that a title which itself contains " - " is kept whole,
            // and the timestamp that CreateBackup writes before the GUID is cut off. For "Backup -
            // My - Site - 2020-01-01 10_00_00 - abc.zip" the result is "My - Site".
            int p = zipFileName.LastIndexOf(" - ");
            // "Backup - " is 9 characters long, so when the last " - " starts at index 9 or
            // earlier there is no title to cut and the name is returned whole. For example,
            // "Backup - x.zip" has its last " - " at index 6.
            if (p <= 0 || p <= "Backup - ".Length)
            {
                return zipFileName;
            }

            // The text between the prefix and the last " - " still ends with the timestamp. The
            // regex strips it, and text without that trailing pattern is kept as it is.
            return Regex.Replace(zipFileName.Substring("Backup - ".Length, p-"Backup - ".Length), @" - \d{4}-\d{2}-\d{2} \d{2}_\d{2}_\d{2}$", string.Empty);
        }

        /// <summary>
        /// This is the master switch for scheduled backups, and the default passed to ConvertHelper
        /// is true.
        /// </summary>
        public bool WantScheduledBackup
        {
            get
            {
                string value = WebProject.Settings.DynamicSettings["CreateBackup.WantScheduledBackup"];
                bool result = ConvertHelper.ToBoolean(value, true);
                return result;
            }
            set
            {
                WebProject.Settings.DynamicSettings["CreateBackup.WantScheduledBackup"] = value;
            }
        }


        /// <summary>
        /// The default is true: scheduled backups recurse into the web folder's subfolders.
        /// </summary>
        public bool ScheduledBackupIncludeMedia
        {
            get
            {
                string value = WebProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupIncludeMedia"];
                bool result = ConvertHelper.ToBoolean(value, true);
                return result;
            }
            set
            {
                WebProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupIncludeMedia"] = value;
            }
        }

        /// <summary>
        /// The default is false: template folders are left out of scheduled backups.
        /// </summary>
        public bool ScheduledBackupIncludeTemplates
        {
            get
            {
                string value = WebProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupIncludeTemplates"];
                bool result = ConvertHelper.ToBoolean(value, false);
                return result;
            }
            set
            {
                WebProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupIncludeTemplates"] = value;
            }
        }

        /// <summary>
        /// The default is false: the output folder is left out of scheduled backups.
        /// </summary>
        public bool ScheduledBackupIncludeOutputFolder
        {
            get
            {
                string value = WebProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupIncludeOutputFolder"];
                bool result = ConvertHelper.ToBoolean(value, false);
                return result;
            }
            set
            {
                WebProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupIncludeOutputFolder"] = value;
            }
        }

        /// <summary>
        /// Stored relative to the host's BackupFolder. An unset value falls back to BackupFolder
        /// itself, and a relative value is resolved against it. Reading this property creates the
        /// folder if it does not exist.
        /// </summary>
        public DirectoryInfo DestinationFolderPath
        {
            get
            {
                const string key = "CreateBackup.DestinationFolderPath";
                string value = WebProject.Settings.DynamicSettings[key];
                string destFolderName = ConvertHelper.ToString(value,
                                                              Host.Current.BackupFolder.FullName);

                destFolderName = PathHelper.GetAbsolutePath(destFolderName, Host.Current.BackupFolder.FullName);
                var destFolderPath = new DirectoryInfo(destFolderName);

                // create folder
                return ProducerFileHelper.CheckCreateFolder(destFolderPath);
            }
            set
            {
                const string key = "CreateBackup.DestinationFolderPath";
                // Stores the path relative to the host's BackupFolder, and value must not be null.
                string destFolderName = PathHelper.GetRelativePath(Host.Current.BackupFolder.FullName,value.FullName);
                WebProject.Settings.DynamicSettings[key] = destFolderName;
            }
        }

        /// <summary>
        /// The default is true, so scheduled backups upload to the chosen server unless this is
        /// turned off.
        /// </summary>
        public bool PublishToFtp
        {
            get
            {
                string value = WebProject.Settings.DynamicSettings["CreateBackup.PublishToFtp"];
                bool result = ConvertHelper.ToBoolean(value, true);
                return result;
            }
            set
            {
                WebProject.Settings.DynamicSettings["CreateBackup.PublishToFtp"] = value;
            }
        }

        /// <summary>
        /// Stored as a server ID. When GetPublishingServerByID finds nothing, for example when the
        /// setting is unset or 0, the primary publishing server is used. Setting null stores 0.
        /// </summary>
        public WebPublishingServer WebPublishingServer
        {
            get
            {
                string value = WebProject.Settings.DynamicSettings["CreateBackup.WebPublishingServer"];
                int id = ConvertHelper.ToInt32(value, 0);
                var publ = WebProject.Settings.GetPublishingServerByID(id);
                if (publ == null)
                {
                    publ = WebProject.Settings.PrimaryPublishingServer;
                }
                return publ;
            }
            set
            {
                WebProject.Settings.DynamicSettings["CreateBackup.WebPublishingServer"] = value == null ? 0 : value.ID;
            }
        }

        /// <summary>
        /// The default is true: the current desktop layout folder is included in scheduled backups.
        /// </summary>
        public bool BackupCurrentLayoutFolder
        {
            get
            {
                string value = WebProject.Settings.DynamicSettings["CreateBackup.BackupCurrentLayoutFolder"];
                bool result = ConvertHelper.ToBoolean(value, true);
                return result;
            }
            set
            {
                WebProject.Settings.DynamicSettings["CreateBackup.BackupCurrentLayoutFolder"] = value;
            }
        }

        /// <summary>
        /// The default is 7 days. Both the due check and the pruning cutoff use this value.
        /// </summary>
        public int ScheduledBackupFrequencyDays
        {
            get
            {
                string value = WebProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupFrequencyDays"];
                int result = ConvertHelper.ToInt32(value, 7);
                return result;
            }
            set
            {
                WebProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupFrequencyDays"] = value;
            }
        }

        /// <summary>
        /// The default is true: archives older than KeepOldBackupsFactor periods are deleted after
        /// each scheduled backup.
        /// </summary>
        public bool ScheduledBackupDeleteOldBackups
        {
            get
            {
                string value = WebProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupDeleteOldBackups"];
                bool result = ConvertHelper.ToBoolean(value, true);
                return result;
            }
            set
            {
                WebProject.Settings.DynamicSettings["CreateBackup.ScheduledBackupDeleteOldBackups"] = value;
            }
        }

        /// <summary>
        /// Kept as a string in DynamicSettings and parsed back by ConvertHelper.
        /// </summary>
        public DateTime LastScheduledBackupDate
        {
            get
            {
                const string key = "CreateBackup.LastScheduledBackupDate";
                string value = WebProject.Settings.DynamicSettings[key];
                DateTime result = ConvertHelper.ToDateTime(value);
                return result;
            }
            set
            {
                const string key = "CreateBackup.LastScheduledBackupDate";
                WebProject.Settings.DynamicSettings[key] = value;
            }
        }

        /// <summary>
        /// Records the current local time as the last scheduled backup, which starts the next
        /// period.
        /// </summary>
        public void MarkScheduledBackupCreated()
        {
            LastScheduledBackupDate = DateTime.Now;
        }

        /// <summary>
        /// A backup is due when scheduled backups are enabled and the last date plus the frequency
        /// has been reached. For example, with a last backup at 10:00 on day 1 and a frequency of
        /// 7, it is due from 10:00 on day 8.
        /// </summary>
        public bool ShouldCreateScheduledBackupNow
        {
            get
            {
                if (WantScheduledBackup)
                {
                    DateTime threshold = LastScheduledBackupDate.AddDays(ScheduledBackupFrequencyDays);
                    if (threshold <= DateTime.Now)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Lists archives of any project in the host's BackupFolder, and returns null rather than
        /// an empty array when there are none.
        /// </summary>
        public static FileInfo[] AllBackupFilePaths
        {
            get
            {
                string wildString = string.Format("Backup - *.zip");
                var list = Host.Current.BackupFolder.GetFiles(wildString);
                if (list.Length <= 0)
                {
                    return null;
                }
                return list;
            }
        }

        /// <summary>
        /// Lists this project's archives in DestinationFolderPath, which is created if missing, and
        /// returns null rather than an empty array when there are none.
        /// </summary>
        public FileInfo[] BackupFilePaths
        {
            get
            {
                string wildString = string.Format("Backup - {0} - *.zip", WebProject.Settings.Title);
                var list = DestinationFolderPath.GetFiles(wildString);
                if (list.Length <= 0)
                {
                    return null;
                }
                return list;
            }
        }

        /// <summary>
        /// Adds one archive entry for each eligible file in folderPath, and for all of its
        /// subfolders when recurseFolder is set. Files with the extensions ldb or db (in any case)
        /// are skipped, as are hidden or system files. Subfolders themselves are entered without
        /// checking their attributes.
        /// </summary>
        private void doCollectFiles(CompressHeterogeneousInfos infos, DirectoryInfo folderPath, bool recurseFolder, Cancelable progress)
        {
            if (progress != null)
            {
                if (progress(null) == CancelMode.Cancel)
                {
                    throw new CancelOperationException();
                }
            }

            // A cancel is polled once when each folder is entered and again on every 10th file,
            // for example at files 10 and 20.
            const int periodForCheckCancel = 10;
            int c = 0;
            foreach (var file in folderPath.GetFiles())
            {
                c++;
                bool tooLong = c%periodForCheckCancel == 0;

                if (tooLong)
                {
                    if (progress != null)
                    {
                        if (progress(null) == CancelMode.Cancel)
                        {
                            throw new CancelOperationException();
                        }
                    }
                }

                var att = file.Attributes;

                string ext = file.Extension.Trim('.').ToLowerInvariant();
                if (ext == "ldb" || ext == "db")
                {
                    continue;
                }

                if ((att & FileAttributes.Hidden) != 0 || (att & FileAttributes.System) != 0)
                {
                    continue;
                }

                // Files under the project base folder are stored relative to it. For example, base
                // "C:\P" and folder "C:\P\web" give "web" as the folder part. For folders outside
                // the base, the full path is used as the prefix instead.
                string startFolderPath = WebProject.Settings.BaseFolder.FullName;
                string relativeFolderPath;
                if (folderPath.FullName.IndexOf(startFolderPath) == 0)
                {
                    relativeFolderPath = folderPath.FullName.Substring(startFolderPath.Length).Trim('\\', '/');
                }
                else
                {
                    relativeFolderPath = folderPath.FullName;
                }

                // Leading separators are trimmed so that the archive entry path does not start at
                // a root.
                string relativeFilePath = PathHelper.Combine(relativeFolderPath, file.Name).TrimStart('/', '\\');

                infos.Add(new CompressHeterogeneousInfo
                              {
                                  Type = CompressHeterogeneousInfo.InfoType.File,
                                  FilePath = file.FullName,
                                  RelativeFilePath = relativeFilePath
                              });
            }

            if (recurseFolder)
            {
                foreach (var folder in folderPath.GetDirectories())
                {
                    doCollectFiles(infos, folder, recurseFolder, progress);
                }
            }
        }

        /// <summary>
        /// Each FTP callback polls for a cancel. The exception thrown from inside the upload ends
        /// it and is caught by CreateBackup.
        /// </summary>
        private class MinimalFtpEventSink : IFtpEventSink
        {
            private readonly Cancelable _progress;

            public MinimalFtpEventSink(Cancelable progress)
            {
                _progress = progress;
            }
            private void pumpProgress()
            {
                if (_progress != null)
                {
                    if (_progress(null) == CancelMode.Cancel)
                    {
                        throw new CancelOperationException();
                    }
                }
            }

            void IFtpEventSink.OnUploadProgress(FtpEngine sender, FtpEventSinkUploadProgressArgs args)
            {
                pumpProgress();
            }

            void IFtpEventSink.OnStartUpload(FtpEngine sender, FtpEventSinkStartUploadArgs args)
            {
                pumpProgress();
            }

            void IFtpEventSink.OnEndUpload(FtpEngine sender, FtpEventSinkEndUploadArgs args)
            {
                pumpProgress();
            }

            /// <summary>
            /// Each log line gets a prefix that names its direction; an unknown direction gets
            /// "[FTP-?]".
            /// </summary>
            void IFtpEventSink.OnLog(FtpEngine sender, FtpEventSinkLogArgs args)
            {
                pumpProgress();
                string prefix;
                switch (args.Direction)
                {
                    case FtpEventSinkLogArgs.DirectionType.Client:
                        prefix = "[FTP-C]";
                        break;
                    case FtpEventSinkLogArgs.DirectionType.Server:
                        prefix = "[FTP-S]";
                        break;
                    case FtpEventSinkLogArgs.DirectionType.Info:
                        prefix = "[FTP-I]";
                        break;
                    case FtpEventSinkLogArgs.DirectionType.Other:
                        prefix = "[FTP-O]";
                        break;
                    default:
                        prefix = "[FTP-?]";
                        break;
                }

                string text;
                if (string.IsNullOrEmpty(prefix))
                {
                    text = args.Message;
                }
                else
                {
                    text = prefix + " " + args.Message;
                }
                LogCentral.Current.LogInfo(text);
            }
        }

        /// <summary>
        /// Used while copying the stationary project folder. Every callback polls for a cancel, and
        /// hidden or system items are declined.
        /// </summary>
        private class CopySink : ICopyFileEventsSink2
        {
            private readonly Cancelable _progress;

            public CopySink(Cancelable progress)
            {
                _progress = progress;
            }

            private void pumpProgress()
            {
                if (_progress != null)
                {
                    if (_progress(null) == CancelMode.Cancel)
                    {
                        throw new CancelOperationException();
                    }
                }
            }

            #region ICopyFileEventsSink Members

            public void OnProgress (string sourcePath, string destinationPath, int totalBytes, int bytesCopied)
            {
                pumpProgress();
            }

            #endregion
            #region ICopyFileEventsSink2 Members

            /// <summary>
            /// Returns false for hidden or system folders so the copy leaves them out, and true
            /// otherwise.
            /// </summary>
            public bool OnProgressFolder(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath)
            {
                pumpProgress();
                FileAttributes att = sourceFolderPath.Attributes;
                if ((att & FileAttributes.Hidden) != 0 || (att & FileAttributes.System) != 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            /// <summary>
            /// Returns false for hidden or system files so the copy leaves them out, and true
            /// otherwise.
            /// </summary>
            public bool OnProgressFile(FileInfo sourceFilePath, FileInfo destinationFilePath)
            {
                pumpProgress();
                FileAttributes att = sourceFilePath.Attributes;
                if ((att & FileAttributes.Hidden) != 0 || (att & FileAttributes.System) != 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            #endregion
        }
    }
}
