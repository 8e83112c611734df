/*
 * Runs one render of the context's web project as a fixed sequence of timed phases: deletions
 * first, then generated content such as pages, feeds and server files, then the remaining delete
 * and copy file operations. processCore and processCoreAsync follow the same order. The delete
 * phase returns a flag saying whether any deleted job came from a bundle, and that flag is passed
 * to the final delete/copy phase. Each run sets _parameterInfo, _publishManager and
 * _renderingStatistics, then clears them in nested finally blocks. Those blocks also restore the
 * global RenderEngineState.IsRenderingActive flag, even if a phase or the finalization throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Persistance;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using TemplateFileProcessor = NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing.TemplateFileProcessor;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.MenuCaching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Engine {
	public partial class RenderEngine : IRenderFileOperationImplementation
								, IRenderFileOperationManagerNotifySink
								, IRenderingCentral, IRenderingTelemetrySource {
		#region members

		/// <summary>
		/// Set only by the constructor; each run reads WebProject, Gui, GuiServices and
		/// GlobalFolderEnvironment from it.
		/// </summary>
		RenderEngineContext _context;
		/// <summary>
		/// Parameters of the run in progress; assigned before the phases start and reset to null
		/// during finalization.
		/// </summary>
		RenderEngineParameterInfo _parameterInfo;
		/// <summary>
		/// Created inside the try of each run and handed to every RenderFileOperationManager, then
		/// flushed, disposed and nulled in the finally block, so file-operation phases only work
		/// during a run.
		/// </summary>
		PublishFileOperationManager _publishManager;
		/// <summary>
		/// A fresh instance per run; every timing call uses ?. on it, so measuring outside a run
		/// records nothing.
		/// </summary>
		RenderingDispatcherStatistics _renderingStatistics;

		/// <summary>
		/// 1L &lt;&lt; 20 is 1,048,576 bytes.
		/// </summary>
		const long DetailedCopyCheckLogThresholdBytes = 1L << 20; // 1 MB
		TemplateFileProcessor _processor;
		long _skippedUnchangedCopyFileBytes;
		int _skippedUnchangedCopyFileCount;

		/// <summary>
		/// The attributes tell nullable analysis that these cache fields accept null when written
		/// and may be null when read.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.AllowNull, System.Diagnostics.CodeAnalysis.MaybeNull]
		FolderScopeSearchContext _folderScopeSearchContext;
		[System.Diagnostics.CodeAnalysis.AllowNull, System.Diagnostics.CodeAnalysis.MaybeNull]
		WebMenuCacheController _webMenuCacheController;
		[System.Diagnostics.CodeAnalysis.AllowNull, System.Diagnostics.CodeAnalysis.MaybeNull]
		WebProjectCacheController _webProjectCacheController;
		[System.Diagnostics.CodeAnalysis.AllowNull, System.Diagnostics.CodeAnalysis.MaybeNull]
		SystemCache _systemCache;

		#endregion members

		/// <summary>
		/// Only stores the context; no per-run state exists until Process or ProcessAsync is
		/// called.
		/// </summary>
		public RenderEngine(RenderEngineContext context) {
			_context = context;
		}

		#region Process

		/// <summary>
		/// Synchronous path without cancellation: CancellationToken.None makes every
		/// ThrowIfCancellationRequested check a no-op.
		/// </summary>
		public void Process(RenderEngineParameterInfo parameterInfo) {
			processCore(parameterInfo, CancellationToken.None);
		}

		/// <summary>
		/// Async-capable rendering entry point.
		/// Some render phases still run synchronously.
		/// </summary>
		public Task ProcessAsync(RenderEngineParameterInfo parameterInfo, CancellationToken cancellationToken = default) {
			// In the async path, the Shop and Server-Backend phases still go through the
			// synchronous measureRenderPhase.
			return processCoreAsync(parameterInfo, cancellationToken);
		}

		void processCore(RenderEngineParameterInfo parameterInfo, CancellationToken cancellationToken) {
			// Created before anything else so that the Fertigstellung and Gesamt timings always
			// have a target, and so a previous run's timings never mix into this one.
			_renderingStatistics = new RenderingDispatcherStatistics();
			Stopwatch renderStopwatch = Stopwatch.StartNew();
			// Checked before the global flag and caches are touched, so a token that is already
			// cancelled leaves the engine state as it was.
			cancellationToken.ThrowIfCancellationRequested();
			// The previous value is saved and restored at the very end instead of being reset to
			// false, so an outer run that is still active keeps its flag.
			bool prev = RenderEngineState.IsRenderingActive;
			RenderEngineState.IsRenderingActive = true;
			WebProject webProject = _context.WebProject;
			webProject.ClearInMemoryCache();
			// A rebuild also drops the project's lifetime storages, not just the in-memory cache.
			if (parameterInfo.IsRebuild) {
				webProject.ClearLifetimeStorages();
			}

			_parameterInfo = parameterInfo;
			// Created before the try so that the finally block can flush it; only the Seiten phase
			// receives it.
			var pageBuiltStateHolder = new PageBuiltStateHolder(webProject, _parameterInfo.StoreInformation);
			try {
				_publishManager = new PublishFileOperationManager(webProject, _parameterInfo.StoreInformation) {
					GuiServices = _context.GuiServices,
					RenderGui = _context.Gui
				};
				// Re-raises the manager's PublishJobsAdded through this engine's event, keeping
				// the original sender.
				_publishManager.PublishJobsAdded += (sender, e) => PublishJobsAdded?.Invoke(sender, e);

				// The returned flag is carried to the last phase,
				// checkProcessDeleteAndCopyFileOperationJobs.
				bool anyBundle = measureRenderPhase("Dateioperationen ohne Kopieren", cancellationToken, () => checkProcessNonCopyFileOperationJobs(parameterInfo, cancellationToken));
				measureRenderPhase("Favicons", cancellationToken, () => checkCreateFaviconsEtAl(parameterInfo));
				measureRenderPhase("Seiten", cancellationToken, () => checkCreatePages(parameterInfo, pageBuiltStateHolder, cancellationToken));
				measureRenderPhase("Web-Fonts", cancellationToken, () => checkCreateWebFontFiles(parameterInfo));
				measureRenderPhase("Shop", cancellationToken, () => checkCreateShopFiles(parameterInfo));
				measureRenderPhase("Server-Backend", cancellationToken, () => checkCreateServerBackendFiles(parameterInfo));
				measureRenderPhase("RSS", cancellationToken, () => checkCreateRss(parameterInfo));
				measureRenderPhase("Sitemap", cancellationToken, () => checkCreateSitemap(parameterInfo));
				measureRenderPhase("robots.txt", cancellationToken, () => checkCreateRobotsTxt(parameterInfo));
				measureRenderPhase("URL-Rewrite", cancellationToken, () => checkCreateUrlRewrite(parameterInfo));
				measureRenderPhase("Fingerprint", cancellationToken, () => createFingerPrintFile(webProject.GetLayout(false)));
				measureRenderPhase("Dateioperationen Löschen/Kopieren", cancellationToken, () => checkProcessDeleteAndCopyFileOperationJobs(parameterInfo, anyBundle, cancellationToken));


				// Reached only when every phase completes; after an exception or a cancellation,
				// BuildStateModified keeps its value and BuildCount is not incremented.
				webProject.BuildStateModified = false;
				++webProject.BuildCount;

			} finally {
				// Finalization runs after success, failure and cancellation alike: queued publish
				// jobs are flushed before the manager is disposed.
				var finalizeStopwatch = Stopwatch.StartNew();
				try {
					((ILogTarget)_context.Gui)?.Log(Properties.Resources.Str_RenderEngine_StartingFinalizing);
					_publishManager.FlushJobs();
					_publishManager.CheckDispose();
					_publishManager = null;
					// Page build state is written back only when the caller asked for it;
					// otherwise the holder's changes are not flushed.
					if (parameterInfo.WriteStateBackToDatabase) {
						pageBuiltStateHolder.Flush("Render-Vorgang beendet.");
					}
					((ILogTarget)_context.Gui)?.Log(Properties.Resources.Str_RenderEngine_FinalizationFinished);
					_parameterInfo = null;
					webProject.ClearInMemoryCache();
					checkCleanupMemory();
				} finally {
					// This inner finally records the timings and restores the flag even if
					// flushing or disposing throws.
					finalizeStopwatch.Stop();
					_renderingStatistics?.RecordRenderPhaseTiming("Fertigstellung", finalizeStopwatch.Elapsed);
					renderStopwatch.Stop();
					// Gesamt is stopped after Fertigstellung, so the total includes the
					// finalization time.
					_renderingStatistics?.RecordRenderPhaseTiming("Gesamt", renderStopwatch.Elapsed);
					try {
						logRenderTimingSummary();
					} finally {
						// Nulled only after the summary has been logged; later timing calls then
						// become no-ops.
						_renderingStatistics = null;
						RenderEngineState.IsRenderingActive = prev;
					}
				}
			}
		}

		/// <summary>
		/// Mirrors processCore step for step; because of ConfigureAwait(false), the code after each
		/// await may continue on a thread-pool thread instead of the caller's context.
		/// </summary>
		async Task processCoreAsync(RenderEngineParameterInfo parameterInfo, CancellationToken cancellationToken) {
			_renderingStatistics = new RenderingDispatcherStatistics();
			Stopwatch renderStopwatch = Stopwatch.StartNew();
			cancellationToken.ThrowIfCancellationRequested();
			bool prev = RenderEngineState.IsRenderingActive;
			RenderEngineState.IsRenderingActive = true;
			WebProject webProject = _context.WebProject;
			webProject.ClearInMemoryCache();
			if (parameterInfo.IsRebuild) {
				webProject.ClearLifetimeStorages();
			}

			_parameterInfo = parameterInfo;
			var pageBuiltStateHolder = new PageBuiltStateHolder(webProject, _parameterInfo.StoreInformation);
			try {
				_publishManager = new PublishFileOperationManager(webProject, _parameterInfo.StoreInformation) {
					GuiServices = _context.GuiServices,
					RenderGui = _context.Gui
				};
				_publishManager.PublishJobsAdded += (sender, e) => PublishJobsAdded?.Invoke(sender, e);

				bool anyBundle = await measureRenderPhaseAsync("Dateioperationen ohne Kopieren", cancellationToken, () => checkProcessNonCopyFileOperationJobsAsync(parameterInfo, cancellationToken)).ConfigureAwait(false);
				await measureRenderPhaseAsync("Favicons", cancellationToken, () => checkCreateFaviconsEtAlAsync(parameterInfo, cancellationToken)).ConfigureAwait(false);
				await measureRenderPhaseAsync("Seiten", cancellationToken, () => checkCreatePagesAsync(parameterInfo, pageBuiltStateHolder, cancellationToken)).ConfigureAwait(false);
				await measureRenderPhaseAsync("Web-Fonts", cancellationToken, () => checkCreateWebFontFilesAsync(parameterInfo, cancellationToken)).ConfigureAwait(false);
				measureRenderPhase("Shop", cancellationToken, () => checkCreateShopFiles(parameterInfo));
				measureRenderPhase("Server-Backend", cancellationToken, () => checkCreateServerBackendFiles(parameterInfo));
				await measureRenderPhaseAsync("RSS", cancellationToken, () => checkCreateRssAsync(parameterInfo, cancellationToken)).ConfigureAwait(false);
				await measureRenderPhaseAsync("Sitemap", cancellationToken, () => checkCreateSitemapAsync(parameterInfo, cancellationToken)).ConfigureAwait(false);
				await measureRenderPhaseAsync("robots.txt", cancellationToken, () => checkCreateRobotsTxtAsync(parameterInfo, cancellationToken)).ConfigureAwait(false);
				await measureRenderPhaseAsync("URL-Rewrite", cancellationToken, () => checkCreateUrlRewriteAsync(parameterInfo, cancellationToken)).ConfigureAwait(false);
				await measureRenderPhaseAsync("Fingerprint", cancellationToken, () => createFingerPrintFileAsync(webProject.GetLayout(false), cancellationToken)).ConfigureAwait(false);
				await measureRenderPhaseAsync("Dateioperationen Löschen/Kopieren", cancellationToken, () => checkProcessDeleteAndCopyFileOperationJobsAsync(parameterInfo, anyBundle, cancellationToken)).ConfigureAwait(false);

				webProject.BuildStateModified = false;
				++webProject.BuildCount;

			} finally {
				var finalizeStopwatch = Stopwatch.StartNew();
				try {
					((ILogTarget)_context.Gui)?.Log(Properties.Resources.Str_RenderEngine_StartingFinalizing);
					_publishManager.FlushJobs();
					_publishManager.CheckDispose();
					_publishManager = null;
					if (parameterInfo.WriteStateBackToDatabase) {
						pageBuiltStateHolder.Flush("Render-Vorgang beendet.");
					}
					((ILogTarget)_context.Gui)?.Log(Properties.Resources.Str_RenderEngine_FinalizationFinished);
					_parameterInfo = null;
					webProject.ClearInMemoryCache();
					checkCleanupMemory(force: false);
				} finally {
					finalizeStopwatch.Stop();
					_renderingStatistics?.RecordRenderPhaseTiming("Fertigstellung", finalizeStopwatch.Elapsed);
					renderStopwatch.Stop();
					_renderingStatistics?.RecordRenderPhaseTiming("Gesamt", renderStopwatch.Elapsed);
					try {
						logRenderTimingSummary();
					} finally {
						_renderingStatistics = null;
						RenderEngineState.IsRenderingActive = prev;
					}
				}
			}
		}

		/// <summary>
		/// Records the elapsed time under phaseName even when the action throws, so a failing phase
		/// still appears in the summary.
		/// </summary>
		void measureRenderPhase(string phaseName, Action action) {
			var stopwatch = Stopwatch.StartNew();
			try {
				action();
			} finally {
				stopwatch.Stop();
				_renderingStatistics?.RecordRenderPhaseTiming(phaseName, stopwatch.Elapsed);
			}
		}

		/// <summary>
		/// Cancellation is checked only between phases; inside a phase it is seen only if the
		/// action itself checks the token. A cancel requested during a phase therefore throws after
		/// that phase's timing has been recorded.
		/// </summary>
		void measureRenderPhase(string phaseName, CancellationToken cancellationToken, Action action) {
			cancellationToken.ThrowIfCancellationRequested();
			measureRenderPhase(phaseName, action);
			cancellationToken.ThrowIfCancellationRequested();
		}

		/// <summary>
		/// Returning value variant, used for the delete phase that yields the bundle flag.
		/// </summary>
		T measureRenderPhase<T>(string phaseName, Func<T> action) {
			var stopwatch = Stopwatch.StartNew();
			try {
				return action();
			} finally {
				stopwatch.Stop();
				_renderingStatistics?.RecordRenderPhaseTiming(phaseName, stopwatch.Elapsed);
			}
		}

		T measureRenderPhase<T>(string phaseName, CancellationToken cancellationToken, Func<T> action) {
			cancellationToken.ThrowIfCancellationRequested();
			var result = measureRenderPhase(phaseName, action);
			cancellationToken.ThrowIfCancellationRequested();
			return result;
		}

		/// <summary>
		/// The stopwatch runs until the returned task completes, so the time includes all awaited
		/// work, not just the synchronous part of the action.
		/// </summary>
		async Task measureRenderPhaseAsync(string phaseName, CancellationToken cancellationToken, Func<Task> action) {
			cancellationToken.ThrowIfCancellationRequested();
			var stopwatch = Stopwatch.StartNew();
			try {
				await action().ConfigureAwait(false);
			} finally {
				stopwatch.Stop();
				_renderingStatistics?.RecordRenderPhaseTiming(phaseName, stopwatch.Elapsed);
			}
			cancellationToken.ThrowIfCancellationRequested();
		}

		/// <summary>
		/// Same as the non-generic version, but the result is kept so it can be returned after the
		/// cancellation check.
		/// </summary>
		async Task<T> measureRenderPhaseAsync<T>(string phaseName, CancellationToken cancellationToken, Func<Task<T>> action) {
			cancellationToken.ThrowIfCancellationRequested();
			var stopwatch = Stopwatch.StartNew();
			T result;
			try {
				result = await action().ConfigureAwait(false);
			} finally {
				stopwatch.Stop();
				_renderingStatistics?.RecordRenderPhaseTiming(phaseName, stopwatch.Elapsed);
			}
			cancellationToken.ThrowIfCancellationRequested();
			return result;
		}

		/// <summary>
		/// Writes one line per summary entry to the Timing logger with a [RenderTelemetry] prefix;
		/// writes nothing when no statistics object exists.
		/// </summary>
		void logRenderTimingSummary() {
			if (_renderingStatistics == null) {
				return;
			}

			foreach (var line in _renderingStatistics.GetTimingSummaryLines()) {
				LogCentral.Current["Timing"].Info($"[RenderTelemetry] {line}");
			}
		}
		#endregion Process

		/// <summary>
		/// Thresholds for checkCleanupMemory: page lists trigger at pagesMin or more entries, copy
		/// jobs only above jobsMin.
		/// </summary>
		static int pagesCheckInterval => 20;
		static int pagesMin => 5;
		static int jobsMin => 15;

		/// <summary>
		/// Cleans up when forced, or when a run is set and it is a rebuild or large enough. For
		/// example, 5 PageIDs qualify (5 &gt;= 5), but 15 JobsToCopy do not (15 &gt; 15 is false),
		/// while 16 do.
		/// </summary>
		void checkCleanupMemory(bool force = false) {
			if (force || (_parameterInfo != null && (
							_parameterInfo.IsRebuild ||
							(_parameterInfo.PageIDs != null && _parameterInfo.PageIDs.Count >= pagesMin) ||
							(_parameterInfo.Pages != null && _parameterInfo.Pages.Count >= pagesMin) ||
							(_parameterInfo.JobsToCopy != null && _parameterInfo.JobsToCopy.Count > jobsMin)
							))) {
				// The null-conditional chain skips whichever cache manager is missing; both caches
				// are invalidated before the collection, so their data can be freed.
				_parameterInfo?.WebProject?.Context?.CachingEnvironment?.SqlCacheManager?.InvalidateData();
				_parameterInfo?.WebProject?.Context?.CachingEnvironment?.MemCacheManager?.InvalidateData();
				GCHelper.SafeSimpleCollect();
			}
		}

		/// <summary>
		/// Processes all dirty Delete and DeleteFolder jobs, then removes each job record; returns
		/// true if any of them was based on a bundle.
		/// </summary>
		bool checkProcessNonCopyFileOperationJobs(RenderEngineParameterInfo parameterInfo, CancellationToken cancellationToken) {
			var anyBundle = false;
			if (parameterInfo?.WantProcessNonCopyJobs == true) {
				_context.Gui?.SetPageCount(-1);
				_context.Gui?.SetProgressText("Dateioperationen");
				// The engine itself acts as both the notify sink and the implementation; using var
				// disposes the manager when the if block ends.
				using var fileOpManager = new RenderFileOperationManager(_context.GlobalFolderEnvironment, _context.WebProject, _publishManager, parameterInfo?.StoreInformation) {
					NotifySink = this,
					Implementation = this,
					GuiServices = _context.GuiServices,
					RenderGui = _context.Gui
				};
				var jobsToDelete = fileOpManager.GetAllDirtyJobs(RenderFileOperationType.Delete);
				// Delete jobs come before DeleteFolder jobs in the list, so files are handled
				// before folders.
				jobsToDelete.AddRange(fileOpManager.GetAllDirtyJobs(RenderFileOperationType.DeleteFolder));

				if (jobsToDelete.Count > 0) {
					_context.Gui?.SetProgressText(Properties.Resources.Str_RenderEngine_FilesAndImagesToDelete);
					_context.Gui?.SetPageCount(jobsToDelete.Count + 1);
					foreach (var job in jobsToDelete) {
						// Checked between jobs; jobs processed before a cancellation have already
						// been deleted, and later ones stay untouched.
						cancellationToken.ThrowIfCancellationRequested();
						if (job.IsBasedOnBundle) {
							anyBundle = true;
						}
						fileOpManager.ProcessJob(job, this, cancellationToken);
						// Runs only after ProcessJob returns; if ProcessJob throws, this job is
						// not deleted.
						job.Delete();
					}
				}
			}
			return anyBundle;
		}

		/// <summary>
		/// Async twin of checkProcessNonCopyFileOperationJobs, with the same job order and the same
		/// rule for the bundle flag.
		/// </summary>
		async Task<bool> checkProcessNonCopyFileOperationJobsAsync(RenderEngineParameterInfo parameterInfo, CancellationToken cancellationToken) {
			bool anyBundle = false;
			if (parameterInfo?.WantProcessNonCopyJobs == true) {
				_context.Gui?.SetPageCount(-1);
				_context.Gui?.SetProgressText("Dateioperationen");
				using var fileOpManager = new RenderFileOperationManager(
					_context.GlobalFolderEnvironment,
					_context.WebProject,
					_publishManager,
					parameterInfo?.StoreInformation) {
					NotifySink = this,
					Implementation = this,
					GuiServices = _context.GuiServices,
					RenderGui = _context.Gui
				};

				var jobsToDelete = fileOpManager.GetAllDirtyJobs(RenderFileOperationType.Delete);
				jobsToDelete.AddRange(fileOpManager.GetAllDirtyJobs(RenderFileOperationType.DeleteFolder));

				if (jobsToDelete.Count > 0) {
					_context.Gui?.SetProgressText(Properties.Resources.Str_RenderEngine_FilesAndImagesToDelete);
					_context.Gui?.SetPageCount(jobsToDelete.Count + 1);

					foreach (var job in jobsToDelete) {
						cancellationToken.ThrowIfCancellationRequested();
						if (job.IsBasedOnBundle) {
							anyBundle = true;
						}

						// Jobs are awaited one at a time, never in parallel, so the deletion order
						// matches the list order.
						await fileOpManager.ProcessJobAsync(job, this, cancellationToken).ConfigureAwait(false);
						job.Delete();
					}
				}
			}

			return anyBundle;
		}

	}
}
