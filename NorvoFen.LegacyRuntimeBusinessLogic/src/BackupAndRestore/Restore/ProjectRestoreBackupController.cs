/*
 * Restores a web project from a backup zip into a new folder under the host's projects folder,
 * then brings that project back to a usable state. RestoreBackupInformation carries the zip, the
 * wanted name, a progress object and the overwrite flag. RestoreBackupResult returns the
 * destination folder plus warnings for skipped entries. After unpacking, RestoreBackup works in a
 * fixed order: it moves a VistaDB database into SQL Server when the project file names an
 * alternative connection string, relocates external templates, refreshes layout and template data,
 * and rebuilds everything. Any exception after unpacking starts deletes the new folder and is
 * rethrown.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Downloading;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Restore
{
    public sealed class RestoreBackupInformation
    {
        public ZlpFileInfo BackupZipFilePath { get; set; }

        public string NewWebName { get; set; }

        /// <summary>
        /// Checked for cancellation before unpacking and before each zip entry. The controller's
        /// own Cancelable is used separately, and only for the layout download.
        /// </summary>
        public Cancelable Progress { get; set; }

        /// <summary>
        /// Passed to MakeValidFolderName together with the wanted name when the target folder name
        /// is chosen.
        /// </summary>
        public bool AllowOverrideExisting { get; set; }
    }

    public class RestoreBackupResult
    {
        public RestoreBackupResult()
        {
            Warnings = new System.Collections.Generic.List<string>();
        }

        public string DestinationFolderPath { get; internal set; }

        /// <summary>
        /// Skipped entries are reported here instead of failing the restore, so a restore can
        /// succeed partially. Callers need to read this list to notice that.
        /// </summary>
        public System.Collections.Generic.List<string> Warnings { get; private set; }
    }

    public sealed class ProjectRestoreBackupController
    {
        private readonly ILayoutDownloadProcessImplementer _layoutDownloadProcessImplementer;
        private readonly IBackupEnvironment _backupEnvironment;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly Cancelable _cancelable;

        public ProjectRestoreBackupController(
            ILayoutDownloadProcessImplementer layoutDownloadProcessImplementer,
            IBackupEnvironment backupEnvironment,
            IRuntimeBusinessLogicHost host,
            Cancelable cancelable)
        {
            _layoutDownloadProcessImplementer = layoutDownloadProcessImplementer;
            _backupEnvironment = backupEnvironment;
            _host = host;
            _cancelable = cancelable;
        }

        public RestoreBackupResult RestoreBackup(RestoreBackupInformation information)
        {
            #region argument checks

            if (string.IsNullOrEmpty(information.NewWebName))
            {
                throw new ArgumentNullException("information");
            }

            #endregion

            // create target destination
            WebProjectCreationController webProjectCreationController = new WebProjectCreationController(_host, null);
            // The folder name comes from MakeValidFolderName and can differ from the requested
            // NewWebName. Callers should take DestinationFolderPath from the result instead of
            // building the path themselves.
            string safeNewWebName = webProjectCreationController.MakeValidFolderName(information.NewWebName, information.AllowOverrideExisting);
            string newDestinationFolderPath = ZlpPathHelper.Combine(_host.ProjectsFolder.FullName, safeNewWebName);

            RestoreBackupResult result = new RestoreBackupResult { DestinationFolderPath = newDestinationFolderPath, };

            // This check runs before the try block, so a cancellation here leaves no folder behind
            // to delete.
            CancelHelper.CheckThrowCancel(information.Progress, null);

            try
            {
                #region unpack

                string basePath = newDestinationFolderPath;

                using (FileStream basicFileStream = File.OpenRead(information.BackupZipFilePath.FullName))
                using (var zipInputStream = new ZipInputStream(basicFileStream))
                {
                    ZipEntry zipEntry;

                    // GetNextEntry positions the stream at the next entry's data, so the reads
                    // below return only that entry's bytes. A null return ends the loop.
                    while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                    {
                        CancelHelper.CheckThrowCancel(information.Progress, null);

                        // Relative entry names resolve under the new project folder, e.g.
                        // "Data\a.txt" becomes <project folder>\Data\a.txt.
                        string destinationFilePath = ZlpPathHelper.GetAbsolutePath(zipEntry.Name, basePath);

                        // Absolute entry names are the backup's own form for folders outside the project
                        // folder; only parent-folder segments are refused.
                        if (Array.IndexOf(zipEntry.Name.Split('\\', '/'), "..") >= 0)
                        {
                            // Splitting on both separators catches "a/../b" and "a\..\b" alike. A
                            // name such as "x..y" is not a separate segment and passes.
                            string message = $"Skipping entry name '{zipEntry.Name}' because it holds a parent-folder segment.";

                            result.Warnings.Add(message);
                            LogCentral.Current.LogInfo(message);
                            continue;
                        }

                        string destinationFolderPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(destinationFilePath);

                        // An entry whose path has no folder part skips folder creation and goes
                        // straight to writing.
                        if (destinationFolderPath != null)
                        {
                            // Entries that would land in the host's application, global layout,
                            // stationary, packaging or documentation folders are skipped with a
                            // warning. Those shared folders are left as they are.
                            if (isSystemFolder(destinationFolderPath))
                            {
                                string message = string.Format(Resources.WebProjectBackupController_RestoreBackup_Warn1, destinationFolderPath);

                                result.Warnings.Add(message);
                                LogCentral.Current.LogInfo(message);
                                continue;
                            }

                            LogCentral.Current.LogInfo(
                                $"Creating folder '{destinationFolderPath}' for entry name '{zipEntry.Name}', with base folder '{basePath}' and absolute path '{destinationFilePath}'.");

                            try
                            {
                                ProducerFileHelper.CheckCreateFolder(new ZlpDirectoryInfo(destinationFolderPath));
                            }
                            catch (Win32Exception ex)
                            {
                                LogCentral.Current.LogWarn("Exception during folder creation.", ex);
                                // A failure to create the folder is tolerated only for absolute
                                // entry names, which point outside the new project. For relative
                                // names the exception is rethrown, which aborts the restore and
                                // deletes the new folder.
                                if (ZlpPathHelper.IsAbsolutePath(zipEntry.Name))
                                {
                                    result.Warnings.Add(ex.Message);
                                    continue;
                                }

                                throw;
                            }
                        }

                        // File.Create truncates any existing file at that path. The loop then
                        // copies the current entry in 4096-byte chunks until Read returns 0 at the
                        // entry's end.
                        using (var stream = File.Create(destinationFilePath))
                        {
                            int size = 4096;
                            byte[] dataArray = new byte[4096];
                            while ((size = zipInputStream.Read(dataArray, 0, dataArray.Length)) > 0)
                                stream.Write(dataArray, 0, size);
                        }
                    }
                }

                #endregion

                // restore to SQL Server instead of *.vdb4 file?
                checkRestoreSqlServerDatabaseFromVistaDB(newDestinationFolderPath);

                // we need to move some external assets
                ensureExternalTemplates(result.DestinationFolderPath);

                // ensure we run all startup sequences and hook up the events
                ensureTemplateStuffUpToDate(result.DestinationFolderPath);

                // The rebuild runs last, on its own WebProject loaded from the folder, after the
                // database, template and layout steps have finished.
                rebuildAll(result.DestinationFolderPath);
            }
            catch (Exception)
            {
                // On any failure, including a cancellation thrown during unpacking, the partially
                // restored folder is removed before the exception continues to the caller.
                ZlpSafeFileOperations.SafeDeleteDirectory(newDestinationFolderPath);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Loads the restored folder into a newly manufactured WebProject and runs a full rebuild,
        /// passing an empty array of file-operation types.
        /// </summary>
        private void rebuildAll(string destinationFolderPath)
        {
            WebProject webProject = _host.ManufactureNewWebProject(false);

            // The CheckOpen handler forces Success to true so that loading goes ahead regardless
            // of the project's open checks. Each helper below uses the same pattern.
            webProject.Events.CheckOpen.Add((sender, e) => { e.Success = true; });

            webProject.Load(new ZlpFileOrDirectoryInfo(destinationFolderPath));
            RebuildAllController controller = new RebuildAllController(_host, webProject, new FileOperationOriginalType[0]);
            controller.Run();
        }

        private void ensureExternalTemplates(string destinationFolderPath)
        {
            WebProject webProject = _host.ManufactureNewWebProject(false);

            webProject.Events.CheckOpen.Add((sender, e) => { e.Success = true; });

            webProject.Load(new ZlpFileOrDirectoryInfo(destinationFolderPath));
            WebSettingsTemplateLinkMoveController controller = new WebSettingsTemplateLinkMoveController(webProject);
            // Moves templates the backup carried locally back to their external locations, using a
            // project instance loaded only for this step.
            controller.MoveExternalTemplatesFromLocal();
        }

        private void ensureTemplateStuffUpToDate(string destinationFolderPath)
        {
            WebProject webProject = _host.ManufactureNewWebProject(false);

            webProject.Events.CheckOpen.Add((sender, e) => { e.Success = true; });

            webProject.Load(new ZlpFileOrDirectoryInfo(destinationFolderPath));

            // The finally block closes the project even when the layout or template steps throw,
            // before the exception reaches RestoreBackup's cleanup.
            try
            {
                // let's make sure that all fit together, e.g. a base layout unpacked on top of an "old" web
                if (_layoutDownloadProcessImplementer != null)
                {
                    LayoutHeaderInformation layoutHeaderInformation = new LayoutHeaderInformation();
                    layoutHeaderInformation.LoadFromFolder(webProject.SettingsLayout.LayoutFolderPath);

                    // download missing dependencies of the base layout
                    _layoutDownloadProcessImplementer.CheckDownloadLayout(webProject, layoutHeaderInformation, _cancelable);
                }

                // apply the layout of the restored web
                new LayoutController().HighLevelApplyTemplateModificationsToWebProject(_host, webProject, OverrideAllowApplyLayout.DoNotAllow);

                // trigger a single template refresh run that will update our template caches and apply the template stuff
                TemplateRefreshController templateRefreshController = new TemplateRefreshController(_host, webProject, webProject.TemplateProjectsManager);
                templateRefreshController.ApplyTemplateModificationsToWebProject(false, OverrideAllowApplyLayout.DoNotAllow);
            }
            finally
            {
                webProject.Close(false, true);
            }
        }

        /// <summary>
        /// Checks and possibly restores SQL-Server database from VistaDB.
        /// </summary>
        /// <remarks>
        /// We simply take the (first) VistaDB database and restore it into a SQL-Server instance.
        /// </remarks>
        private static void checkRestoreSqlServerDatabaseFromVistaDB(string destinationFolderPath)
        {
            // Only the first .vdb4 file and the first .zpweb file found are used. Nothing happens
            // unless the project file holds an alternative connection string.
            ZlpFileInfo[] vdb4FilePaths = ZlpIOHelper.GetFiles(destinationFolderPath, "*.vdb4");

            if (vdb4FilePaths.Length > 0)
            {
                ZlpFileInfo vdbFilePath = vdb4FilePaths[0];
                ZlpFileInfo[] zpWebFilePaths = ZlpIOHelper.GetFiles(destinationFolderPath, "*.zpweb");

                if (zpWebFilePaths.Length > 0)
                {
                    ZlpFileInfo zpwebFilePath = zpWebFilePaths[0];
                    SmartConnectionString sqlServerConnectionString = WebProjectSettingsConfigurationFile.GetAlternativeConnectionString(zpwebFilePath.FullName);

                    if (sqlServerConnectionString != null)
                    {
                        // The data goes into a newly created database, and the project file is
                        // pointed at that copy. The backup's connection string only serves as a
                        // template for server and credentials.
                        SmartConnectionString cloneSqlServerConnectionString = doRestoreSqlServerDatabaseFromVistaDB(vdbFilePath, sqlServerConnectionString);
                        WebProjectSettingsConfigurationFile.SetAlternativeConnectionString(zpwebFilePath.FullName, cloneSqlServerConnectionString);
                    }
                }
            }
        }

        // ReSharper disable once SuggestBaseTypeForParameter
        private static SmartConnectionString doRestoreSqlServerDatabaseFromVistaDB(ZlpFileInfo vdbFilePath, SmartConnectionString sqlServerConnectionString)
        {
            // Works on a copy of the connection string. The connection first opens against the
            // original catalog to issue CREATE DATABASE, and only afterwards is the copy switched
            // to the new catalog.
            SqlConnectionStringBuilder cloneSqlServerConnectionString = new SqlConnectionStringBuilder(sqlServerConnectionString.ConnectionString);
            string newDatabaseName = createDatabaseName(cloneSqlServerConnectionString.InitialCatalog);

            using (SqlConnection conn = new SqlConnection(cloneSqlServerConnectionString.ConnectionString))
            {
                conn.Open();
                // Closing brackets are doubled so that the name stays inside the bracketed
                // identifier, e.g. "a]b" becomes [a]]b].
                SqlCommand cmd = new SqlCommand(string.Format("CREATE DATABASE [{0}]", newDatabaseName.Replace("]", "]]")), conn);
                cmd.ExecuteNonQuery();
            }

            cloneSqlServerConnectionString.InitialCatalog = newDatabaseName;

            // The VistaDB file is the move source and the new SQL Server database is the target,
            // so the project data ends up in the new catalog.
            IMoveConfiguration source = ProjectMoveDatabaseHelper.MakeVistaDBMoveConfiguration(vdbFilePath.FullName);
            IMoveConfiguration target = new SqlServerMoveConfiguration().Initialize(cloneSqlServerConnectionString.ConnectionString);
            ProjectMover mover = new ProjectMover(source, target, null);
            mover.Move();

            // The original provider name is kept with the new connection string.
            return new SmartConnectionString(cloneSqlServerConnectionString.ConnectionString, sqlServerConnectionString.ProviderName);
        }

        // ReSharper disable once SuggestBaseTypeForParameter
        private static string createDatabaseName(string currentDatabaseName)
        {
            // The suffix is " - ", the local time in 19 characters, " - " and a 32-character GUID,
            // which makes 57 characters. That leaves 23 characters for the base name under the
            // 80-character limit.
            string postFix = string.Format(" - {0} - {1}", DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss"), Guid.NewGuid().ToString("N"));
            string clippedDatabaseName = currentDatabaseName;
            const int MaxDatabaseNameLength = 80; // http://technet.microsoft.com/de-de/library/ms189622.aspx : MAX_NAME = 128

            // Only the base name is shortened, never the suffix. A 40-character name becomes its
            // first 23 characters plus the 57-character suffix, exactly 80 in total.
            if (clippedDatabaseName.Length + postFix.Length > MaxDatabaseNameLength)
                clippedDatabaseName = clippedDatabaseName.Substring(0, MaxDatabaseNameLength - postFix.Length);

            return clippedDatabaseName + postFix;
        }

        private bool isSystemFolder(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                return false;
            }

            FolderStorages.FolderStorageManager folderStorageManager = _host.FolderStorageManager;

            // A case-insensitive prefix test, so each listed root folder and anything below it
            // matches.
            return
                folderPath.StartsWith(folderStorageManager.ApplicationsFolder.FullName, StringComparison.InvariantCultureIgnoreCase) ||
                folderPath.StartsWith(folderStorageManager.GlobalLayoutsFolder.FullName, StringComparison.InvariantCultureIgnoreCase) ||
                folderPath.StartsWith(folderStorageManager.StationaryFolder.FullName, StringComparison.InvariantCultureIgnoreCase) ||
                folderPath.StartsWith(folderStorageManager.PackagingFolder.FullName, StringComparison.InvariantCultureIgnoreCase) ||
                folderPath.StartsWith(folderStorageManager.DocumentationFolder.FullName, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
