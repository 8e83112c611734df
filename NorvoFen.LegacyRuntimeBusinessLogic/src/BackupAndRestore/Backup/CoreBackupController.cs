/*
 * Builds a project backup by feeding files to a BackupTargetWriterBase and returns the path its
 * Finish call produces. CreateBackup first prepares the database: it closes Access pools and
 * VistaDB, and it exports SQL Server to a temporary VistaDB file. It then adds the project root
 * and web folder, and the parts selected by the CoreBackupInformation flags, before finishing and
 * optionally publishing online. doCollectFiles maps each file to an archive-relative path and
 * hands it to the writer. Temporary files and folders are gathered in lists and deleted at the
 * end. The reload flag and Access connections are put back however the backup ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;
using ZetaLongPaths.Native;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.Data.VistaDB;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LicensingV12;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup.Targets;
using NorvoFen.LegacyRuntimeBusinessLogic.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup
{
    public sealed class CoreBackupController
    {
        private readonly IBackupEnvironment _backupEnvironment;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly BackupTargetWriterBase _targetWriter;
        private readonly WebProject _webProject;

        public CoreBackupController(WebProject webProject, IBackupEnvironment backupEnvironment,
            IRuntimeBusinessLogicHost host, BackupTargetWriterBase targetWriter)
        {
            _webProject = webProject;
            _backupEnvironment = backupEnvironment;
            _host = host;
            _targetWriter = targetWriter;
        }

        /// <summary>
        /// True when the license has either of the two online publishing features. CreateBackup
        /// downloads online data only when this and the DownloadOnlineData flag are both set.
        /// </summary>
        public bool canDownloadOnlineData
        {
            get
            {
                return _host.LicenseManager.HasFeature(FeatureTypes.PROFESSIONAL_SimpleOnlinePublishing) ||
                       _host.LicenseManager.HasFeature(FeatureTypes.PROFESSIONAL_OnlinePublishing);
            }
        }

        /// <summary>
        /// Cancellation is swallowed rather than rethrown, so the result is null if the backup is
        /// cancelled before Finish. Other exceptions make the writer clean up and then propagate.
        /// </summary>
        public string CreateBackup(CoreBackupInformation information)
        {
            // Saved before reload is switched off, so both finally blocks can restore the caller's
            // setting.
            var keepReload = _backupEnvironment != null && _backupEnvironment.ReloadWebProjectOnFolderPathChange;
            string backupFilePath = null;

            // The pauser receives the negated DisableDbScaveningPauser flag and is disposed only
            // after the temporary files are deleted.
            using (new DBCacheScavengingPauser(
                !information.DisableDbScaveningPauser,
                _host,
                _host.SqlCacheManager,
                _webProject,
                false
                ))
            {
                var filesToDelete = new List<string>();
                var foldersToDelete = new List<string>();

                try
                {
                    // Kept off for the whole backup; the inner finally reloads the project once,
                    // explicitly.
                    if (_backupEnvironment != null)
                        _backupEnvironment.ReloadWebProjectOnFolderPathChange = false;
                    var accessConnectionStrings = new List<SmartConnectionString>();
                    // Pooled Access connections are closed before the files are read. The
                    // connection string is remembered so the inner finally can reopen them.
                    if (_webProject.DatabaseInformation.DatabaseType == WebDatabaseType.AccessMdb)
                    {
                        var cs = _webProject.DatabaseInformation.ConnectionString;
                        ConnectionPoolGuardingAccessMdbConnection.CloseAllSimilar(cs);
                        accessConnectionStrings.Add(cs);
                    }
                    if (_webProject.DatabaseInformation.DatabaseType == WebDatabaseType.VistaDB)
                        VistaDBHelper.CloseVistaDB(_webProject.DatabaseInformation.DatabaseFilePath.FullName);

                    try
                    {
                        _targetWriter.StartBackup(information.BackupDestinationFolderPath.FullName);

                        //Project folder tree
                        if (_webProject.DatabaseInformation.DatabaseType == WebDatabaseType.SqlServer)
                        {
                            // A SQL Server database has no file to copy, so its content is
                            // exported to a temporary VistaDB file. That file is closed, added at
                            // the archive root under its own file name, and deleted in the outer
                            // finally.
                            var vistaController = new BackupDatabaseToAndFromVistaDBController(
                                _webProject.DatabaseInformation.DatabaseType,
                                _webProject.DatabaseInformation.ConnectionString);
                            var tempNewVistaBackupFile = vistaController.DoBackup(information.Progress);

                            filesToDelete.Add(tempNewVistaBackupFile); //Remember to delete later
                            VistaDBHelper.CloseVistaDB(tempNewVistaBackupFile);

                            doCollectFile(_targetWriter, new ZlpFileInfo(tempNewVistaBackupFile), information.Progress);
                        }
                        // Only the top-level files of the project root are added here, because
                        // recursion is false.
                        doCollectFiles(_targetWriter, _webProject.SettingsGeneral.TryGetProjectRoot(), false, information.Progress);
                        // The web folder's subfolders are included only when IncludeMedia is set.
                        doCollectFiles(_targetWriter, _webProject.SettingsGeneral.WebFolder, information.IncludeMedia, information.Progress);

                        // With CopyWholeProjectRootTree the root is walked again recursively, so
                        // its top-level files reach the writer a second time.
                        if (information.CopyWholeProjectRootTree)
                        {
                            // ReSharper disable LocalizableElement
                            doCollectFiles(_targetWriter, _webProject.SettingsGeneral.TryGetProjectRoot(), true, information.Progress);
                            // ReSharper restore LocalizableElement
                        }

                        //Online stuff
                        if (information.DownloadOnlineData && canDownloadOnlineData)
                        {
                            var downloadController = new DownloadOnlineDataFromServerController(_host, _webProject);
                            // Downloaded data is used only when FetchBackup returns a folder that
                            // exists. That folder is added recursively and deleted at the end.
                            // Because it lies outside BaseFolder, its entries keep the folder's
                            // full path.
                            if (downloadController.IsSuitableForDownload)
                            {
                                var tempDownloadDestinationFolder =
                                    downloadController.FetchBackup(information.Progress);
                                if (!string.IsNullOrEmpty(tempDownloadDestinationFolder) && ZlpIOHelper.DirectoryExists(tempDownloadDestinationFolder))
                                {
                                    foldersToDelete.Add(tempDownloadDestinationFolder);
                                    // ReSharper disable LocalizableElement
                                    doCollectFiles(_targetWriter, new ZlpDirectoryInfo(tempDownloadDestinationFolder), true, information.Progress);
                                    // ReSharper restore LocalizableElement
                                }
                            }
                        }

                        //Output
                        if (information.IncludeOutputFolder)
                        {
                            doCollectFiles(_targetWriter, _webProject.SettingsOutput.GetOutputBaseFolder(), true, information.Progress);
                        }

                        //Templates
                        if (information.IncludeTemplates)
                        {
                            var links = _webProject.SettingsTemplateLink.TemplateLinks;
                            if (links != null)
                            {
                                // ReSharper disable LocalizableElement
                                var rndDir = string.Format("Templates-Temp-{0}", getRndString());
                                // ReSharper restore LocalizableElement

                                var relativeTemplateLinks = new List<WebSettingsTemplateLink>();
                                // Templates under the project root keep their paths relative to
                                // BaseFolder. Any other template is stored in the archive under a
                                // random Templates-Temp folder, and a cloned link points there
                                // relatively, with the old raw folder kept in Tag. For example,
                                // rndDir Templates-Temp-123 and subfolder 456 give
                                // RawTemplateFolder ..\Templates-Temp-123\456.
                                foreach (var link in links)
                                {
                                    if (isLocalTemplate(link))
                                        doCollectFiles(_targetWriter, link.TemplateFolder, true, information.Progress);
                                    else
                                    {
                                        var newLink =
                                            (WebSettingsTemplateLink)
                                            link.Clone(_webProject, Rendering.Flavoring.StoreInformation.All);
                                        newLink.Tag = newLink.RawTemplateFolder;
                                        var uniqueTemplateFolder = ZlpPathHelper.Combine(rndDir, getRndString());
                                        // ReSharper disable LocalizableElement
                                        newLink.RawTemplateFolder = ZlpPathHelper.Combine("..\\", uniqueTemplateFolder);
                                        // ReSharper restore LocalizableElement
                                        relativeTemplateLinks.Add(newLink);
                                        doCollectFiles(_targetWriter, link.TemplateFolder, true, information.Progress, uniqueTemplateFolder);
                                    }
                                }

                                // The rewritten links are saved to the external link file inside a
                                // temp folder. That file is added at the archive root by file
                                // name, and the folder is deleted at the end.
                                if (relativeTemplateLinks.Count > 0)
                                {
                                    var templateLinkController = new WebSettingsTemplateLinkExternalFileController(_webProject);
                                    var tempBackupFolder = ZlpPathHelper.Combine(ZlpPathHelper.GetTempDirectoryPath(), getRndString());
                                    // ReSharper disable LocalizableElement
                                    var tempBackupExternalLinkFileName =
                                        ZlpPathHelper.Combine(
                                            tempBackupFolder, WebSettingsTemplateLinkExternalFileController.ExternalFileName);
                                    // ReSharper restore LocalizableElement

                                    foldersToDelete.Add(tempBackupFolder); //Remember this
                                    templateLinkController.WriteToExternalFile(relativeTemplateLinks.ToArray(),
                                                                               tempBackupExternalLinkFileName);
                                    doCollectFile(_targetWriter, new ZlpFileInfo(tempBackupExternalLinkFileName), information.Progress);
                                }
                            }
                        }

                        //Current layout
                        if (information.IncludeCurrentLayout && _webProject.SettingsLayout.ExistsLayout)
                        {
                            var layout = _webProject.SettingsLayout.Layout;
                            // Only a layout judged local has its folder copied. The local variants
                            // folder is added whenever a layout exists and IncludeCurrentLayout is
                            // set.
                            if (layout != null && LocalLayoutHelper.IsLocalLayout(_webProject, layout))
                            {
                                doCollectFiles(_targetWriter, layout.BaseFolderPath, true, information.Progress);
                            }

                            doCollectFiles(_targetWriter, _webProject.SettingsGeneral.LocalVariantsFolder, true, information.Progress);
                        }

                        // Closed again after all files have been added and before Finish runs.
                        if (_webProject.DatabaseInformation.DatabaseType == WebDatabaseType.VistaDB)
                            VistaDBHelper.CloseVistaDB(_webProject.DatabaseInformation.DatabaseFilePath.FullName);

                        //Real Backup
                        backupFilePath = _targetWriter.Finish(information.Progress);

                        // Online upload needs the caller's request, a writer that supports it, and
                        // a primary server whose protocol is not ProducerHosting. The upload
                        // happens only if Finish produced an existing file. Old online backups are
                        // pruned when the project's backup settings ask for it.
                        if (information.WantPublishToWebServer &&
                            _targetWriter.CanPublishToWebserver &&
                            _webProject.SettingsPublishing.PrimaryPublishingServer != null &&
                            _webProject.SettingsPublishing.PrimaryPublishingServer.WebPublishingProtocol !=
                            Webbing.PublishingSettings.WebPublishingProtocolType.ProducerHosting)
                        {
                            var publisher = new OnlineBackupController(_webProject, _host);

                            if (ZlpIOHelper.FileExists(backupFilePath))
                                publisher.DoOnlineBackup(information.Progress, backupFilePath);

                            if (new WebProjectBackupSettings(_webProject, _backupEnvironment).ScheduledBackupDeleteOldBackups)
                                publisher.CleanupOldOnlineBackups(information.Progress);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception e)
                    {
                        // Cancellation, whether thrown directly or recognised by CancelHelper,
                        // ends the backup quietly; any other exception goes to the outer catch.
                        if (!CancelHelper.IsOperationCanceledException(e))
                            throw;
                    }
                    finally
                    {



                        // Runs even on failure: Access connections closed earlier are reopened,
                        // the reload setting is restored, and the project is reloaded from its
                        // base folder.
                        if (_webProject.DatabaseInformation.DatabaseType == WebDatabaseType.AccessMdb)
                            foreach (var cs in accessConnectionStrings)
                                ConnectionPoolGuardingAccessMdbConnection.OpenAllSimilar(cs);


                        if (_backupEnvironment != null)
                            _backupEnvironment.ReloadWebProjectOnFolderPathChange = keepReload;
                        _webProject.Load(new ZlpFileOrDirectoryInfo(_webProject.SettingsGeneral.BaseFolder));
                    }
                }
                catch (Exception)
                {
                    // Only failures that are not cancellations reach this point, so the writer can
                    // clean up before the exception is rethrown.
                    _targetWriter.Cleanup();
                    throw;
                }
                finally
                {
                    // Restores the reload flag a second time, which also covers failures before
                    // the inner try, such as while closing Access connections.
                    if (_backupEnvironment != null)
                        _backupEnvironment.ReloadWebProjectOnFolderPathChange = keepReload;

                    // The temporary SQL Server export, the template link folder and the downloaded
                    // data are removed here whatever the outcome.
                    foreach (var t in filesToDelete)
                        ZlpSafeFileOperations.SafeDeleteFile(t);

                    foreach (var t in foldersToDelete)
                        ZlpSafeFileOperations.SafeDeleteDirectory(t);
                }
            }

            return backupFilePath;
        }

        /// <summary>
        /// Returns the absolute hash code of a new Guid string as invariant digits. These name
        /// temporary folders and archive subfolders.
        /// </summary>
        private static string getRndString()
        {
            // ReSharper disable LocalizableElement
            return
                Math.Abs(Guid.NewGuid().ToString().GetHashCode()).ToString(
                    CultureInfo.InvariantCulture);
            // ReSharper restore LocalizableElement
        }

        /// <summary>
        /// A template counts as local when its folder path starts with the project root path. The
        /// comparison ignores case and is made after trailing slashes are trimmed from the root. A
        /// null link is never local.
        /// </summary>
        private bool isLocalTemplate(WebSettingsTemplateLink templateLink)
        {
            if (templateLink == null) return false;

            var directory = _webProject.SettingsGeneral.TryGetProjectRoot().FullName.TrimEnd('\\', '/');
            return templateLink.TemplateFolder.FullName.StartsWith(directory, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Adds one file at the archive root, using only its file name as the entry path.
        /// </summary>
        private static void doCollectFile(BackupTargetWriterBase targetWriter, ZlpFileInfo filePath, Cancelable progress)
        {
            targetWriter.AddFile(filePath.FullName, filePath.Name, progress);
        }

        /// <summary>
        /// Adds each file of folderPath to the writer, optionally recursing. Without
        /// relativeFolderPath, the entry path is the folder path relative to BaseFolder: BaseFolder
        /// C:\P and file C:\P\Web\a.css give Web\a.css, while a folder outside BaseFolder keeps its
        /// full path. With relativeFolderPath, that prefix is used and extended by each subfolder
        /// name.
        /// </summary>
        private void doCollectFiles(BackupTargetWriterBase targetWriter, ZlpDirectoryInfo folderPath,
            bool recurseFolder, Cancelable progress, string relativeFolderPath = null)
        {
            // Cancellation is checked on entering each folder and after every tenth file.
            CancelHelper.CheckThrowCancel(progress);

            var counter = 0;
            foreach (var fileInfo in folderPath.GetFiles())
            {
                counter++;
                if (counter%10 == 0)
                    CancelHelper.CheckThrowCancel(progress);

                var attributes = fileInfo.Attributes;
                // The extension is stripped of dots and lower-cased, so both .LDB and .db files
                // are skipped below.
                var filename = fileInfo.Extension.Trim('.').ToLowerInvariant();

                // ReSharper disable LocalizableElement
                if (filename == "ldb" || filename == "db")
                    continue;

                // Hidden and system files are left out as well.
                if ((attributes & FileAttributes.Hidden) != 0 || (attributes & FileAttributes.System) != 0)
                    continue;
                // ReSharper restore LocalizableElement

                string root;
                string relPath;
                if (string.IsNullOrEmpty(relativeFolderPath))
                {
                    root = _webProject.SettingsGeneral.BaseFolder.FullName;

                    if (folderPath.FullName.IndexOf(root, StringComparison.InvariantCultureIgnoreCase) == 0)
                        relPath = folderPath.FullName.Substring(root.Length).Trim('\\', '/');
                    else
                        relPath = folderPath.FullName;
                }
                else relPath = relativeFolderPath;

                var filePathRelative = ZlpPathHelper.Combine(relPath, fileInfo.Name).TrimStart('/', '\\');

                targetWriter.AddFile(fileInfo.FullName, filePathRelative, progress);
            }

            if (recurseFolder)
            {
                foreach (var dir in folderPath.GetDirectories())
                {
                    string newRelative;
                    if (string.IsNullOrEmpty(relativeFolderPath))
                        newRelative = null;
                    else
                        newRelative = ZlpPathHelper.Combine(relativeFolderPath, dir.Name);

                    doCollectFiles(targetWriter, dir, true, progress, newRelative);
                }
            }
        }


        /// <summary>
        /// Uses alternativeTitle when it is non-empty, otherwise the project title, and passes the
        /// result through MakeValidFolderName.
        /// </summary>
        internal static string GetTitleForFileName(WebProject webProject, IRuntimeBusinessLogicHost host, string alternativeTitle = null)
        {
            var controller = new WebProjectCreationController(host, null);

            return controller.MakeValidFolderName(string.IsNullOrEmpty(alternativeTitle) ? webProject.SettingsGeneral.Title : alternativeTitle, false);
        }
    }
}
