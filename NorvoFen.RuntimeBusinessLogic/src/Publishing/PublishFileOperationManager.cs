/*
 * Queues, stores and runs publish file operation jobs (copy, delete, delete folder, backup,
 * modify) for one web project. The private generate helpers build job infos and stamp each with a
 * path, an operation type and a no-duplicates flag. The AddTodo methods pass these to AddTodoJobs,
 * which buffers them in memory, raises PublishJobsAdded and writes them to the
 * PublishFileOperationJob table once the buffer passes a persisted threshold; every read or delete
 * of that table calls FlushJobs first. ProcessJobAsync and ProcessCopyJobsAsync hand the transfers
 * to the implementation object, which must be set first, and they may compress images and clear
 * the dirty flag of pages. The job-handling methods first test isActive and do nothing, or return
 * an empty or null result, unless the project is writable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using MoreLinq;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.RuntimeBase.Images.Compression;
using SyvaZa.Runtime;
using SyvaZa.Runtime.Main;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Publishing.ModifyingInformation;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting;

using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Tools.Storage;

using Newtonsoft.Json.Converters;
using NorvoFen.RuntimeBase.Images;
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Publishing;

/// <summary>
/// Publishing-Manager für <see cref="PublishFileOperationJobInfo">Veröffentlichungs-Dateioperations-Auftragsinformationen</see>.
/// </summary>
public class PublishFileOperationManager : WebManagerBase, IDisposable
{
    #region fields...
    /// <summary>
    /// Renderungsbenutzerschnittstelle.
    /// </summary>
    private readonly IRenderGui? _gui;

    /// <summary>
    /// Speicherinformationen.
    /// </summary>
    private readonly StoreInformation? _storeInformation;

    /// <summary>
    /// Implementation.
    /// </summary>
    private IPublishFileOperationImplementation? _implementation;

    /// <summary>
    /// Ist dieses Objekt schon disposed worden?
    /// </summary>
    private bool _isDisposed = false;

    /// <summary>
    /// Noch in die Datenbank zu schreibende Jobinformationen.
    /// </summary>
    private readonly PublishFileOperationJobInfoCollection _infosToFlushToDB
            = new ();

    /// <summary>
    /// (Optional) Benachrichtigungsempfänger für Verarbeitungsvorgänge.
    /// </summary>
    private IPublishFileOperationManagerNotifySink? _notifySink;

    /// <summary>
    /// Fallback passed to PersistanceHelper.RestoreValue in AutoFlushEveryCount. AddTodoJobs
    /// flushes only when that value is above zero, so when nothing is persisted there is no
    /// automatic flushing.
    /// </summary>
    private const int def = 0;
    #endregion
    #region constructors/destructors...
    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="PublishFileOperationManager"/> Klasse.
    /// </summary>
    public PublishFileOperationManager(WebProject webProject,
            StoreInformation storeInformation)
        : base(webProject)
    {
        // A null argument leaves the field null through the null-conditional call, and isActive
        // then accepts any output flavor.
        _storeInformation = storeInformation?.Clone();
    }

    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="PublishFileOperationManager"/> Klasse.
    /// </summary>
    public PublishFileOperationManager(WebProject webProject,
            IRenderGui? gui,
            StoreInformation storeInformation)
        : base(webProject)
    {
        // The GUI is optional. Every use goes through "?.", so without one nothing is logged and
        // no page counters move.
        _gui = gui;
        _storeInformation = storeInformation?.Clone();
    }
    #endregion
    #region properties...
    /// <summary>
    /// Gates almost every operation. Example: a writable project whose store information lacks the
    /// Output flag gives false, so jobs are neither added, flushed nor processed. Because HasFlag
    /// is used, a flavor that combines Output with other flags still counts as active.
    /// </summary>
    private bool isActive =>
            WebProject.ReadOnlyMode == ReadOnlyMode.Writable &&
            (
                _storeInformation == null ||
                _storeInformation.OutputFlavor.HasFlag(OutputFlavor.Output)
            );

    /// <summary>
    /// Legt die Implementation fest.
    /// </summary>
    public IPublishFileOperationImplementation? Implementation
    {
        // Write-only. The Process methods and the backup and modify helpers dereference the field
        // with "!", so it must be set before any of them runs, or they throw a
        // NullReferenceException.
        set
        {
            _implementation = value;
        }
    }

    /// <summary>
    /// Legt das Benachrichtigungsempfangsobjekt fest.
    /// </summary>
    public IPublishFileOperationManagerNotifySink? NotifySink
    {
        // Optional. Every notification goes through "?.", so a null sink just skips the callbacks.
        set
        {
            _notifySink = value;
        }
    }
    #endregion
    #region methods...
    /// <summary>
    /// Explicit interface implementation, so it runs only through an IDisposable reference such as
    /// a using statement. It writes the buffered jobs once and then stops the finalizer from
    /// running.
    /// </summary>
    void IDisposable.Dispose()
    {
        doDispose();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only sets the flag. A later doDispose call then does nothing.
    /// </summary>
    ~PublishFileOperationManager()
    {
        _isDisposed = true;
    }

    /// <summary>
    /// Disposing writes any still-buffered jobs to the database; the finalizer does not, because
    /// the database objects may already be finalized. The flag makes sure this happens only once.
    /// </summary>
    private void doDispose()
    {
        if (!_isDisposed)
        {
            _isDisposed = true;
            // FlushJobs checks isActive again at this moment, so if the project became read-only
            // in the meantime, the buffer is not written.
            FlushJobs();
        }
    }

    /// <summary>
    /// Löscht alle Einträge in der Cachedatenbank.
    /// </summary>
    public static void ClearCacheAll(WebProject webProject)
    {
        // Creates a short-lived manager with StoreInformation.All just to delete every job row. It
        // adds nothing, so no buffered jobs are lost by not disposing it. The delete still depends
        // on isActive for that store information.
        new PublishFileOperationManager(webProject,
            StoreInformation.All).ClearCacheAll();
    }

    /// <summary>
    /// Verarbeitet die angegebenen Jobs asynchron. <br/>
    /// Nur <see cref="PublishFileOperationType.Copy"/>-Operationen werden derzeit unterstützt.
    /// </summary>
    /// <param name="jobs">Jobs.</param>
    /// <param name="cancellationToken">
    /// (Optional) <see cref="CancellationToken"/> zum Unterbrechen des Vorgangs.
    /// </param>
    public async Task ProcessCopyJobsAsync(
            IList<PublishFileOperationJobInfo> jobs,
            CancellationToken cancellationToken = default)
    {
        // An inactive manager returns silently: no pages are marked, no URL rewriting is notified,
        // no files are copied.
        if (!isActive)
        {
            return;
        }

        cancellationToken.ThrowIfCancellationRequested();

        // The operation types are checked before any side effect, so a list that mixes in other
        // operations changes nothing. The exception's Data lists each offending job with its type,
        // relative path and ID.
        if (jobs.Any(job => job.OperationType != PublishFileOperationType.Copy))
        {
            var sb = new StringBuilder();
            jobs.Where(job => job.OperationType != PublishFileOperationType.Copy)
                    .ForEach(job =>
                    {
                        sb.AppendLine($"Job. Operation = {job.OperationType}, rel. path = „{job.RelativePath}“, ID = {job.ID}.");
                    });
            throw new ZpRuntimeBusinessLogicException("Nur Kopier-Operationen werden unterstützt.")
            {
                Data =
                {
                    ["Unexpected jobs"] = sb.ToString(),
                },
            };
        }

        // First pass over the jobs: collect every file to send, add up their sizes and record
        // which files belong to which job. The single transfer call happens only after this pass.
        long totalSize = 0;
        var filePaths = new List<FileInfo>();
        // The GUI page count is set to the number of jobs, while IncPage is driven by the
        // implementation's per-file callback below.
        _gui?.SetPageCount(jobs.Count);
        // Maps each job to the full paths it contributed, so a failed transfer can tell which jobs
        // were sent completely. If the list contains the same job twice under the job type's
        // equality, Dictionary.Add throws.
        var jobFiles = new Dictionary<PublishFileOperationJobInfo, List<string>>();

        int index = 0;

        jobs.ForEach((job) =>
        {
            // Cancellation is checked once per job. Pages handled earlier in this loop are already
            // marked as published when the exception leaves.
            cancellationToken.ThrowIfCancellationRequested();
            index++;
            jobFiles.Add(job, new List<string>());

            _gui?.Log($"Verarbeite Job {index} von {jobs.Count}: {job.UserReadableName}");

            if (job.OriginalType == FileOperationOriginalType.Page)
            {
                // to update URL-rewriting-rules if necessary
                new UrlRewritingPageChangeController(WebProject)
                        .NotifyPagePublished(job.OriginalID);
            }

            // is it a file?
            if (File.Exists(job.AbsolutePath))
            {
                var f = new FileInfo(job.AbsolutePath);
                totalSize += f.Length;
                // The length is added before compression, so the size passed to the notify sink is
                // the original size. Example: a 500 KB image compressed to 300 KB still adds 500
                // KB to totalSize. The FileInfo returned is the same file, compressed in place.
                f = checkCompressImages(job, f, cancellationToken);
                filePaths.Add(f);
                jobFiles[job].Add(f.FullName);
            }
            else if (Directory.Exists(job.AbsolutePath))
            {
                // A folder job contributes every file below it, recursively. These files are not
                // passed through image compression.
                FileInfo[] absolutePaths = new DirectoryInfo(job.AbsolutePath)
                        .SafeGetFiles(SearchOption.AllDirectories);
                totalSize += absolutePaths.Sum(fi => fi.Length);
                filePaths.AddRange(absolutePaths);
                jobFiles[job].AddRange(absolutePaths.Select(f => f.FullName));
            }
            else
            {
                // A missing path only logs a warning and leaves this job's file list empty. In the
                // catch block below, All over an empty list is true, so such a job is counted as
                // fully sent and deleted whenever at least one file was processed.
                string msg = string.Format(Resources.LocalFileNotFound, job.AbsolutePath);
                _gui?.LogWarning(msg);
            }

            // remove dirty flag even if file does not exist (and has therefore not been rendered)
            if (job.OriginalType == FileOperationOriginalType.Page)
            {
                WebProject.PageManager.MarkPageAsPublished(job.OriginalID);
            }
        });

        try
        {
            // The sink receives the complete file list and total size before any transfer starts.
            _notifySink?.OnProcessCopyMultiple(filePaths, totalSize);
            // One call transfers all the files. The callback only advances the GUI page counter
            // and ignores the FileInfo it receives.
            await _implementation!
                    .DoCopyFilesAsync(filePaths,
                            new Action<FileInfo>(a =>
                            {
                                _gui?.IncPage();
                            }),
                            cancellationToken)
                    .ConfigureAwait(false);
        }
        catch (SendFileException sex)
        {
            // On a partial failure, a job counts as done only if every one of its paths appears in
            // AlreadyProcessedFiles; such jobs are marked published if they are pages, and then
            // deleted. Example: job A has x and y, and only x was sent, so A stays queued.
            // Contains on the string array compares exactly, so paths that differ only in case do
            // not match.
            string[]? processedFiles = sex.AlreadyProcessedFiles;

            if (processedFiles != null && processedFiles.Any())
            {
                jobFiles
                        .Where(p => p.Value.All(filePath => processedFiles.Contains(filePath)))
                        .Select(y => y.Key)
                        .ForEach(job =>
                        {
                            // remove dirty flag for pages
                            if (job.OriginalType == FileOperationOriginalType.Page)
                            {
                                WebProject.PageManager.MarkPageAsPublished(job.OriginalID);
                            }
                            job.Delete();
                        });
            }

            // Rethrows with the original stack. This method deletes job rows only on this failure
            // path.
            throw;
        }
    }

    /// <summary>
    /// Verarbeitet den angegebenen Job asynchron.
    /// </summary>
    /// <param name="job">Job.</param>
    /// <param name="cancellationToken">
    /// (Optional) <see cref="CancellationToken"/> zum Unterbrechen des Vorgangs.
    /// </param>
    public async Task ProcessJobAsync(
            PublishFileOperationJobInfo job,
            CancellationToken cancellationToken = default)
    {
        // A null job or an inactive manager is logged and skipped without throwing.
        if (!isActive || job is null)
        {
            LogAndTraceHelper.LogInfo($"NOT processing job „{(job == null! ? "NULL" : job.UserReadableName)}“ because it is NULL or inactive.");
            return;
        }

        cancellationToken.ThrowIfCancellationRequested();

        if (job.OriginalType == FileOperationOriginalType.Page)
        {
            // to update URL-rewriting-rules if necessary
            new UrlRewritingPageChangeController(WebProject).NotifyPagePublished(job.OriginalID);
        }

        // Each branch notifies the sink first and then delegates to the implementation. The page
        // is marked as published only after the switch finishes without an exception.
        switch (job.OperationType)
        {
        case PublishFileOperationType.Copy:
            _notifySink?.OnProcessCopy(job);

            // is it a file?
            if (File.Exists(job.AbsolutePath))
            {
                // A single file is compressed in place, if the job asks for it, before it is
                // copied.
                await _implementation!
                        .DoCopyFileAsync(
                                checkCompressImages(job,
                                        new FileInfo(job.AbsolutePath), cancellationToken),
                                cancellationToken)
                        .ConfigureAwait(false);
            }
            else if (Directory.Exists(job.AbsolutePath))
            {
                // A folder is copied as all files below it, recursively, with a no-op progress
                // callback and no compression.
                await _implementation!
                        .DoCopyFilesAsync(
                                new DirectoryInfo(job.AbsolutePath)
                                        .SafeGetFiles(SearchOption.AllDirectories),
                                new Action<FileInfo>(a => { }),
                                cancellationToken)
                        .ConfigureAwait(false);
            }
            else
            {
                // A missing source only logs a warning. Execution then continues to the page
                // marking below, so the page still loses its dirty flag.
                string msg = string.Format(Resources.LocalFileNotFound, job.AbsolutePath);
                _gui?.LogWarning(msg);
            }

            break;

        case PublishFileOperationType.Delete:
            _notifySink?.OnProcessDelete(job);
            // No existence check is made here. The absolute path is passed to the implementation
            // as is.
            await _implementation!
                    .DoDeleteFileAsync(new FileInfo(job.AbsolutePath),
                            cancellationToken).ConfigureAwait(false);
            break;

        case PublishFileOperationType.DeleteFolder:
            _notifySink?.OnProcessDelete(job);
            await _implementation!
                    .DoDeleteFolderAsync(new DirectoryInfo(job.AbsolutePath),
                            cancellationToken).ConfigureAwait(false);
            break;

        case PublishFileOperationType.Backup:
            _notifySink?.OnProcessBackup(job);
            // Backup uses nothing from the job except the sink notification.
            await doBackupAsync(cancellationToken).ConfigureAwait(false);
            break;

        case PublishFileOperationType.Modify:
            _notifySink?.OnProcessModify(job);
            await doModifyAsync(job, cancellationToken)
                    .ConfigureAwait(false);
            break;

        default:
            // An unknown type throws before the page is marked, so its dirty flag stays set.
            throw new ArgumentException($"Unknown job operation type „{job.OperationType}“.");
        }

        // remove dirty flag if page was published
        if (job.OriginalType == FileOperationOriginalType.Page)
        {
            WebProject.PageManager.MarkPageAsPublished(job.OriginalID);
        }
    }

    /// <summary>
    /// Compresses the file in place only when the job requests compression and
    /// ImageCompressor.CanCompress accepts the file. It returns the same FileInfo in every case, so
    /// callers can pass it on whether or not anything changed.
    /// </summary>
    private FileInfo checkCompressImages(
            PublishFileOperationJobInfo job,
            FileInfo sourceFilePath,
            CancellationToken cancellationToken)
    {
        if (job.ImageCompressionType != ImageCompressionType.None &&
                ImageCompressor.CanCompress(sourceFilePath))
        {
            LogAndTraceHelper.LogInfo($"About to compress file „{sourceFilePath}“ with compression type „{job.ImageCompressionType}“.");

            // The date info is read before compression because rewriting the file would change it.
            // It is written back only when compression actually happened.
            var dateInfos = sourceFilePath.GetDateInfos();

            var compressorInput = new ImageCompressorInput
            {
                ImageFilePaths = [sourceFilePath],
                Lossy = job.ImageCompressionType == ImageCompressionType.Lossy,
                Cancelable = _gui?.Cancelable,
                ToolsFolderPath = WebProject.Context.GlobalFolderEnvironment.FolderStorageManager
                        .ImageCompressionFolder,

                CacheFolderPath = WebProject!.Context.GlobalFolderEnvironment
                        .FolderStorageManager.DownloadedDynamicCodeBaseFolderPath
                        .CombineDirectory("ImageCompressionCache"),
                CancellationToken = cancellationToken,
                ThrowExceptions = true,
            };

            // ThrowExceptions is set on the input, and the call is not wrapped in a try block, so
            // any exception it raises leaves checkCompressImages and ends the copy for this job.
            var icr = ImageCompressor.CompressImages(compressorInput);

            if (icr.DidCompress)
            {
                LogAndTraceHelper.LogInfo($"Compressed „{sourceFilePath}“ with compression type „{job.ImageCompressionType}“ by {icr.PercentageOptimized} %.");
                sourceFilePath.SetDateInfos(dateInfos);
            }
            else
            {
                LogAndTraceHelper.LogInfo($"Did NOT compress „{sourceFilePath}“ with compression type „{job.ImageCompressionType}“.");
            }
        }

        return sourceFilePath;
    }

    private Task doBackupAsync(CancellationToken cancellationToken)
    {
        return _implementation!.DoBackupFileAsync(cancellationToken);
    }

    /// <summary>
    /// Builds the modify description from the job's dynamic settings and the job itself, then
    /// delegates to the implementation.
    /// </summary>
    private Task doModifyAsync(PublishFileOperationJobInfo job, CancellationToken cancellationToken)
    {
        var mi = ModifyServerFileInformationFactory.Construct(
            job.DynamicSettings, job);

        return _implementation!.DoModifyAsync(mi, cancellationToken);
    }

    /// <summary>
    /// Ruft alle schmutzigen Jobinformationen ab.
    /// </summary>
    /// <returns>Jobinformationen.</returns>
    public IEnumerable<PublishFileOperationJobInfo> GetAllDirtyJobs()
    {
        // An inactive manager returns an empty collection without reading the database.
        if (!isActive)
        {
            return new PublishFileOperationJobInfoCollection();
        }

        // Buffered jobs are written first, so the query also returns jobs added in this session
        // but not yet flushed.
        FlushJobs();
        var result = new PublishFileOperationJobInfoCollection();

        // Rows are ordered by Date and then by ID, so the oldest jobs come first and ties are
        // broken by ID.
        var dt =
                WebProject.DataQuerier?.ExecuteTable(@$"SELECT * 
                        FROM [PublishFileOperationJob]
                        ORDER BY [Date] ASC, [ID] ASC", new DataCacheInformation(new[] { "PublishFileOperationJob" }));
        // A null DataQuerier gives a null table, and the result stays empty.
        if (dt != null)
            foreach (DataRow dr in dt.Rows)
            {
                var item = new PublishFileOperationJobInfo(WebProject!);
                item.Load(dr);
                result.Add(item);
            }

        return result;
    }

    /// <summary>
    /// Ruft alle schmutzigen Jobinformationen mit den angegebenen
    /// <paramref name="operationType">Veröffentlichungs-Dateioperations-Auftragsinformationsarts</paramref> and <paramref name="originalTypes">Dateioperations-Ursprungsarten</paramref> ab.
    /// </summary>
    /// <param name="operationType">Die Operationsart.</param>
    /// <param name="originalTypes">Dateioperations-Ursprungsarts.</param>
    /// <returns>Jobinformationen.</returns>
    public PublishFileOperationJobInfoCollection GetAllDirtyJobs(
            PublishFileOperationType operationType,
            params FileOperationOriginalType[] originalTypes)
    {
        if (!isActive)
        {
            return new PublishFileOperationJobInfoCollection();
        }

        // Flushes first for the same reason as the parameterless overload.
        FlushJobs();
        // Builds an OR filter from the enum integer values. Example: two original types give " AND
        // ( [OriginalType]=a OR [OriginalType]=b ) ", where a and b are their integer values. An
        // empty array adds no filter, so every row of the operation type matches.
        string adv = string.Empty;

        if (originalTypes.Length != 0)
        {
            foreach (FileOperationOriginalType ot in originalTypes)
            {
                if (!string.IsNullOrEmpty(adv))
                {
                    adv += " OR ";
                }
                adv += $"[OriginalType]={(int)ot}";
            }

            adv = " AND ( " + adv + " ) ";
        }

        // Unlike the parameterless overload, rows are ordered only by ID.
        string sql = @$"SELECT * 
                        FROM [PublishFileOperationJob]
                        WHERE [Type]={(int)operationType}
                        {adv}
                        ORDER BY [ID]";

        var queryResult = WebProject.DataQuerier?.ExecuteTable(sql, new DataCacheInformation(new[] { "PublishFileOperationJob" }));
        var list = new PublishFileOperationJobInfoCollection();

        if (queryResult != null)
        {
            foreach (DataRow dr in queryResult.Rows)
            {
                var i = new PublishFileOperationJobInfo(WebProject);
                i.Load(dr);
                list.Add(i);
            }
        }

        return list;
    }

    /// <summary>
    /// Löscht alle Elemente.
    /// </summary>
    public void DeleteAll()
    {
        if (!isActive)
        {
            return;
        }

        // Flushing before the delete also removes the buffered jobs. Otherwise they would stay in
        // memory and reappear in the table on the next flush.
        FlushJobs();
        WebProject.DataQuerier?
                .ExecuteNonQuery(@"DELETE 
                    FROM [PublishFileOperationJob]",
                        new DataCacheInformation(new[] { "PublishFileOperationJob" }));
    }

    /// <summary>
    /// Leert den Zwichenspeicher und überträgt alle übrig gebliebenen Daten in die Datenbank.
    /// </summary>
    public void FlushJobs()
    {
        if (!isActive)
        {
            return;
        }

        // Each buffered job first deletes the stored rows with the same type and relative path and
        // then inserts itself. After a flush, at most one row per type and path comes from this
        // buffer, and the newer one replaces the older.
        if (_infosToFlushToDB.Count > 0)
        {
            foreach (var info in _infosToFlushToDB)
            {
                WebProject.DataQuerier?.ExecuteNonQuery(
                        $@"DELETE FROM [PublishFileOperationJob]
                        WHERE [Type] ={(int)info.OperationType}
                        AND [Path] = '{DBHelper.EscapeSql(info.RelativePath)}'", new DataCacheInformation(new[] { "PublishFileOperationJob" }));

                // A new updater is created for each job and disposed at the end of that loop
                // iteration. The SELECT TOP 1 query only opens the table so that a new row can be
                // added.
                using var dataUpdater = WebProject.DataQuerier?
                        .CreateUpdater();
                dataUpdater?.Open(
                        new DataCacheInformation(new[] { "PublishFileOperationJob" }), @$"SELECT TOP 1 *
                            FROM [PublishFileOperationJob]");
                var newRow = dataUpdater?.AddNewRow();

                // With a null DataQuerier, newRow is null and is still passed to Store.
                info.Store(newRow);
                dataUpdater?.Update(IdentityControl.On);
            }

            // The buffer is cleared only after every job is written. If an exception occurs
            // midway, all jobs stay buffered; the next flush deletes and inserts them again, and
            // the earlier delete step stops duplicate rows.
            _infosToFlushToDB.Clear();
        }
    }

    private PublishFileOperationJobInfoCollection GenerateTodoJobCopyPage(
            WebPage item)
    {
        PublishFileOperationJobInfoCollection result =
                new ();

        // Null pages, empty pages and project folders give an empty collection.
        if (isActive && item is not null &&
            !item.IsEmpty && !item.IsProjectFolder)
        {
            // The output path is resolved with a store information derived from this manager's
            // own, built with OutputFlavor.Output.
            var od = WebProject.PageManager
                    .GetAbsolutePageOutputFilePath(item,
                            WebProject.GetLayout(),
                            new StoreInformation(_storeInformation,
                                OutputFlavor.Output));
            PublishFileOperationJobInfo
                    info = new (WebProject, item.ID,
                        FileOperationOriginalType.Page, 
                        false, 
                        item.GetUserReadableName(),
                                        ImageCompressionType.None)
                    {
                        ProjectFolderID = item.ProjectFolderID
                    };

            result.UnionWith(generateTodoJobCopy(od, info));
        }

        return result;
    }

    /// <summary>
    /// Returns null, not an empty collection, when inactive; AddTodoJobs accepts null and ignores
    /// it.
    /// </summary>
    private PublishFileOperationJobInfoCollection GenerateTodoJobCopy(
            FileInfo filePath,
            ImageCompressionType? imageCompressionType)
    {
        if (!isActive)
        {
            return null;
        }

        // The OriginalID is the negated hash code of the full path. String hash codes in .NET Core
        // vary between process runs, so the same path can get a different ID in another session.
        PublishFileOperationJobInfo
                     info = new PublishFileOperationJobInfo(WebProject)
                     {
                         OriginalID = -filePath.FullName.GetHashCode(),
                         OriginalType = FileOperationOriginalType.PlainFileOperation,
                         ImageCompressionType = imageCompressionType ?? WebProject.SettingsImages.DefaultCompression,
                     };

        return generateTodoJobCopy(filePath, info);
    }

    /// <summary>
    /// Generiert modifizierungsaufgaben job.
    /// </summary>
    /// <param name="filePath">Der Dateipfad.</param>
    /// <returns>PublishFileOperationJobInfoCollection.</returns>
    public PublishFileOperationJobInfoCollection GenerateTodoJobModify(FileInfo filePath)
    {
        // The jobs are returned, not buffered. The caller has to pass them on itself, and gets
        // null when the manager is inactive.
        if (!isActive)
        {
            return null;
        }

        var info = new PublishFileOperationJobInfo(WebProject)
        {
            OriginalID = -filePath.FullName.GetHashCode(),
            OriginalType = FileOperationOriginalType.PlainFileOperation
            ,
        };

        return generateTodoJobModify(filePath, info);
    }

    /// <summary>
    /// Builds a plain delete job, with the same OriginalID scheme as the copy job, and returns null
    /// when inactive.
    /// </summary>
    private PublishFileOperationJobInfoCollection GenerateTodoJobDelete(FileInfo filePath)
    {
        if (!isActive)
        {
            return null;
        }

        var info = new PublishFileOperationJobInfo(WebProject)
        {
            OriginalID = -filePath.FullName.GetHashCode(),
            OriginalType = FileOperationOriginalType.PlainFileOperation
        };

        return GenerateTodoJobDelete(filePath, info);
    }

    /// <summary>
    /// Shared step for copy jobs. It changes the passed info instance and returns it in a new
    /// collection, or an empty collection when inactive.
    /// </summary>
    private PublishFileOperationJobInfoCollection generateTodoJobCopy(FileInfo filePath,
            PublishFileOperationJobInfo info)
    {
        var result = new PublishFileOperationJobInfoCollection();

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
    /// Same stamping step as generateTodoJobCopy, with the Modify operation.
    /// </summary>
    private PublishFileOperationJobInfoCollection generateTodoJobModify(FileInfo filePath,
            PublishFileOperationJobInfo info)
    {
        var result = new PublishFileOperationJobInfoCollection();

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
    /// Same stamping step, with the Delete operation. It overloads the one-argument variant, which
    /// builds the info itself.
    /// </summary>
    private PublishFileOperationJobInfoCollection GenerateTodoJobDelete(FileInfo filePath,
            PublishFileOperationJobInfo info)
    {
        var result = new PublishFileOperationJobInfoCollection();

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
    /// Same stamping step, with DeleteFolder, using the folder's full path.
    /// </summary>
    private PublishFileOperationJobInfoCollection GenerateTodoJobDeleteFolder(DirectoryInfo folderPath,
            PublishFileOperationJobInfo info)
    {
        var result = new PublishFileOperationJobInfoCollection();

        if (isActive)
        {
            info.AbsolutePath = folderPath.FullName;
            info.OperationType = PublishFileOperationType.DeleteFolder;
            info.AllowDuplicatesInDB = false;
            result.Add(info);
        }

        return result;
    }

    private IEnumerable<PublishFileOperationJobInfo> GenerateTodoJobCopyAllFileAssets()
    {
        PublishFileOperationJobInfoCollection
                result = new PublishFileOperationJobInfoCollection();

        if (isActive)
        {
            // Each file asset becomes one copy job at its output path. A null asset list gives an
            // empty collection.
            var list = WebProject.AssetManager.GetAllFileAssets();

            if (list != null)
                foreach (WebFileAsset webAsset in list)
                {
                    result.UnionWith(GenerateTodoJobCopyFileAsset(webAsset));
                }
        }

        return result;
    }

    private IEnumerable<PublishFileOperationJobInfo> GenerateTodoJobCopyAllImageAssets()
    {
        PublishFileOperationJobInfoCollection
                result = new PublishFileOperationJobInfoCollection();

        if (isActive)
        {
            // Each image asset can produce several jobs, one for its working copy plus one per
            // thumbnail.
            var list = WebProject.AssetManager.GetAllImageAssets();

            if (list != null)
                foreach (WebImageAsset webAsset in list)
                {
                    result.UnionWith(generateTodoJobCopyImageAsset(webAsset));
                }
        }

        return result;
    }

    /// <summary>
    /// Creates a new search context on every access, using the project's current layout and
    /// variant.
    /// </summary>
    private FolderScopeSearchContext SearchContext =>
            new (
                    WebProject.Context.GlobalFolderEnvironment,
            WebProject.Context.CachingEnvironment,
            WebProject.Context.PersistanceEnvironment,
            WebProject,
                    WebProject.GetLayout(),
                    WebProject.GetVariant(true));

    private IEnumerable<PublishFileOperationJobInfo> GenerateTodoJobCopyAllTemplateAssets()
    {
        PublishFileOperationJobInfoCollection
                result = new PublishFileOperationJobInfoCollection();

        if (isActive)
        {
            var gs = new BundleRenderJobCreationController(SearchContext);
            // Lets the bundle render controller produce the template jobs for this manager's store
            // information. The other arguments are passed as null.
            var ops = gs.GenerateJobs(null, _storeInformation, null);

            result.UnionWith(ops.CreatePublishJobs());
        }

        return result;
    }

    private IEnumerable<PublishFileOperationJobInfo> GenerateTodoJobCopyAllPages()
    {
        PublishFileOperationJobInfoCollection
                result = new ();

        if (isActive)
        {
            // Takes all active pages, including pages that are not dirty, so every active page
            // gets a copy job.
            var pages = WebProject.PageManager.GetAllPagesDeep(PageActiveMode.Active,
                    PageDirtyMode.All, _storeInformation);
            foreach (var page in pages)
            {
                result.UnionWith(GenerateTodoJobCopyPage(page));
            }
        }

        return result;
    }

    private IEnumerable<PublishFileOperationJobInfo> GenerateTodoJobCopyFileAsset(WebFileAsset item)
    {
        PublishFileOperationJobInfoCollection
                result = new ();

        if (isActive)
        {
            // Null or empty assets give an empty collection. Asset jobs are created with the
            // fourth constructor argument set to true, while page jobs pass false.
            if (item != null && !item.IsEmpty)
            {
                PublishFileOperationJobInfo info =
                        new (WebProject, 
                                item.ID,
                                FileOperationOriginalType.FileAsset, 
                                true, 
                                item.GetUserReadableName(),
                                ImageCompressionType.None);
                var outputFilePath = new WebFileAssetController(item)
                        .GetFileAssetOutputFilePath(_storeInformation);

                result.UnionWith(generateTodoJobCopy(outputFilePath, info));
            }
        }

        return result;
    }

    private IEnumerable<PublishFileOperationJobInfo> generateTodoJobCopyImageAsset(WebImageAsset item)
    {
        PublishFileOperationJobInfoCollection
                result = new ();

        if (isActive)
        {
            if (item != null && !item.IsEmpty)
            {
                // The job carries the asset's own compression setting, so checkCompressImages can
                // compress the image when it is processed.
                PublishFileOperationJobInfo
                        info = new 
                                (WebProject, 
                                item.ID,
                                FileOperationOriginalType.ImageAsset,
                                true, 
                                item.GetUserReadableName(),
                                        item.Compression);

                // main asset file
                var f = WebImageAssetFileNameController
                        .GetImageAssetOutputFilePath(item,
                        ImageFileVersion.WorkingCopy, _storeInformation);
                result.UnionWith(generateTodoJobCopy(f, info));

                // thumbnails
                WebImageAssetThumbnailController ctrl =
                        new WebImageAssetThumbnailController(item);
                var fs = ctrl
                        .GetImageAssetThumbnailImageOutputFilePaths(_storeInformation);

                foreach (FileInfo fi in fs)
                {
                    // Each thumbnail gets a new info instance because generateTodoJobCopy changes
                    // the instance it receives. Reusing one object would overwrite the path of the
                    // job already in the result.
                    info = new PublishFileOperationJobInfo
                            (WebProject,
                            item.ID,
                            FileOperationOriginalType.ImageAsset, 
                            true,
                            item.GetUserReadableName(),
                                     item.Compression);

                    result.UnionWith(generateTodoJobCopy(fi, info));
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Generiert Kopier-Jobs für alle Elemente der angegebenen <paramref name="originalTypes"/>.
    /// </summary>
    public IEnumerable<PublishFileOperationJobInfo> GenerateTodoJobCopyAll(
            params FileOperationOriginalType[] originalTypes)
    {
        PublishFileOperationJobInfoCollection
                result = new ();

        // No types, or an inactive manager, gives an empty result.
        if (isActive && originalTypes.Length != 0)
        {
            List<FileOperationOriginalType> typeList = new (originalTypes);

            List<Func<IEnumerable<PublishFileOperationJobInfo>>?>
                    getters = new ();
            
            // The getters always run in the order file assets, image assets, templates, pages,
            // whatever the order of the arguments. A type listed twice still adds its getter only
            // once.
            if (typeList.Contains(FileOperationOriginalType.FileAsset))
                getters.Add(GenerateTodoJobCopyAllFileAssets);

            if (typeList.Contains(FileOperationOriginalType.ImageAsset))
                getters.Add(GenerateTodoJobCopyAllImageAssets);

            if (typeList.Contains(FileOperationOriginalType.Template))
                getters.Add(GenerateTodoJobCopyAllTemplateAssets);

            if (typeList.Contains(FileOperationOriginalType.Page))
                getters.Add(GenerateTodoJobCopyAllPages);

            foreach (var f in getters)
            {
                result.UnionWith(f());
            }
        }

        return result;
    }

    /// <summary>
    /// Fügt einen TODO-Job zum kopieren hinzu.
    /// </summary>
    /// <param name="item">Das Element.</param>
    public void AddTodoJobCopyPage(WebPage item)
    {
        if (!isActive)
        {
            return;
        }

        // Buffers the jobs for the page. An empty collection from the generator adds nothing but
        // still raises PublishJobsAdded.
        AddTodoJobs(GenerateTodoJobCopyPage(item));
    }

    /// <summary>
    /// Fügt einen TODO-Job zum kopieren hinzu.
    /// </summary>
    /// <param name="filePath">Der Dateipfad.</param>
    /// <param name="imageCompressionType">
    /// (Optional, Standardwert: Bildkomprimierung aus den Projekteinstellungen) 
    /// Type of the image compression.
    /// </param>
    public void AddTodoJobCopy(FileInfo filePath,
        ImageCompressionType? imageCompressionType = null)
    {
        if (!isActive)
        {
            return;
        }

        // The generator returns null only when inactive, which the check above already excludes.
        AddTodoJobs(GenerateTodoJobCopy(filePath, imageCompressionType));
    }

    /// <summary>
    /// Fügt einen TODO-Job zum löschen hinzu.
    /// </summary>
    /// <param name="filePath">Der Dateipfad.</param>
    public void AddTodoJobDelete(FileInfo filePath)
    {
        if (!isActive)
        {
            return;
        }

        // Buffers a plain delete job built from the path alone.
        AddTodoJobs(GenerateTodoJobDelete(filePath));
    }

    /// <summary>
    /// Fügt einen TODO-Job zum kopieren hinzu.
    /// </summary>
    /// <param name="filePath">Der Dateipfad.</param>
    /// <param name="info">Die Zusatzinformation.</param>
    public void AddTodoJobCopy(FileInfo filePath, PublishFileOperationJobInfo info)
    {
        if (!isActive)
        {
            return;
        }

        // The caller's info is changed in place to become the copy job, and then it is buffered.
        AddTodoJobs(generateTodoJobCopy(filePath, info));
    }

    /// <summary>
    /// Fügt einen TODO-Job zum löschen hinzu.
    /// </summary>
    /// <param name="filePath">Der Dateipfad.</param>
    /// <param name="info">Die Zusatzinformation.</param>
    public void AddTodoJobDelete(FileInfo filePath, PublishFileOperationJobInfo info)
    {
        if (!isActive)
        {
            return;
        }

        // The caller's info is changed in place to become the delete job, and then it is buffered.
        AddTodoJobs(GenerateTodoJobDelete(filePath, info));
    }

    /// <summary>
    /// Fügt einen TODO-Job zum löschen hinzu.
    /// </summary>
    /// <param name="folderPath">Der Dateipfad des Veröffentlichenordners.</param>
    /// <param name="info">Die Zusatzinformation.</param>
    public void AddTodoJobDeleteFolder(DirectoryInfo folderPath, PublishFileOperationJobInfo info)
    {
        if (!isActive)
        {
            return;
        }

        // The caller's info is changed in place to become the folder delete job, and then it is
        // buffered.
        AddTodoJobs(GenerateTodoJobDeleteFolder(folderPath, info));
    }

    /// <summary>
    /// Löscht die Cachedaten.
    /// </summary>
    private void ClearCacheAll()
    {
        if (!isActive)
        {
            return;
        }

        // Deletes every job row without flushing first, so jobs still buffered in this instance
        // are written again on its next flush.
        WebProject.DataQuerier?.ExecuteNonQuery(@"DELETE 
                    FROM [PublishFileOperationJob]", new DataCacheInformation(new[] { "PublishFileOperationJob" }));
    }

    /// <summary>
    /// Tritt auf, wenn die Publish-Jobs hinzugefügt wurden.
    /// </summary>
    public event EventHandler<PublishJobsAddedEventArgs>? PublishJobsAdded;

    internal void AddTodoJobs(PublishFileOperationJobInfoCollection infos)
    {
        if (!isActive || infos is null)
        {
            return;
        }

        // The jobs are only added to the memory buffer here; the database is written later by
        // FlushJobs, Dispose or the threshold below.
        _infosToFlushToDB.UnionWith(infos);
        // The event receives the collection that was passed in and is raised before any automatic
        // flush.
        PublishJobsAdded?.Invoke(this, new PublishJobsAddedEventArgs(infos));

        // The setting is restored on every call and converted with a fallback of 0. The comparison
        // is strict: with a value of 100, the flush happens when the buffer reaches 101 jobs. A
        // value of 0 or below never triggers it.
        int flushEvery = AutoFlushEveryCount;
        if (flushEvery > 0 && _infosToFlushToDB.Count > flushEvery)
        {
            FlushJobs();
        }
    }

    /// <summary>
    /// Die Anzahl, nach deren Überschreitung die Publish-Jobs automatisch in die 
    /// Datenbank geflusht werden. Ergibt die Einstellung 0, so gibt es keinen
    /// automatischer Flush.
    /// </summary>
    private static int AutoFlushEveryCount =>
        ConvertHelper.ToInt32(
            PersistanceHelper.RestoreValue("publishFileOperations.autoFlushEveryCount", def), 0);
    #endregion
}
