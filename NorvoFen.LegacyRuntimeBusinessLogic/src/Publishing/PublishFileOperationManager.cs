/*
 * Queues publishing jobs (copy, delete, modify, backup and command) for a web project's output
 * files and replays them later. New jobs are generated from pages, assets, template media and
 * plain paths, and are held in an in-memory set until FlushJobs writes them to the
 * PublishFileOperationJob table. ProcessJob takes a loaded job and hands it to the configured
 * implementation, telling the optional notify sink first. Every public entry point checks isActive
 * first and does nothing, or returns an empty or null result, when it is false. Queries and
 * deletes flush the in-memory set beforehand so that pending jobs are included, and Dispose
 * flushes once more.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Folders;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBase.Sys;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.ModifyingInformation;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing
{
    /// <summary>
    /// Builds, stores and runs publish jobs for one WebProject and one StoreInformation. Set
    /// Implementation before calling ProcessJob, because every branch of ProcessJob calls it
    /// without a null check.
    /// </summary>
    public class PublishFileOperationManager : WebManagerBase, IDisposable
    {
        #region Fields

        /// <summary>
        /// Optional; left null by the two-argument constructor, and in that case ProcessJob drops
        /// warnings about missing local files instead of showing them.
        /// </summary>
        private readonly IRenderGui _gui;

        /// <summary>
        /// Jobs added since the last flush. The collection is passed where a
        /// HashSet&lt;PublishFileOperationJobInfo&gt; is expected, so UnionWith merges entries that
        /// the job type's equality treats as equal.
        /// </summary>
        private readonly PublishFileOperationJobInfoCollection _infosToFlushToDB = new PublishFileOperationJobInfoCollection();
        /// <summary>
        /// Drives isActive and every output path computed here. It holds the result of Clone, not
        /// the caller's instance.
        /// </summary>
        private readonly StoreInformation _storeInformation;
        /// <summary>
        /// Receives the real copy, delete, command, backup and modify calls from ProcessJob, and
        /// decides whether asset copies run at all through WantPublishAssets.
        /// </summary>
        private IPublishFileOperationImplementation _implementation;
        private bool _isDisposed;
        /// <summary>
        /// Optional observer. When set, it is told about each job just before the implementation
        /// acts on it.
        /// </summary>
        private IPublishFileOperationManagerNotifySink _notifySink;

        #endregion

        #region Constructors

        /// <summary>
        /// Use this form when no GUI is available. Missing-file warnings are then not shown
        /// anywhere.
        /// </summary>
        public PublishFileOperationManager(WebProject webProject, StoreInformation storeInformation)
            : base(webProject)
        {
            _storeInformation = storeInformation.Clone();
        }

        public PublishFileOperationManager(WebProject webProject, IRenderGui gui, StoreInformation storeInformation)
            : base(webProject)
        {
            _gui = gui;
            _storeInformation = storeInformation.Clone();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gate for every public operation: true only when the project is writable and the stored
        /// OutputFlavor has the OutputFlavor.OutputFlavor bit set. When it is false, jobs are
        /// neither queued, flushed, queried nor run.
        /// </summary>
        private bool isActive
        {
            get
            {
                return !WebProject.IsReadOnly
                       && ((_storeInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0);
            }
        }

        /// <summary>
        /// Write-only, because the manager only ever calls into the implementation and never hands
        /// it back out.
        /// </summary>
        public IPublishFileOperationImplementation Implementation
        {
            set { _implementation = value; }
        }

        public IPublishFileOperationManagerNotifySink NotifySink
        {
            set { _notifySink = value; }
        }

        #endregion

        #region Implements IDisposable

        /// <summary>
        /// Explicit interface implementation, so callers must go through IDisposable (for example
        /// with a using block) to trigger the final flush.
        /// </summary>
        void IDisposable.Dispose()
        {
            doDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only marks the instance as disposed and writes nothing. Pending jobs that were never
        /// flushed before finalization are lost.
        /// </summary>
        ~PublishFileOperationManager()
        {
            _isDisposed = true;
        }

        /// <summary>
        /// Runs once from Dispose. Pending jobs held only in memory are written to the database
        /// here; the finalizer does not write them, because the database objects it uses may
        /// already be gone.
        /// </summary>
        private void doDispose()
        {
            if (_isDisposed == false)
            {
                _isDisposed = true;
                FlushJobs();
            }
        }

        #endregion

        #region Do publish job

        /// <summary>
        /// Runs one job, usually one loaded by GetAllDirtyJobs. Jobs arriving while the manager is
        /// inactive, and null jobs, are only logged, so a caller cannot tell a skipped job from a
        /// processed one.
        /// </summary>
        public void ProcessJob(PublishFileOperationJobInfo job)
        {
            if (isActive && job != null)
            {
                // Page jobs tell the URL rewriting controller that the page was published. This
                // happens for every operation type and before the operation runs.
                if (job.OriginalType == FileOperationOriginalType.Page)
                {
                    UrlRewritingPageChangeController pageURlChangeController
                        = new UrlRewritingPageChangeController(WebProject);

                    pageURlChangeController.NotifyPagePublished(job.OriginalID);
                }

                switch (job.OperationType)
                {
                    case PublishFileOperationType.Copy:
                    {
                        // Asset jobs are copied only if the implementation accepts assets.
                        // Non-asset jobs, such as pages and template files, are always copied.
                        if (job.IsPublishingAsset == false
                            || _implementation.WantPublishAssets == true)
                        {
                            if (_notifySink != null)
                                _notifySink.OnProcessCopy(job);

                            // The path may name a file or a directory; both are wrapped in a
                            // ZlpFileInfo for the implementation.
                            if (ZlpIOHelper.FileExists(job.AbsolutePath) || ZlpIOHelper.DirectoryExists(job.AbsolutePath))
                                _implementation.DoCopyFile(new ZlpFileInfo(job.AbsolutePath));
                            else
                            {
                                string message = string.Format(Resources.Str_PublishFileOperationManager_LocalFileWasNotFound, job.AbsolutePath);
                                // A missing source does not throw. The job counts as handled, and
                                // the warning only reaches a GUI if one was supplied.
                                if (_gui != null)
                                    _gui.LogWarning(message);
                            }
                        }
                        else
                        {
                            LogCentral.Current.LogInfo(string.Format("Not publishing job '{0}', because either job doesn't want, or FTP settings turned assets off.", job));
                        }
                    }
                        break;
                    // Unlike Copy, Delete does not check that the local path exists before calling
                    // the implementation.
                    case PublishFileOperationType.Delete:
                        {
                            if (_notifySink != null)
                                _notifySink.OnProcessDelete(job);
                            _implementation.DoDeleteFile(new ZlpFileInfo(job.AbsolutePath));
                        }
                        break;
                    // For command jobs RelativePath carries the command text itself, as set by
                    // GenerateTodoJobExecuteFtpCommand, not a path.
                    case PublishFileOperationType.Command:
                        {
                            if (_notifySink != null)
                                _notifySink.OnProcessExecuteCommand(job.RelativePath);
                            _implementation.DoExecuteCommand(job.RelativePath);
                        }
                        break;
                    case PublishFileOperationType.Backup:
                        {
                            if (_notifySink != null)
                                _notifySink.OnProcessBackup(job);
                            doBackup(job);
                        }
                        break;
                       case PublishFileOperationType.Modify:
                        {
                            if (_notifySink != null)
                                _notifySink.OnProcessModify(job);
                            doModify(job);
                        }
                        break;
                    default:
                        // Any operation type not listed above stops processing with an exception,
                        // after the URL rewriting notice for page jobs has already been sent.
                        throw new ArgumentException(string.Format("Unknown job operation type '{0}'.", job.OperationType));
                }
            }
            else
            {
                LogCentral.Current.LogInfo(string.Format("NOT processing job '{0}' because it is NULL or inactive.", (job == null ? "NULL" : job.UserReadableName)));
            }
        }

        private void doBackup(PublishFileOperationJobInfo job)
        {
            _implementation.DoBackupFile(job.RelativePath);
        }

        /// <summary>
        /// The factory builds the modify description from the job's DynamicSettings together with
        /// the job itself, and the implementation applies it.
        /// </summary>
        private void doModify(PublishFileOperationJobInfo job)
        {
            ModifyServerFileInformationBase modifyInformation = ModifyServerFileInformationFactory.Construct(job.DynamicSettings, job);

            _implementation.DoModify(modifyInformation);
        }

        #endregion

        #region Tools

        /// <summary>
        /// Returns every stored job, oldest Date first and ID as the tie-breaker. Command jobs
        /// queued with atTheVeryEnd carry a Date about 1000 days ahead, so they come after
        /// everything else.
        /// </summary>
        public PublishFileOperationJobInfoCollection GetAllDirtyJobs()
        {
            if (isActive)
            {
                // Flushing first writes pending in-memory jobs to the table so the query sees
                // them.
                FlushJobs();

                PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

                // Each query and delete names the PublishFileOperationJob cache entry, so the data
                // layer can connect cached results with changes to that table.
                DataTable table = WebProject.DataQuerier.ExecuteTable(
                                              @"SELECT * 
					FROM [PublishFileOperationJob]
					ORDER BY [Date] ASC, [ID] ASC",
                                              new DataCacheInformation(new[] { "PublishFileOperationJob" })
                    );

                // A null table gives an empty collection, the same result as an inactive manager.
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        PublishFileOperationJobInfo info
                            = new PublishFileOperationJobInfo(WebProject);

                        info.Load(row);

                        result.Add(info);
                    }
                }

                return result;
            }
            else
            {
                return new PublishFileOperationJobInfoCollection();
            }
        }

        /// <summary>
        /// Filters by one operation type and, optionally, by any of the given original types. The
        /// result is ordered by ID only, not by Date.
        /// </summary>
        public PublishFileOperationJobInfoCollection GetAllDirtyJobs(PublishFileOperationType operationType, params FileOperationOriginalType[] originalTypes)
        {
            if (isActive)
            {
                FlushJobs();

                string originalTypesSql = string.Empty;
                // With two types, for example Page and FileAsset, the loop builds
                // "[OriginalType]=a OR [OriginalType]=b", which becomes " AND ( ... ) ". With no
                // types the filter is left out and every original type matches.
                if (originalTypes.Length > 0)
                {
                    foreach (FileOperationOriginalType originalType in originalTypes)
                    {
                        if (String.IsNullOrEmpty(originalTypesSql) == false)
                            originalTypesSql += " OR ";

                        originalTypesSql += String.Format("[OriginalType]={0}", (int)originalType);
                    }
                    originalTypesSql = string.Format(" AND ( {0} ) ", originalTypesSql);
                }

                string sql = string.Format(@"SELECT * 
						FROM [PublishFileOperationJob]
						WHERE [Type]={0}
						{1}
						ORDER BY [ID]", (int)operationType, originalTypesSql);

                PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();
                DataTable table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation(new[] { "PublishFileOperationJob" }));

                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(WebProject);

                        info.Load(row);

                        result.Add(info);
                    }
                }

                return result;
            }
            else
            {
                return new PublishFileOperationJobInfoCollection();
            }
        }

        /// <summary>
        /// Flushes before deleting, so pending jobs are written and then removed with everything
        /// else. Afterwards both the table and the in-memory set are empty.
        /// </summary>
        public void DeleteAll()
        {
            if (isActive)
            {
                FlushJobs();

                WebProject.DataQuerier.ExecuteNonQuery(
                                @"DELETE 
					FROM [PublishFileOperationJob]", new DataCacheInformation(new[] { "PublishFileOperationJob" }));
            }
        }

        /// <summary>
        /// Writes pending jobs in two passes. The first removes older rows that a job replaces, the
        /// second inserts all pending jobs. Does nothing when inactive or when nothing is pending.
        /// </summary>
        public void FlushJobs()
        {
            if (isActive && _infosToFlushToDB.Count > 0)
            {
                #region Prevent old job duplicates in the DB

                // Loads the whole table so matching older rows can be found with DataTable.Select
                // instead of one query per job.
                using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
                {
                    updater.Open(new DataCacheInformation(new[] { "PublishFileOperationJob" }),
                                 @"SELECT * 
						FROM [PublishFileOperationJob]");

                    if (updater.Table.Rows.Count > 0)
                    {
                        bool dirty = false;

                        foreach (PublishFileOperationJobInfo info in this._infosToFlushToDB)
                        {
                            // Jobs that forbid duplicates replace any stored row with the same
                            // Type and a Path equal to their RelativePath. Jobs that allow
                            // duplicates, such as commands, leave older rows in place.
                            if (info.AllowDuplicatesInDB == false)
                            {
                                // RelativePath is escaped because it is placed inside a quoted
                                // DataTable filter expression.
                                string selection = string.Format("[Type]={0} AND [Path]='{1}'",
                                                                 (int)info.OperationType,
                                                                 DBHelper.EscapeSql(
                                                                     info.RelativePath)
                                    );
                                DataRow[] rows = updater.Table.Select(selection);

                                if (rows.Length > 0)
                                {
                                    foreach (DataRow row in rows)
                                    {
                                        dirty = true;
                                        row.Delete();
                                    }
                                }
                            }
                        }

                        // Update runs only when at least one row was marked deleted.
                        if (dirty)
                            updater.Update(IdentityControl.Ignore);
                    }
                }

                #endregion

                #region Add new job rows

                // SELECT TOP 1 gives the updater the table's schema for AddNewRow without loading
                // every row a second time.
                using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
                {
                    updater.Open(new DataCacheInformation(new[] { "PublishFileOperationJob" }),
                                 @"SELECT TOP 1 * 
						FROM [PublishFileOperationJob] ");
                    foreach (PublishFileOperationJobInfo info in this._infosToFlushToDB)
                    {
                        DataRow row = updater.AddNewRow();
                        info.Store(row);
                    }
                    // The pending set is cleared before Update runs. If Update throws, these jobs
                    // are gone from memory and a later flush will not write them again.
                    _infosToFlushToDB.Clear();
                    updater.Update(IdentityControl.Ignore);
                }

                #endregion
            }
        }

        /// <summary>
        /// Makes one copy job per template link for a page, using the page's output file for that
        /// link's template project. Returns an empty set for a null page, an empty page or a
        /// project folder.
        /// </summary>
        private PublishFileOperationJobInfoCollection GenerateTodoJobCopyPage(WebPage item)
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

            if (isActive && item != null && item.IsEmpty == false && item.IsProjectFolder == false)
            {
                WebSettingsTemplateLink[] tls = WebProject.SettingsTemplateLink.TemplateLinks;
                if (tls != null)
                {
                    foreach (WebSettingsTemplateLink tl in tls)
                    {
                        // The output path is computed with a new StoreInformation built from the
                        // stored one, but with OutputFlavor forced to OutputFlavor.OutputFlavor.
                        ZlpFileInfo absolutePageOutputFilePath = WebProject.PageManager.GetAbsolutePageOutputFilePath(
                            item, tl.GetTemplateProject(),
                            new StoreInformation(this._storeInformation) { OutputFlavor = OutputFlavor.OutputFlavor });
                        // The flag argument is false for pages and template files and true for
                        // file, image and folder assets. ProcessJob uses IsPublishingAsset for the
                        // same distinction.
                        PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(WebProject, item.ID,
                                                                                           FileOperationOriginalType.
                                                                                               Page,
                                                                                           false,
                                                                                           item.GetUserReadableName()
                                                                                           );
                        info.ProjectFolderID = item.ProjectFolderID;

                        result.UnionWith(generateTodoJobCopy(absolutePageOutputFilePath, info));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null rather than an empty set when inactive. AddTodoJobs accepts null, so
        /// callers that queue the result need no extra check.
        /// </summary>
        private PublishFileOperationJobInfoCollection GenerateTodoJobCopy(ZlpFileInfo filePath)
        {
            if (isActive)
            {
                PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(WebProject);
                // A plain path has no item ID, so the negated hash of its full path is used: a
                // hash of 12345 gives -12345. Because arithmetic is unchecked by default, a hash
                // of int.MinValue stays int.MinValue.
                info.OriginalID = -filePath.FullName.GetHashCode();
                info.OriginalType = FileOperationOriginalType.PlainFileOperation;
                return generateTodoJobCopy(filePath, info);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Public builder that only returns the job and does not queue it. The caller decides
        /// whether to pass it on to be stored.
        /// </summary>
        public PublishFileOperationJobInfoCollection GenerateTodoJobModify(ZlpFileInfo filePath)
        {
            if (isActive)
            {
                PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(WebProject);
                info.OriginalID = -filePath.FullName.GetHashCode();
                info.OriginalType = FileOperationOriginalType.PlainFileOperation;
                return generateTodoJobModify(filePath, info);
            }
            else
            {
                return null;
            }           
        }
        
        private PublishFileOperationJobInfoCollection GenerateTodoJobDelete(ZlpFileInfo filePath)
        {
            if (isActive)
            {
                PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(WebProject);
                info.OriginalID = -filePath.FullName.GetHashCode();
                info.OriginalType = FileOperationOriginalType.PlainFileOperation;
                return GenerateTodoJobDelete(filePath, info);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns an empty set, not null, when inactive, unlike the other plain-path builders.
        /// </summary>
        private PublishFileOperationJobInfoCollection GenerateTodoJobExecuteFtpCommand(string ftpCommand, bool atTheVeryEnd)
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();
            if (isActive)
            {
                PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(WebProject);
                // The Date controls order in GetAllDirtyJobs. With atTheVeryEnd, a command queued
                // now is dated about 1000 days ahead, so it sorts after any job queued normally in
                // between.
                info.Date = atTheVeryEnd == false ? DateTime.Now : DateTime.Now.AddDays(1000);
                info.OriginalID = -ftpCommand.GetHashCode();
                info.RelativePath = ftpCommand;
                info.OriginalType = FileOperationOriginalType.PlainFileOperation;
                info.OperationType = PublishFileOperationType.Command;
                info.IsPublishingAsset = false;
                // Duplicates are allowed so the same command can be queued again without FlushJobs
                // deleting the earlier row.
                info.AllowDuplicatesInDB = true;
                result.Add(info);
            }

            return result;
        }

        /// <summary>
        /// Completes the caller's job object in place, setting the path, the Copy type and the
        /// no-duplicates rule, and returns it in a new set. Callers must pass a fresh object for
        /// each path.
        /// </summary>
        private PublishFileOperationJobInfoCollection generateTodoJobCopy(ZlpFileInfo filePath, PublishFileOperationJobInfo info)
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

            if (isActive)
            {
                info.AbsolutePath = filePath.FullName;
                info.OperationType = PublishFileOperationType.Copy;
                info.AllowDuplicatesInDB = false;
                
                result.Add(info);
            }

            return result;
        }
        
        /// <summary>
        /// Same in-place completion as generateTodoJobCopy, but for a Modify job.
        /// </summary>
        private PublishFileOperationJobInfoCollection generateTodoJobModify(ZlpFileInfo filePath, PublishFileOperationJobInfo info)
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

            if (isActive)
            {
                info.AbsolutePath = filePath.FullName;
                info.OperationType = PublishFileOperationType.Modify;
                info.AllowDuplicatesInDB = false;

                result.Add(info);
            }

            return result;
        }

        /// <summary>
        /// Same in-place completion as generateTodoJobCopy, but for a Delete job.
        /// </summary>
        private PublishFileOperationJobInfoCollection GenerateTodoJobDelete(ZlpFileInfo filePath, PublishFileOperationJobInfo info)
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

            if (isActive)
            {
                info.AbsolutePath = filePath.FullName;
                info.OperationType = PublishFileOperationType.Delete;
                info.AllowDuplicatesInDB = false;

                result.Add(info);
            }

            return result;
        }

        /// <summary>
        /// Gathers copy jobs for every file asset the asset manager returns. A null list gives an
        /// empty set.
        /// </summary>
        private IEnumerable<PublishFileOperationJobInfo> GenerateTodoJobCopyAllFileAssets()
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

            if (isActive)
            {
                IEnumerable<WebFileAsset> list = WebProject.AssetManager.GetAllFileAssets();

                if (list != null)
                {
                    foreach (WebFileAsset item in list)
                    {
                        result.UnionWith(GenerateTodoJobCopyFileAsset(item));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gathers copy jobs for every image asset, including the thumbnails of each.
        /// </summary>
        private IEnumerable<PublishFileOperationJobInfo> GenerateTodoJobCopyAllImageAssets()
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

            if (isActive)
            {
                IEnumerable<WebImageAsset> list = WebProject.AssetManager.GetAllImageAssets();

                if (list != null)
                {
                    foreach (WebImageAsset item in list)
                    {
                        result.UnionWith(generateTodoJobCopyImageAsset(item));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A folder asset can map to several dynamic source paths, and each path becomes its own
        /// copy job.
        /// </summary>
        private IEnumerable<PublishFileOperationJobInfo> GenerateTodoJobCopyAllFolderAssets()
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

            if (isActive)
            {
                WebFolderAssetCollection list = WebProject.AssetManager.GetAllFolderAssets();

                if (list != null)
                {
                    foreach (WebFolderAsset item in list)
                    {
                        IEnumerable<string> sourcePaths = WebProject.AssetManager.GetAllDynamicFolderPaths(item);
                        if (sourcePaths != null)
                        {
                            foreach (string sourcePath in sourcePaths)
                            {
                                result.UnionWith(GenerateTodoJobCopyFolderAsset(sourcePath, item));
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Starts a recursive walk at each template link's media folder. The root level passes a
        /// null relative path, so its files land directly in the output media folder.
        /// </summary>
        private IEnumerable<PublishFileOperationJobInfo> GenerateTodoJobCopyAllTemplateAssets()
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

            if (isActive)
            {
                WebSettingsTemplateLink[] tls = WebProject.SettingsTemplateLink.TemplateLinks;
                if (tls != null)
                {
                    foreach (WebSettingsTemplateLink tl in tls)
                    {
                        doGenerateTodoJobCopyAllTemplateAssets(result, tl,
                                                         tl.GetTemplateProject().Settings.MediaFolder, null);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adds jobs for the files in folder, then recurses into subfolders. Files and folders
        /// matched by the project's extra system or hidden substrings are skipped, and a skipped
        /// folder's whole subtree is left out.
        /// </summary>
        private void doGenerateTodoJobCopyAllTemplateAssets(HashSet<PublishFileOperationJobInfo> result, WebSettingsTemplateLink templateLink, 
                                                            ZlpDirectoryInfo folder, string relativeFolderPath)
        {
            if (isActive)
            {
                ZlpFileInfo[] files = folder.GetFiles();
                foreach (ZlpFileInfo file in files)
                {
                    if (ProducerFileHelper.IsSystemOrHiddenFile(file, WebProject.AdditionalFileSubStringsToTreatAsSystemOrHidden) == false)
                    {
                        result.UnionWith(generateTodoJobCopyTemplateAsset(file.FullName, templateLink,
                                                                       relativeFolderPath));
                    }
                }

                ZlpDirectoryInfo[] subFolders = folder.GetDirectories();
                foreach (ZlpDirectoryInfo subFolder in subFolders)
                {
                    if (ProducerFileHelper.IsSystemOrHiddenFolder(subFolder, WebProject.AdditionalFolderSubStringsToTreatAsSystemOrHidden) == false)
                    {
                        // The relative path grows by one level per call. For a file at
                        // media\css\print\a.css it is null, then "css", then "css\print", and the
                        // file's job targets the output media folder plus css\print\a.css.
                        doGenerateTodoJobCopyAllTemplateAssets(result, templateLink, subFolder, 
                            string.IsNullOrEmpty(relativeFolderPath) ? 
                                subFolder.Name : ZlpPathHelper.Combine(relativeFolderPath, subFolder.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Copies every active page, clean or dirty, as returned for the stored StoreInformation.
        /// Each page adds one job per template link.
        /// </summary>
        public IEnumerable<PublishFileOperationJobInfo> GenerateTodoJobCopyAllPages()
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

            if (isActive)
            {
                IEnumerable<WebPage> list = WebProject.PageManager.GetAllPagesDeep(PageRetrieveActiveMode.OnlyActive,
                                                                                 PageRetrieveDirtyMode.DirtyAndClean,
                                                                                 this._storeInformation);

                foreach (WebPage item in list)
                {
                    result.UnionWith(GenerateTodoJobCopyPage(item));
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one job per template link, except that links with UseSharedAssetFiles get a job
        /// only when they are primary. With three links where two share assets and one of those is
        /// primary, two jobs are made.
        /// </summary>
        private IEnumerable<PublishFileOperationJobInfo> GenerateTodoJobCopyFileAsset(WebFileAsset item)
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

            if (isActive && item != null && item.IsEmpty == false)
            {
                WebSettingsTemplateLink[] tls = WebProject.SettingsTemplateLink.TemplateLinks;
                if (tls != null)
                {
                    foreach (WebSettingsTemplateLink tl in tls)
                    {
                        if (tl.UseSharedAssetFiles == false || tl.IsPrimary)
                        {
                            PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(WebProject, item.ID,
                                                                                               FileOperationOriginalType
                                                                                                   .FileAsset, true,
                                                                                               item.
                                                                                                   GetUserReadableName
                                                                                                   ());

                            ZlpFileInfo filePath
                                = new WebFileAssetController(item).GetFileAssetOutputFilePath(tl, this._storeInformation);

                            result.UnionWith(generateTodoJobCopy(filePath, info));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the same shared-asset rule for each link. Each qualifying link gets a job for
        /// the working-copy image plus one job per thumbnail path.
        /// </summary>
        private IEnumerable<PublishFileOperationJobInfo> generateTodoJobCopyImageAsset(WebImageAsset item)
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

            if (isActive && item != null && item.IsEmpty == false)
            {
                WebSettingsTemplateLink[] tls = WebProject.SettingsTemplateLink.TemplateLinks;

                foreach (WebSettingsTemplateLink tl in tls)
                {
                    if (tl.UseSharedAssetFiles == false || tl.IsPrimary)
                    {
                        PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(WebProject, item.ID,
                                                                                           FileOperationOriginalType.
                                                                                               ImageAsset, true,
                                                                                           item.GetUserReadableName());

                        ZlpFileInfo filePath = WebImageAssetFileNameController.GetImageAssetOutputFilePath(
                            item, tl, ImageFileVersion.WorkingCopy, this._storeInformation);

                        result.UnionWith(generateTodoJobCopy(filePath, info));

                        IEnumerable<ZlpFileInfo> imageAssetThumbnailFilePaths = new WebImageAssetThumbnailController(item).GetImageAssetThumbnailImageOutputFilePaths(this._storeInformation);
                        foreach (ZlpFileInfo imageAssetThumbnailFilePath in imageAssetThumbnailFilePaths)
                        {
                            // A new job object per thumbnail is required because
                            // generateTodoJobCopy writes the path into the object it receives.
                            // Reusing the object would overwrite the path of the job already
                            // added.
                            info = new PublishFileOperationJobInfo(WebProject, item.ID,
                                                                   FileOperationOriginalType.ImageAsset, true,
                                                                   item.GetUserReadableName());
                            result.UnionWith(generateTodoJobCopy(imageAssetThumbnailFilePath, info));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Maps one source path of a folder asset to its output file. The output path is the link's
        /// output base folder, then the asset's relative destination folder, then the source path
        /// relative to the asset's source folder.
        /// </summary>
        private IEnumerable<PublishFileOperationJobInfo> GenerateTodoJobCopyFolderAsset(string sourcePath, WebFolderAsset item)
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

            if (isActive)
            {
                // A non-absolute source folder gets a leading backslash before it is used as the
                // base for GetRelativePath.
                string basePath;
                if (ZlpPathHelper.IsAbsolutePath(item.EffectiveSourceFolderAbsolute.FullName))
                {
                    basePath = item.EffectiveSourceFolderAbsolute.FullName;
                }
                else
                {
                    basePath = ZlpPathHelper.SetBackSlashBegin(item.EffectiveSourceFolderAbsolute.FullName, true);
                }

                string path2 = sourcePath;
                // The relative source path is stripped of any trailing backslash, because it names
                // a file that is combined last.
                string relativeSourcePath = ZlpPathHelper.SetBackSlashEnd(ZlpPathHelper.GetRelativePath(basePath, path2), false);
                // A destination such as "assets/pics" becomes "assets\pics" and is then given a
                // leading and a trailing backslash.
                string relativeDestinationPath = ZlpPathHelper.ConvertForwardSlashsToBackSlashs(item.DestinationFolderRelative);
                relativeDestinationPath = ZlpPathHelper.SetBackSlashBegin(relativeDestinationPath, true);
                relativeDestinationPath = ZlpPathHelper.SetBackSlashEnd(relativeDestinationPath, true);

                WebSettingsTemplateLink[] tls = WebProject.SettingsTemplateLink.TemplateLinks;

                if (tls != null)
                {
                    foreach (WebSettingsTemplateLink tl in tls)
                    {
                        // Same shared-asset rule as the file and image assets: links using shared
                        // asset files only take part when primary.
                        if (tl.UseSharedAssetFiles == false || tl.IsPrimary)
                        {
                            ZlpFileInfo destinationPath
                                = new ZlpFileInfo(ZlpPathHelper.Combine(tl.GetOutputBaseFolder(this._storeInformation).FullName,
                                                                        relativeDestinationPath,
                                                                        relativeSourcePath));

                            PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(WebProject, item.ID,
                                                                                               FileOperationOriginalType.
                                                                                                   FolderAsset, true,
                                                                                               item.
                                                                                                   GetUserReadableName
                                                                                                   ());
                            result.UnionWith(generateTodoJobCopy(destinationPath, info));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Maps a template media file to the same relative location under the link's output
        /// template media folder, keeping only the file name from sourcePath.
        /// </summary>
        private IEnumerable<PublishFileOperationJobInfo> generateTodoJobCopyTemplateAsset(string sourcePath, 
            WebSettingsTemplateLink templateLink, string relativeFolderPath)
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

            if (isActive)
            {
                ZlpFileInfo destinationFilePath = new ZlpFileInfo(ZlpPathHelper.Combine(
                                                                      templateLink.GetOutputTemplateMediaFolder(this._storeInformation).FullName,
                                                                          relativeFolderPath ?? String.Empty,
                                                                          ZlpPathHelper.GetNameWithExtension(
                                                                              sourcePath)));

                // Template files carry OriginalID 0 because they have no item ID of their own.
                PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(WebProject, 0,
                                                                                   FileOperationOriginalType.Template,
                                                                                   false);
                result.UnionWith(generateTodoJobCopy(destinationFilePath, info));
            }
            return result;
        }

        /// <summary>
        /// Only builds jobs and never queues them. Passing no types returns an empty set, and types
        /// other than the five checked below add nothing.
        /// </summary>
        public IEnumerable<PublishFileOperationJobInfo> GenerateTodoJobCopyAll(params FileOperationOriginalType[] originalTypes)
        {
            PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();
            if (isActive && originalTypes.Length > 0)
            {
                List<FileOperationOriginalType> otl = new List<FileOperationOriginalType>(originalTypes);
                if (otl.Contains(FileOperationOriginalType.FileAsset))
                {
                    result.UnionWith(GenerateTodoJobCopyAllFileAssets());
                }

                if (otl.Contains(FileOperationOriginalType.ImageAsset))
                {
                    result.UnionWith(GenerateTodoJobCopyAllImageAssets());
                }

                if (otl.Contains(FileOperationOriginalType.FolderAsset))
                {
                    result.UnionWith(GenerateTodoJobCopyAllFolderAssets());
                }

                if (otl.Contains(FileOperationOriginalType.Template))
                {
                    result.UnionWith(GenerateTodoJobCopyAllTemplateAssets());
                }

                if (otl.Contains(FileOperationOriginalType.Page))
                {
                    result.UnionWith(GenerateTodoJobCopyAllPages());
                }
            }

            return result;
        }

        /// <summary>
        /// Generates and queues the jobs. They stay in memory until FlushJobs runs, which happens
        /// explicitly, via GetAllDirtyJobs or DeleteAll, or on Dispose.
        /// </summary>
        public void AddTodoJobCopyPage(WebPage item)
        {
            if (isActive)
            {
                AddTodoJobs(GenerateTodoJobCopyPage(item));
            }
        }

        public void AddTodoJobCopy(ZlpFileInfo filePath)
        {
            if (isActive)
            {
                AddTodoJobs(GenerateTodoJobCopy(filePath));
            }
        }
       

        public void AddTodoJobDelete(ZlpFileInfo filePath)
        {
            if (isActive)
            {
                AddTodoJobs(GenerateTodoJobDelete(filePath));
            }
        }

        /// <summary>
        /// Queues a command job that ProcessJob later passes to DoExecuteCommand as text.
        /// </summary>
        public void AddTodoJobExecuteFtpCommand(string ftpCommand, bool atTheVeryEnd)
        {
            if (isActive)
            {
                AddTodoJobs(GenerateTodoJobExecuteFtpCommand(ftpCommand, atTheVeryEnd));
            }
        }
    
        /// <summary>
        /// Fills in the caller's job object and queues that same object.
        /// </summary>
        public void AddTodoJobCopy(ZlpFileInfo filePath, PublishFileOperationJobInfo info)
        {
            if (isActive)
            {
                AddTodoJobs(generateTodoJobCopy(filePath, info));
            }
        }

        public void AddTodoJobDelete(ZlpFileInfo filePath, PublishFileOperationJobInfo info)
        {
            if (isActive)
            {
                AddTodoJobs(GenerateTodoJobDelete(filePath, info));
            }
        }


        /// <summary>
        /// Unlike DeleteAll it does not flush first. Pending in-memory jobs survive and are written
        /// to the emptied table at the next flush.
        /// </summary>
        public void ClearCacheAll()
        {
            if (isActive)
            {
                WebProject.DataQuerier.ExecuteNonQuery(
                                @"DELETE 
					FROM [PublishFileOperationJob]", new DataCacheInformation(new[] { "PublishFileOperationJob" }));
            }
        }
        /// <summary>
        /// Deletes stored jobs of the given original types, always keeping Backup jobs. The first
        /// parameter is separate so that at least one type is always given.
        /// </summary>
        public void ClearCache(FileOperationOriginalType originalType, params FileOperationOriginalType[] originalTypes)
        {
            if (isActive)
            {
                string originalTypesSql = string.Empty;
                List<FileOperationOriginalType> all = new List<FileOperationOriginalType>() { originalType };
                all.AddRange(originalTypes);
                // Always true, since originalType is in the list, so the OR filter is always added
                // and never every row is matched.
                if (all.Count > 0)
                {
                    foreach (FileOperationOriginalType ot in all)
                    {
                        if (String.IsNullOrEmpty(originalTypesSql) == false)
                            originalTypesSql += " OR ";

                        originalTypesSql += String.Format("[OriginalType]={0}", (int)ot);
                    }
                    originalTypesSql = string.Format(" AND ( {0} ) ", originalTypesSql);
                }

                // Backup rows are exempt from this delete, while DeleteAll and ClearCacheAll
                // remove them too.
                string sqlQuery = string.Format(@"DELETE FROM [PublishFileOperationJob] 
        				WHERE [Type]<>{0} 
		        		{1}", (int)PublishFileOperationType.Backup, originalTypesSql);

                WebProject.DataQuerier.ExecuteNonQuery(
                    sqlQuery, new DataCacheInformation(new[] { "PublishFileOperationJob" }));
            }
        }

        #endregion

        /// <summary>
        /// Raised after each batch is merged into the pending set, with the batch exactly as passed
        /// in.
        /// </summary>
        public event EventHandler<PublishJobsAddedEventArgs> PublishJobsAdded;

        /// <summary>
        /// The single place where jobs enter the pending set. Null or inactive calls are ignored,
        /// and no event is raised for them.
        /// </summary>
        internal void AddTodoJobs(PublishFileOperationJobInfoCollection infos)
        {
            if (isActive && infos != null)
            {
                // UnionWith merges jobs the set already holds, but the event below still reports
                // the whole incoming batch.
                this._infosToFlushToDB.UnionWith(infos);

                // Copying the handler to a local variable keeps a concurrent unsubscribe between
                // the null check and Invoke from causing a null reference.
                EventHandler<PublishJobsAddedEventArgs> handler = this.PublishJobsAdded;
                if (handler != null)
                {
                    handler.Invoke(this, new PublishJobsAddedEventArgs(infos));
                }
            }
        }
    }
}
