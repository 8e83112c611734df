/*
 * Part of the render engine that turns generated site files and copy or delete jobs into output
 * work. The sitemap, favicon and robots.txt builders each run a generator. They hand any produced
 * files to the publish manager as copy jobs and raise the GUI page counter. The explicit interface
 * members are the engine's side of the file-operation manager: the Do methods carry out copies and
 * deletes, while the sink callbacks log progress, count skipped unchanged files and call the GUI's
 * stop check. Skipped-copy totals live in two shared counters, which flushCopyFileLogAggregation
 * reports as one line and then clears. The generators and Do methods each come as a synchronous
 * and an asynchronous form with the same steps, the async form taking a cancellation token.
 */
using MoreLinq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools.Imaging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using TemplateFileProcessor = NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing.TemplateFileProcessor;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Rendering.Sitemaps;
using NorvoFen.RuntimeBusinessLogic.Rendering.FaviconsEtAl;
using NorvoFen.RuntimeBusinessLogic.Rendering.RobotsTxt;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Engine
{
    public partial class RenderEngine : IRenderFileOperationImplementation, IRenderFileOperationManagerNotifySink, IRenderingCentral, IRenderingTelemetrySource
    {
        private void createSitemap(WebPage page)
        {
            // Builds the sitemap for the Output flavor only, and a null result skips queuing
            // entirely.
            SitemapGenerator sitemapGenerator = new SitemapGenerator(this, page, OutputFlavor.Output);
            FileInfo? xml = sitemapGenerator.CreateSitemap();
            if (xml != null && _parameterInfo != null)
            {
                // The != false comparison lets a missing StoreInformation allow output:
                // null?.HasFlag yields null, and null != false is true, so the file is queued.
                // Only a StoreInformation whose flavor lacks Output blocks it.
                if (_parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) != false)
                {
                    _publishManager.AddTodoJobCopy(xml);
                    _context.Gui?.IncPage();
                }
            }
            // Runs whether or not a file was queued, creating a controller for the web project
            // with LatestBuildDate set to the current time.
            new SitemapController(_context.WebProject) { LatestBuildDate = DateTime.Now };
        }

        private async Task createSitemapAsync(
            WebPage page, CancellationToken cancellationToken)
        {
            SitemapGenerator sitemapGenerator =
                new SitemapGenerator(this, page, OutputFlavor.Output);
            // Same steps as createSitemap, with the generator's async form receiving the token;
            // the queuing rule and the controller stamp below match the sync version.
            FileInfo? xml = await sitemapGenerator.CreateSitemapAsync(cancellationToken);
            if (xml != null && _parameterInfo != null)
            {
                if (_parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) != false)
                {
                    _publishManager.AddTodoJobCopy(xml);
                    _context.Gui?.IncPage();
                }
            }
            new SitemapController(_context.WebProject) { LatestBuildDate = DateTime.Now };
        }

        private void createFaviconsEtAl(
            WebPage page,
            StoreInformation? storeInformation,
            Layout layout)
        {
            // Iterates the flavors of the given store information, or of StoreInformation.All when
            // none is passed, so a null argument processes every flavor that All lists.
            foreach (
                OutputFlavor outputFlavor
                in storeInformation?.OutputFlavorArray
                ?? StoreInformation.All.OutputFlavorArray)
            {
                // Each pass builds a generator with a StoreInformation made from the base
                // information and the current flavor, so the generated files belong to that one
                // flavor.
                FaviconsEtAlGenerator faviconsEtAlGenerator =
                    new FaviconsEtAlGenerator(
                        this,
                        _context.WebProject,
                        page,
                        new StoreInformation(
                            storeInformation ?? StoreInformation.All,
                            outputFlavor),
                        layout);
                FileInfo[] jsons =
                    faviconsEtAlGenerator.CreateFaviconsEtAlFilesAndHtmlFragment();
                // Only Output-flavor passes queue files and raise the page counter, and the
                // counter rises once per pass however many files were made; for example, three
                // JSON files give three copy jobs but one IncPage.
                if (jsons.Any() && outputFlavor.HasFlag(OutputFlavor.Output))
                {
                    jsons.ForEach(
                        file =>
                        {
                            _publishManager.AddTodoJobCopy(file);
                        });
                    _context.Gui?.IncPage();
                }
                // Unlike the sitemap and robots.txt paths, this stamp and the queuing above depend
                // on the loop's flavor, not on _parameterInfo.
                if (outputFlavor.HasFlag(OutputFlavor.Output))
                {
                    new FaviconsEtAlController(_context.WebProject)
                    { LatestBuildDate = DateTime.Now };
                }
            }
        }

        private async Task createFaviconsEtAlAsync(
            WebPage page,
            StoreInformation? storeInformation,
            Layout layout,
            CancellationToken cancellationToken)
        {
            // Same flavor selection as createFaviconsEtAl.
            IEnumerable<OutputFlavor> outputFlavors =
                storeInformation?.OutputFlavorArray
                ?? StoreInformation.All.OutputFlavorArray;
            foreach (OutputFlavor outputFlavor in outputFlavors)
            {
                // Checked before each flavor, so cancellation stops between generators; a
                // generator already running gets the token through its own call.
                cancellationToken.ThrowIfCancellationRequested();
                FaviconsEtAlGenerator faviconsEtAlGenerator =
                    new FaviconsEtAlGenerator(
                        this,
                        _context.WebProject,
                        page,
                        new StoreInformation(
                            storeInformation ?? StoreInformation.All,
                            outputFlavor),
                        layout);
                FileInfo[] jsons =
                    await faviconsEtAlGenerator
                    .CreateFaviconsEtAlFilesAndHtmlFragmentAsync(cancellationToken)
                    .ConfigureAwait(false);
                if (jsons.Any() && outputFlavor.HasFlag(OutputFlavor.Output))
                {
                    jsons.ForEach(
                        file =>
                        {
                            _publishManager.AddTodoJobCopy(file);
                        });
                    _context.Gui?.IncPage();
                }
                if (outputFlavor.HasFlag(OutputFlavor.Output))
                {
                    new FaviconsEtAlController(_context.WebProject)
                    { LatestBuildDate = DateTime.Now };
                }
            }
        }

        private void createRobotsTxt(
            WebPage page,
            StoreInformation? storeInformation,
            Layout layout)
        {
            RobotsTxtGenerator robotsTxtGenerator = new RobotsTxtGenerator(
                this,
                _context.WebProject,
                page,
                storeInformation,
                layout);
            // Queued only when a file was produced, parameter info exists, and its store
            // information is missing or includes Output, which is the same rule as createSitemap.
            FileInfo? txt = robotsTxtGenerator.CreateRobotsTxt();
            if (txt != null
                && _parameterInfo != null
                && (_parameterInfo.StoreInformation?.OutputFlavor
                .HasFlag(OutputFlavor.Output) != false))
            {
                _publishManager.AddTodoJobCopy(txt);
                _context.Gui?.IncPage();
            }
            // Stamped with the current time even when nothing was queued.
            new RobotsTxtController(_context.WebProject) { LatestBuildDate = DateTime.Now };
        }

        private async Task createRobotsTxtAsync(
            WebPage page,
            StoreInformation? storeInformation,
            Layout layout,
            CancellationToken cancellationToken)
        {
            RobotsTxtGenerator robotsTxtGenerator = new RobotsTxtGenerator(
                this,
                _context.WebProject,
                page,
                storeInformation,
                layout);
            // Async form of createRobotsTxt, where the token goes only to the generator.
            FileInfo? txt = await robotsTxtGenerator.CreateRobotsTxtAsync(cancellationToken);
            if (txt != null
                && _parameterInfo != null
                && (_parameterInfo.StoreInformation?.OutputFlavor
                .HasFlag(OutputFlavor.Output) != false))
            {
                _publishManager.AddTodoJobCopy(txt);
                _context.Gui?.IncPage();
            }
            new RobotsTxtController(_context.WebProject) { LatestBuildDate = DateTime.Now };
        }

        /// <summary>
        /// Copies a file into another file.
        /// If <paramref name="force"/> is <see langword="true"/> then
        /// the file will be overwritten.
        /// </summary>
        /// <param name="force">Forces the copy.</param>
        /// <param name="beforeAndAfterCopyProcessor">
        /// Processes the copied file if not <see langword="null"/>.</param>
        bool IRenderFileOperationImplementation.DoCopyFile(
            FileInfo sourceFilePath,
            FileInfo destinationFilePath,
            bool force,
            RenderFileOperationJobInfo job,
            bool allowFileByteSizeComparison,
            IRenderFileBeforeAndAfterCopyProcessor? beforeAndAfterCopyProcessor)
        {
            bool copied;
            bool wantCopy = false;
            // Picks one of three copy paths. The SQLite shop database goes through
            // ShopDatabaseSnapshot and always counts as copied. A forced copy uses CopyFile and
            // counts as copied. Any other file goes to CopySourceFileIfNewerThanDestinationFile,
            // whose answer becomes the result.
            if (job.IsSqliteShopDB)
            {
                /// Siehe <see cref="ShopDatabaseSnapshot"/>.
                PrepareSourceCopyFilePath();
                // The last argument is true only when parameter info exists and is not for the
                // layout editor.
                ShopDatabaseSnapshot.Copy(
                    sourceFilePath,
                    destinationFilePath,
                    _parameterInfo is { IsLayoutEditor: false });
                copied = true;
            }
            else if (force || wantCopy)
            {
                ProducerFileHelper.CopyFile(
                    sourceFilePath,
                    destinationFilePath,
                    sink: null,
                    allowCopyProtect: true,
                    job.GarbageCollectBeforeCopy,
                    PrepareSourceCopyFilePath,
                    _parameterInfo is { IsLayoutEditor: false });
                copied = true;
            }
            else
            {
                // Without parameter info the && short-circuits: the helper is not called and the
                // result is false, so nothing is copied. With parameter info, the flag passed is
                // the same not-layout-editor value as in the other branches.
                copied = _parameterInfo != null
                    && ProducerFileHelper.CopySourceFileIfNewerThanDestinationFile(
                        sourceFilePath,
                        destinationFilePath,
                        sink: null,
                        job.GarbageCollectBeforeCopy,
                        PrepareSourceCopyFilePath,
                        !_parameterInfo.IsLayoutEditor,
                        allowFileByteSizeComparison);
            }
            // Called after every copy attempt, whether or not a copy happened.
            _context.Gui?.CheckAsyncStopProcessing();
            // The SVG size step runs only on a fresh copy and only when the job's dynamic settings
            // hold want-set-svg-size converting to true; a missing key or a false value leaves the
            // file as copied.
            if (copied) // wurde neu kopiert.
            {
                // zusätzliche Nachbearbeitung:
                if (SvgHelper.IsSvgImage(destinationFilePath)
                    && job.DynamicSettings.TryGetValue(
                        "want-set-svg-size", out string? wantSetSvgSize)
                    && ConvertHelper.ToBoolean(wantSetSvgSize))
                {
                    /// Svg-Datei in bezug auf die Maximalausdehung mit den tatsächlichen
                    /// Größen bearbeiten.
                    ProducerSvgHelper.SetFileDimensionsNaivelyMax(destinationFilePath);
                }
            }
            // The after-copy processor runs in both cases and gets the copied flag along with the
            // job and parameter info.
            beforeAndAfterCopyProcessor?.ProcessAfterCopy(
                this, sourceFilePath, destinationFilePath, _parameterInfo, job, copied);
            // Returns the same flag the processor received.
            return copied;
        }

        async Task<bool> IRenderFileOperationImplementation.DoCopyFileAsync(
            FileInfo sourceFilePath,
            FileInfo destinationFilePath,
            bool force,
            RenderFileOperationJobInfo job,
            bool allowFileByteSizeComparison,
            IRenderFileBeforeAndAfterCopyProcessor? beforeAndAfterCopyProcessor,
            CancellationToken cancellationToken)
        {
            // Throws before any branch runs if cancellation was already requested.
            cancellationToken.ThrowIfCancellationRequested();
            bool copied;
            bool wantCopy = false;
            if (job.IsSqliteShopDB)
            {
                /// Siehe <see cref="ShopDatabaseSnapshot"/>.
                PrepareSourceCopyFilePath();
                // The snapshot copy is synchronous, so it runs on a thread-pool task; the token
                // only keeps the task from starting if cancellation was requested first.
                await Task.Run(
                    () => ShopDatabaseSnapshot.Copy(
                        sourceFilePath,
                        destinationFilePath,
                        _parameterInfo is { IsLayoutEditor: false }),
                    cancellationToken).ConfigureAwait(false);
                copied = true;
            }
            else if (force || wantCopy)
            {
                await ProducerFileHelper.CopyFileAsync(
                    sourceFilePath,
                    destinationFilePath,
                    sink: null,
                    allowCopyProtect: true,
                    job.GarbageCollectBeforeCopy,
                    PrepareSourceCopyFilePath,
                    _parameterInfo is { IsLayoutEditor: false },
                    cancellationToken).ConfigureAwait(false);
                copied = true;
            }
            else
            {
                // Same short-circuit as the sync version: no parameter info gives false without
                // awaiting the helper.
                copied = _parameterInfo != null
                    && await ProducerFileHelper
                    .CopySourceFileIfNewerThanDestinationFileAsync(
                        sourceFilePath,
                        destinationFilePath,
                        sink: null,
                        job.GarbageCollectBeforeCopy,
                        PrepareSourceCopyFilePath,
                        !_parameterInfo.IsLayoutEditor,
                        allowFileByteSizeComparison,
                        cancellationToken).ConfigureAwait(false);
            }
            // This second check makes a cancelled run throw before the SVG step and the after-copy
            // processor.
            cancellationToken.ThrowIfCancellationRequested();
            _context.Gui?.CheckAsyncStopProcessing();
            if (copied) // wurde neu kopiert.
            {
                // zusätzliche Nachbearbeitung:
                if (SvgHelper.IsSvgImage(destinationFilePath)
                    && job.DynamicSettings.TryGetValue(
                        "want-set-svg-size", out string? wantSetSvgSize)
                    && ConvertHelper.ToBoolean(wantSetSvgSize))
                {
                    /// Svg-Datei in bezug auf die Maximalausdehung mit den tatsächlichen
                    /// Größen bearbeiten.
                    ProducerSvgHelper.SetFileDimensionsNaivelyMax(destinationFilePath);
                }
            }
            // Awaited only when a processor is given, and it receives the token as well.
            if (beforeAndAfterCopyProcessor != null)
            {
                await beforeAndAfterCopyProcessor.ProcessAfterCopyAsync(
                    this, sourceFilePath, destinationFilePath, _parameterInfo, job, copied,
                    cancellationToken).ConfigureAwait(false);
            }
            return copied;
        }

        void IRenderFileOperationImplementation.DoDeleteFile(FileInfo sourceFilePath)
        {
            // Only an existing file is deleted; afterwards its folder is removed when it has
            // become empty, so deleting the last file of a folder also removes the folder.
            if (sourceFilePath.SafeExists())
            {
                sourceFilePath.SafeDelete();
                if (sourceFilePath.Directory?.IsEmpty() != false)
                {
                    sourceFilePath.Directory.SafeDelete();
                }
            }
        }

        Task IRenderFileOperationImplementation.DoDeleteFileAsync(
            FileInfo sourceFilePath, CancellationToken cancellationToken)
        {
            // Checked before and after the synchronous work; the method awaits nothing and returns
            // a completed task.
            cancellationToken.ThrowIfCancellationRequested();
            if (sourceFilePath.SafeExists())
            {
                sourceFilePath.SafeDelete();
                if (sourceFilePath.Directory?.IsEmpty() != false)
                {
                    sourceFilePath.Directory.SafeDelete();
                }
            }
            cancellationToken.ThrowIfCancellationRequested();
            return Task.CompletedTask;
        }

        void IRenderFileOperationImplementation.DoDeleteFolder(DirectoryInfo sourceFolderPath)
        {
            // Removes the folder only when it exists, so a missing folder is skipped.
            if (sourceFolderPath.SafeExists())
            {
                sourceFolderPath.SafeDelete();
            }
        }

        Task IRenderFileOperationImplementation.DoDeleteFolderAsync(
            DirectoryInfo sourceFolderPath, CancellationToken cancellationToken)
        {
            // Same before-and-after cancellation checks as DoDeleteFileAsync around synchronous
            // work.
            cancellationToken.ThrowIfCancellationRequested();
            if (sourceFolderPath.SafeExists())
            {
                sourceFolderPath.SafeDelete();
            }
            cancellationToken.ThrowIfCancellationRequested();
            return Task.CompletedTask;
        }

        Cancelable? IRenderFileOperationManagerNotifySink.Cancelable
        {
            // Hands out the GUI's Cancelable, or null when no GUI is attached.
            get { return _context.Gui?.Cancelable; }
        }

        void IRenderFileOperationManagerNotifySink.OnProcessDelete(RenderFileOperationJobInfo job)
        {
            // Logs the file name from AbsolutePath1 with the job's flavor, then counts a page and
            // calls the stop check.
            _context.Gui?.Log($"Datei \"{new FileInfo(job.AbsolutePath1).Name}\" " +
                $"im Ausgabeordner wird gelöscht ({job.StoreInformation?.OutputFlavor}).");
            _context.Gui?.IncPage();
            _context.Gui?.CheckAsyncStopProcessing();
        }

        void IRenderFileOperationManagerNotifySink.OnProcessedDelete(RenderFileOperationJobInfo job)
        {
            // Only calls the stop check; no log line is written for a finished delete.
            _context.Gui?.CheckAsyncStopProcessing();
        }

        void IRenderFileOperationManagerNotifySink.OnProcessCopy(
            RenderFileOperationJobInfo job, long sourceBytes)
        {
            /// 1. Handelt es sich um eine zu prozessierende Quelldatei?
            if (checkAndProcessProcessableTemplateFile(job))
            {
                // When checkAndProcessProcessableTemplateFile handles the job, the job is marked
                // DidCopy and the check log line is skipped.
                job.DidCopy = true;
            }
            else if (sourceBytes >= DetailedCopyCheckLogThresholdBytes)
            {
                // Files below DetailedCopyCheckLogThresholdBytes are checked without a log line;
                // the same constant sets the MB/GB switch in formatFileSize.
                _context.Gui?.Log("Prüfe auf zu kopierende Datei " +
                    $"\"{new FileInfo(job.AbsolutePath2).Name}\" " +
                    $"({job.StoreInformation?.OutputFlavor})."); /// Anzeige des Fortschitts.
            }
            _context.Gui?.IncPage(); /// Fortschrittsanzeige erhöhen.
            _context.Gui?.CheckAsyncStopProcessing();
        }

        void IRenderFileOperationManagerNotifySink.OnProcessedCopy(RenderFileOperationJobInfo job)
        {
            // Names the file from AbsolutePath2, as the copy check log does, while the delete
            // messages use AbsolutePath1.
            _context.Gui?.Log($"Datei \"{new FileInfo(job.AbsolutePath2).Name}\" " +
                $"wurde kopiert ({job.StoreInformation?.OutputFlavor}).");
            _context.Gui?.CheckAsyncStopProcessing();
        }

        void IRenderFileOperationManagerNotifySink.OnSkippedUnchangedCopyFile(
            RenderFileOperationJobInfo job, long sourceBytes)
        {
            // Skipped files are not logged one by one; they add to counters reported later by
            // flushCopyFileLogAggregation. Negative sizes are clamped, so -1 adds 0 bytes but
            // still counts one file.
            _skippedUnchangedCopyFileBytes += Math.Max(0, sourceBytes);
            _skippedUnchangedCopyFileCount++;
            _context.Gui?.CheckAsyncStopProcessing();
        }

        /// <summary>
        /// The GUI also serves as the log target, and the value is null without a GUI.
        /// </summary>
        ILogTarget? IRenderFileOperationManagerNotifySink.LogTarget { get { return _context.Gui; } }

        TemplateFileProcessor processor
        {
            // Created with this engine on first access and reused by later calls.
            get { return _processor ?? (_processor = new TemplateFileProcessor(this)); }
        }

        private void resetCopyFileLogAggregation()
        {
            // Clears both counters used for the skipped-file summary.
            _skippedUnchangedCopyFileBytes = 0;
            _skippedUnchangedCopyFileCount = 0;
        }

        private void flushCopyFileLogAggregation()
        {
            // With no skipped files, nothing is logged and the counters are left as they are.
            if (_skippedUnchangedCopyFileCount <= 0)
            {
                return;
            }
            // For example, 250 skipped files totalling 1536 bytes give one line with 250 and the
            // size from formatFileSize. The counters are then reset, so later skips start from
            // zero.
            _context.Gui?.Log($"{_skippedUnchangedCopyFileCount} Dateien wurden nicht kopiert, " +
                $"weil sie nicht geändert wurden " +
                $"({formatFileSize(_skippedUnchangedCopyFileBytes)} geprüft).");
            resetCopyFileLogAggregation();
        }

        /// <summary>
        /// Sizes at or above the detail threshold are shown in MB or GB. Smaller sizes from 1024
        /// bytes up are shown in KB, and anything below is shown in bytes. Examples: 1536 gives
        /// "1.5 KB"; 3221225472 gives "3.0 GB". The decimal separator follows the current culture.
        /// </summary>
        /// <summary>
        /// The copy helpers' before-copy hook, called right before a source file is read. The
        /// source paths of the jobs are final when the jobs are made, so nothing is left to do.
        /// </summary>
        private static void PrepareSourceCopyFilePath()
        {
        }

        /// <summary>
        /// Branches on the threshold first. A size at or above it shows as GB from 1 GiB
        /// (1073741824 bytes) up and as MB below that. A size under it shows as KB from 1024 bytes
        /// up and in bytes below. For example, 1048576 bytes give 1.0 MB if that meets the
        /// threshold, else 1024.0 KB.
        /// </summary>
        private static string formatFileSize(long bytes)
        {
            if (bytes >= DetailedCopyCheckLogThresholdBytes)
            {
                if (bytes >= 1024L * 1024L * 1024L)
                {
                    return $"{bytes / 1024.0 / 1024.0 / 1024.0:0.0} GB";
                }
                return $"{bytes / 1024.0 / 1024.0:0.0} MB";
            }
            if (bytes >= 1024)
            {
                return $"{bytes / 1024.0:0.0} KB";
            }
            return $"{bytes} B";
        }

        /// <summary>
        /// Fragt, ob die Datei kopiert werden soll oder nicht.
        /// </summary>
        bool IRenderFileOperationManagerNotifySink.QueryWantCopyFile(
            RenderFileOperationJobInfo job)
        {
            // Answers false for every job, whatever the job holds.
            return false;
        }
    }
}
