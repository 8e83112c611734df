/*
 * Builds the pages of a web project and then runs the file delete and copy jobs that go with them.
 * Process drives one build. It switches the query providers for the page count and creates a
 * publish manager. For each page ID it renders one RenderPage per allowed template link. It then
 * runs deletes and copies through a RenderFileOperationManager, which calls back into this class
 * as its notify sink, copy-event sink and file implementation. The fields for version, navigation
 * path, publish manager and built-page IDs are shared across these steps. Process's finally block
 * flushes and resets them even when the build throws.
 */
using System;
using System.IO;
using NorvoFen.PlugInConnector;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Gui;
using NorvoFen.RuntimeBusinessLogic.Code.Publishing;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering
{
	/// <summary>
	/// The engine is the default plug-in host and also the file-operation callback target, so one
	/// instance serves both the page rendering and the file job phases of Process.
	/// </summary>
	public class RenderEngine : IDisposable, ICopyFileEventsSink, IRenderFileOperationManagerNotifySink, IRenderFileOperationImplementation
	{
		/// <summary>
		/// Re-raised from the publish manager's own PublishJobsAdded, so subscribers hear of jobs
		/// only while Process has a publish manager wired up.
		/// </summary>
		public event EventHandler<PublishJobsAddedEventArgs> PublishJobsAdded;

		public IRenderPlugIn PlugIn
		{
			get
			{
				return _plugIn;
			}

			set
			{
				_plugIn = value;
			}
		}

		/// <summary>
		/// Fetched from the host on every access rather than cached, so every use re-reads it and
		/// checks it for null.
		/// </summary>
		public IRenderingPipelineExtender PipelineExtender
		{
			get
			{
				return Host.Current.PlugInManager.GetRenderingPipelineExtender();
			}
		}

		private readonly WebProject _webProject;
		private readonly IRenderGui _gui;
		private readonly ILogTarget _log;
		private readonly IRenderEvents _events;
		private readonly IGuiServices _guiServices;
		/// <summary>
		/// Page IDs reported through SetPageBuilt; as a set, repeated reports of one page keep a
		/// single entry until FlushPageBuiltStates writes them in one batch.
		/// </summary>
		private readonly Zeta.EnterpriseLibrary.Common.Collections.Set<int> _pageBuiltStatePageIDs = new Zeta.EnterpriseLibrary.Common.Collections.Set<int>();

		private RenderCodeCacheManager _codeCacheManager;

		/// <summary>
		/// Set at the start of Process and reset to UnknownVersion in its finally block; CreatePage
		/// and PageItemsGetReleaseKind read it in between.
		/// </summary>
		private NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning.VersioningVersion _versioningVersion;
		private RenderInterpreter _interpreter;

		private IRenderPlugIn _plugIn;

		private readonly TemplateFileProcessor _processor;
		private readonly Webbing.Entities.WebSettingsTemplateLink[] _templateLinks;
		/// <summary>
		/// Fixed at construction; when false, CreatePage renders only the primary template link.
		/// </summary>
		private readonly bool _canRenderMultipleTemplates;

		/// <summary>
		/// Recreated by each Process call; CreatePage queues copy jobs on it, so CreatePage may run
		/// only inside Process.
		/// </summary>
		private PublishFileOperationManager _publishManager;

		/// <summary>
		/// Reused for every page: CreatePage clears and refills it, so it only ever holds the path
		/// of the page being built.
		/// </summary>
		private readonly Webbing.Pages.WebPageCollection _navigationPath = new Webbing.Pages.WebPageCollection();


		public RenderEngine(WebProject webProject, IRenderGui gui, IRenderEvents events, IGuiServices guiServices)
		{
			_webProject = webProject;
			_gui = gui;
			_log = gui;
			_events = events;
			_guiServices = guiServices;

			_interpreter = new RenderInterpreter(webProject);

			_processor = new TemplateFileProcessor(this);

			_templateLinks = webProject.Settings.ActiveTemplateLinks;

			// The interpreter is the initial plug-in; the PlugIn setter can replace it, while
			// DoDispose still disposes the interpreter.
			_plugIn = _interpreter;

			// always flush query provider to ensure we see latest data
			CodeCacheManager.FlushQueryProvider();

			// Read once per engine, so a licence change takes effect only for a new engine.
			_canRenderMultipleTemplates = Licensing.LicensingManager.Current.HasLicenseCode(Licensing.LicenseCodes.Enterprise | Licensing.LicenseCodes.Universal);
		}


		public void Process(RenderEngineParameterInfo parameterInfo)
		{
			_versioningVersion = parameterInfo.VersioningVersion;

			// Paired with StoreBuildFinishedDirtyReason in the finally block, so the start and
			// finish markers bracket this build's dirty reasons even when the build fails.
			StoreBuildStartedDirtyReason();

			try
			{
				// we'll switch query provider to object-oriented when we have strong indications that it's beneficial
				CodeCacheManager.SwitchToQueryProvider(parameterInfo.PageIDs.Count);
				// All three providers are switched using the page count here and switched back
				// with 0 in the finally block.
				WebProject.PageManager.SwitchToQueryProviderForRendering(parameterInfo.PageIDs.Count);
				WebProject.AttributeManager.SwitchToQueryProviderForRendering(parameterInfo.PageIDs.Count);

				if (parameterInfo.WantClearRenderCache)
				{
					CodeCacheManager.RemoveCachedItemsFromDatabase();
				}

				// Must exist before the page loop because CreatePage calls AddTodoJobCopyPage on
				// it.
				_publishManager = new Publishing.PublishFileOperationManager(WebProject, _versioningVersion);
				_publishManager.GuiServices = _guiServices;
				_publishManager.RenderGui = Gui;

				_publishManager.PublishJobsAdded += PublishManager_PublishJobsAdded;

				// A null or empty ID list skips the plug-in hooks and page building, but the
				// delete and copy job phases below still run.
				if (!IntCollection.IsNullOrEmpty(parameterInfo.PageIDs))
				{
					if (_plugIn != null)
					{
						_plugIn.OnRenderStart(this);
					}
					IRenderingPipelineExtender pipelineExtender = PipelineExtender;
					if (pipelineExtender != null)
					{
						pipelineExtender.OnRenderItem(null, "OnRenderStart", this);
					}

					_gui.SetProgressText(Resources.Str_RenderEngine_PagesToCopy);
					_gui.PageCount = parameterInfo.PageIDs.Count;

					// iterate on all required pages
					foreach (var id in parameterInfo.PageIDs)
					{
						if (parameterInfo.WantClearRenderCache)
						{
							CodeCacheManager.InvalidatePageCodes(id, NorvoFen.RuntimeBusinessLogic.Code.Rendering.PageDirtyReason.Unknown, parameterInfo.VersioningVersion);
						}

						Webbing.Pages.WebPage page = WebProject.PageManager.GetPageByID(id);

						// IDs that no longer resolve to a page are skipped without a message.
						if (page != null)
						{
							CreatePage(page);
						}
					}

					if (_plugIn != null)
					{
						_plugIn.OnRenderEnd(this);
					}
					if (pipelineExtender != null)
					{
						pipelineExtender.OnRenderItem(null, "OnRenderEnd", this);
					}

					// Indexing [0] is safe because the list was checked for being non-empty. Only
					// the first page's project folder has its flag reset.
					Webbing.Pages.WebPage firstPage = WebProject.PageManager.GetPageByID(parameterInfo.PageIDs[0]);
					if (firstPage != null)
					{
						firstPage.ProjectFolder.BuildStateModified = false;
					}
				}
				// The project-level flag is reset even when no pages were built.
				WebProject.BuildStateModified = false;

				using (RenderFileOperationManager fileManager = new RenderFileOperationManager(WebProject, _publishManager, parameterInfo.VersioningVersion))
				{
					// Registering the engine here lets the manager reach OnProcessDelete,
					// OnProcessCopy, DoCopyFile, DoDeleteFile and the other callback members
					// below.
					fileManager.NotifySink = this;
					fileManager.Implementation = this;
					fileManager.GuiServices = _guiServices;
					fileManager.RenderGui = _gui;
					fileManager.PlugInHost = _gui.PlugInHost;

					// Deletes run only on request; the empty type array is passed as the filter
					// for GetAllDirtyJobs.
					if (parameterInfo.WantProcessNonCopyJobs)
					{
						// flush all deletes
						RenderFileOperationJobInfoCollection deleteJobs = fileManager.GetAllDirtyJobs(RenderFileOperationType.Delete, new Webbing.Managers.FileOperationOriginalType[] { });
						if (deleteJobs != null && deleteJobs.Count > 0)
						{
							_gui.SetProgressText(Resources.Str_RenderEngine_FilesAndImagesToDelete);
							_gui.PageCount = deleteJobs.Count;
							// Jobs are taken from index 0 and removed only after ProcessJob and
							// Delete succeed, so a throwing job stays in the collection and its
							// record is not deleted.
							while (deleteJobs.Count > 0)
							{
								RenderFileOperationJobInfo deleteJobInfo = deleteJobs[0];
								fileManager.ProcessJob(deleteJobInfo);
								deleteJobInfo.Delete();
								deleteJobs.RemoveAt(0);
							}
						}
					}

					// now, flush all copy jobs
					RenderFileOperationJobInfoCollection copyJobs = parameterInfo.JobsToCopy;
					if (copyJobs.Count > 0)
					{
						_gui.SetProgressText(Resources.Str_RenderEngine_FilesAndImagesToCopy);
						_gui.PageCount = copyJobs.Count;
						// The loop empties the caller's own JobsToCopy collection, since copyJobs
						// is the same instance.
						while (copyJobs.Count > 0)
						{
							RenderFileOperationJobInfo renderJobInfo = copyJobs[0];
							fileManager.ProcessJob(renderJobInfo);
							renderJobInfo.Delete();
							copyJobs.RemoveAt(0);
						}
					}
				}
			}
			finally
			{
				((ILogTargetSimple)Log).Log(Resources.Str_RenderEngine_StartingFinalizing);

				// Can be null when an exception was thrown before the publish manager was created.
				if (_publishManager != null)
				{
					_publishManager.FlushJobs();
				}
				FlushPageBuiltStates();

				// flush all
				CodeCacheManager.FlushQueryProvider();
				WebProject.PageManager.SwitchToQueryProviderForRendering(0);
				WebProject.AttributeManager.SwitchToQueryProviderForRendering(0);

				StoreBuildFinishedDirtyReason();

				WebProject.DependencyManager.FlushDirtyReasons();

				((ILogTargetSimple)Log).Log(Resources.Str_RenderEngine_FinalizationFinished);

				// Outside Process, VersioningVersion therefore reports UnknownVersion.
				_versioningVersion = Webbing.OperationalAspects.Versioning.VersioningVersion.UnknownVersion;
			}
		}

		public WebProject WebProject
		{
			get
			{
				return _webProject;
			}
		}

		public IRenderGui Gui
		{
			get
			{
				return _gui;
			}
		}

		public ILogTarget Log
		{
			get
			{
				return _log;
			}
		}

		public IRenderEvents Events
		{
			get
			{
				return _events;
			}
		}

		public Webbing.Pages.WebPageCollection NavigationPath
		{
			get
			{
				return _navigationPath;
			}
		}

		public RenderCodeCacheManager CodeCacheManager
		{
			get
			{
				// Created lazily; the constructor's flush call already triggers creation.
				if (_codeCacheManager == null)
				{
					_codeCacheManager = new RenderCodeCacheManager(WebProject);
				}

				return _codeCacheManager;
			}
		}

		public NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning.VersioningVersion VersioningVersion
		{
			get
			{
				return _versioningVersion;
			}
		}

		public PageItemRetrieveReleaseMode PageItemsGetReleaseKind
		{
			get
			{
				// Only CurrentVersion restricts page items to released ones; any other version,
				// including UnknownVersion, also sees unreleased items.
				if (_versioningVersion != Webbing.OperationalAspects.Versioning.VersioningVersion.CurrentVersion)
				{
					return PageItemRetrieveReleaseMode.ReleasedAndUnreleased;
				}
				else
				{
					return PageItemRetrieveReleaseMode.OnlyReleased;
				}
			}
		}

		/// <summary>
		/// Runs the same cleanup as Dispose when Dispose was never called; Dispose suppresses this
		/// finalizer.
		/// </summary>
		~RenderEngine()
		{
			DoDispose();
		}

		/// <summary>
		/// Project folders are skipped entirely: they get no render, no copy job and no progress
		/// step. For other pages the path from GetPathToRootPages is stored in reversed order.
		/// </summary>
		private void CreatePage(WebPage page)
		{
			_navigationPath.Clear();
			if (!page.IsProjectFolder)
			{
				_navigationPath.AddRange(
					WebProject.PageManager.GetPathToRootPages(page.ProjectFolder, page.ID));
				_navigationPath.Reverse();

				_gui.SetProgressText(Resources.Str_RenderEngine_NumberOfPagesToBuild);
				((ILogTargetSimple)Log).Log(string.Format(Resources.Str_RenderEngine_BuildingPage, page.Name));

				// Checked and logged once per page, not once per build.
				if (_templateLinks != null && _templateLinks.Length > 1 && !_canRenderMultipleTemplates)
				{
					((ILogTargetSimple)Log).LogWarning(Resources.Str_RenderEngine_OtherTemplateProjectsWillBeIgnored);
				}

				if (_templateLinks != null)
				{
					foreach (Webbing.Entities.WebSettingsTemplateLink templateLink in _templateLinks)
					{
						// With three links and no multi-template licence, only the link marked
						// IsPrimary is rendered; with the licence, all three are.
						if (_canRenderMultipleTemplates || templateLink.IsPrimary)
						{
							// Each RenderPage gets its own RenderPage instance, and the plug-in
							// and extender start/end hooks wrap each template render.
							RenderPage renderPage = new RenderPage(this, page, templateLink, Log, _versioningVersion);

							if (_plugIn != null)
							{
								_plugIn.OnRenderStartPage(renderPage);
							}
							IRenderingPipelineExtender pipelineExtender = PipelineExtender;
							if (pipelineExtender != null)
							{
								pipelineExtender.OnRenderItem(null, "OnRenderStartPage", renderPage);
							}

							if (Gui != null)
							{
								_log.Log(LogLevel.BelowNormal, string.Format(Resources.Str_RenderEngine_TemplateName, templateLink.SymbolicName));
							}
							renderPage.CreatePage();

							if (Gui != null)
							{
								// Checked between template renders, so a stop request takes effect
								// before the next template of the same page.
								_gui.CheckAsyncStopProcessing();
							}
							if (_plugIn != null)
							{
								_plugIn.OnRenderEndPage(renderPage);
							}
							// Re-fetched because the host may return a different extender after
							// rendering.
							pipelineExtender = PipelineExtender;
							if (pipelineExtender != null)
							{
								pipelineExtender.OnRenderItem(null, "OnRenderEndPage", renderPage);
							}
						}
					}
				}

				// Only the current version queues a copy job and advances the page progress, so
				// builds of other versions leave the counter unchanged.
				if (VersioningVersion == Webbing.OperationalAspects.Versioning.VersioningVersion.CurrentVersion)
				{
					_publishManager.AddTodoJobCopyPage(page);
					if (Gui != null)
					{
						_gui.IncPage();
					}
				}
			}
		}

		private void StoreBuildStartedDirtyReason()
		{
			Webbing.Dependencies.WebDependencyManager dependencyManager = WebProject.DependencyManager;
			dependencyManager.StoreDirtyReason("--------------------");
			dependencyManager.StoreDirtyReason(Resources.Str_RenderEngine_BuildStarted);
		}

		private void StoreBuildFinishedDirtyReason()
		{
			Webbing.Dependencies.WebDependencyManager dependencyManager = WebProject.DependencyManager;
			dependencyManager.StoreDirtyReason(Resources.Str_RenderEngine_BuildFinished);
			dependencyManager.StoreDirtyReason("--------------------");
		}

		/// <summary>
		/// Shared by Dispose and the finalizer; nulling _interpreter makes a second call skip the
		/// dispose.
		/// </summary>
		private void DoDispose()
		{
			CodeCacheManager.FlushQueryProvider();

			if (_interpreter != null)
			{
				_interpreter.Dispose();
				_interpreter = null;
			}
		}

		/// <summary>
		/// If the destination path (AbsolutePath2) is a processable template file, this reads the
		/// source (AbsolutePath1), transforms it and writes it to the destination. It returns true
		/// so OnProcessCopy skips its copy or generate log line.
		/// </summary>
		private bool CheckAndProcessProcessableTemplateFile(RenderFileOperationJobInfo job)
		{
			if (_processor.IsProcessableJob(new FileInfo(job.AbsolutePath2)))
			{
				string text = NorvoFen.RuntimeBase.Code.Sys.UnicodeString.ReadTextFile(new FileInfo(job.AbsolutePath1));

				text = _processor.Process(text, new FileInfo(job.AbsolutePath2));

				NorvoFen.RuntimeBase.Code.Sys.UnicodeString.WriteTextFile(new FileInfo(job.AbsolutePath2), text);

				return true;
			}
			return false;
		}

		private void FlushPageBuiltStates()
		{
			// Skips the database call when no page was reported.
			if (_pageBuiltStatePageIDs.Count > 0)
			{
				WebProject.DependencyManager.SetPagesBuilt(_pageBuiltStatePageIDs.ToArray());
				_pageBuiltStatePageIDs.Clear();
			}
		}

		/// <summary>
		/// Only records the ID; it is persisted when Process finishes.
		/// </summary>
		public void SetPageBuilt(WebPage page)
		{
			_pageBuiltStatePageIDs.Add(page.ID);
		}

		private void PublishManager_PublishJobsAdded(object sender, PublishJobsAddedEventArgs e)
		{
			if (PublishJobsAdded != null)
			{
				PublishJobsAdded(sender, e);
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			DoDispose();
			GC.SuppressFinalize(this);
		}

		#endregion

		#region ICopyFileEventsSink Members

		public void OnProcessDelete(RenderFileOperationJobInfo job)
		{
			IRenderingPipelineExtender pipelineExtender = PipelineExtender;
			if (pipelineExtender != null)
			{
				pipelineExtender.OnProcessedJob("OnProcessDelete", job);
			}

			((ILogTargetSimple)_gui).Log(string.Format(Resources.Str_RenderEngine_DeletingFileInTheOutputFolder, new FileInfo(job.AbsolutePath1).Name));
			// Deletes advance the progress bar that Process sized to the delete job count.
			_gui.IncPage();
			_gui.CheckAsyncStopProcessing();

		}

		public void OnProcessedDelete(RenderFileOperationJobInfo job)
		{
			IRenderingPipelineExtender pipelineExtender = PipelineExtender;
			if (pipelineExtender != null)
			{
				pipelineExtender.OnProcessedJob("OnProcessedDelete", job);
			}
		}

		public void OnProcessCopy(RenderFileOperationJobInfo job)
		{
			IRenderingPipelineExtender pipelineExtender = PipelineExtender;
			if (pipelineExtender != null)
			{
				pipelineExtender.OnProcessedJob("OnProcessCopy", job);
			}

			// Processed template files log nothing here but still advance the progress below.
			if (!CheckAndProcessProcessableTemplateFile(job))
			{
				if (job.ConvertToPdf)
				{
					((ILogTargetSimple)_gui).Log(string.Format(Resources.Str_RenderEngine_GeneratingFile, new FileInfo(job.AbsolutePath2).Name));
				}
				else
				{
					((ILogTargetSimple)_gui).Log(string.Format(Resources.Str_RenderEngine_CopyingFile, new FileInfo(job.AbsolutePath2).Name));
				}
			}
			_gui.IncPage();
			_gui.CheckAsyncStopProcessing();

		}

		public void OnProcessedCopy(RenderFileOperationJobInfo job)
		{
			IRenderingPipelineExtender pipelineExtender = PipelineExtender;
			if (pipelineExtender != null)
			{
				pipelineExtender.OnProcessedJob("OnProcessedCopy", job);
			}
		}

		/// <summary>
		/// Skipped files log and check for a stop request but do not advance the page progress.
		/// </summary>
		public void OnSkippedUnchangedCopyFile(RenderFileOperationJobInfo job)
		{
			IRenderingPipelineExtender pipelineExtender = PipelineExtender;
			if (pipelineExtender != null)
			{
				pipelineExtender.OnProcessedJob("OnSkippedUnchangedCopyFile", job);
			}

			((ILogTargetSimple)_gui).Log(string.Format(Resources.Str_RenderEngine_SkippedFileBecauseItWasNotModified, new FileInfo(job.AbsolutePath2).Name));
			_gui.CheckAsyncStopProcessing();

		}

		#endregion

		#region IRenderFileOperationManagerNotifySink Members

		public ILogTargetSimple LogTarget
		{
			get
			{
				return _gui;
			}
		}

		#endregion

		#region IRenderFileOperationImplementation Members

		public bool QueryWantCopyFile(RenderFileOperationJobInfo job)
		{
			IRenderingPipelineExtender pipelineExtender = PipelineExtender;
			if (pipelineExtender == null)
			{
				// Without an extender, no copy is requested; otherwise the extender's result is
				// converted to a bool.
				return false;
			}
			else
			{
				return Zeta.EnterpriseLibrary.Common.ConvertHelper.ToBoolean(pipelineExtender.OnAction("QueryWantCopyFile", job));
			}
		}

		/// <summary>
		/// With force set, the copy is unconditional and reports true; otherwise the result is
		/// CopyFileIfNewer's. The engine is passed in as the progress sink, which reaches
		/// OnProgress.
		/// </summary>
		public bool DoCopyFile(FileInfo filePath, FileInfo destinationFilePath, bool force)
		{
			if (force)
			{
				ProducerFileHelper.CopyFile(filePath, destinationFilePath, this);
				return true;
			}
			else
			{
				return ProducerFileHelper.CopyFileIfNewer(filePath, destinationFilePath, this);
			}
		}

		public void DoDeleteFile(FileInfo sourceFilePath)
		{
			if (sourceFilePath.Exists)
			{
				Zeta.EnterpriseLibrary.Common.IO.SafeFileOperations.SafeDeleteFile(sourceFilePath);
				// After the delete, the containing folder is removed if it has no files and no
				// subfolders left. Only that one level is removed; empty parent folders remain.
				if (sourceFilePath.Directory != null && sourceFilePath.Directory.GetFiles().Length <= 0 && sourceFilePath.Directory.GetDirectories().Length <= 0)
				{
					sourceFilePath.Directory.Delete();
				}
			}
		}

		/// <summary>
		/// The byte counts are ignored; progress callbacks only serve as stop-request checkpoints
		/// during long copies.
		/// </summary>
		public void OnProgress(string sourcePath, string destinationPath, int totalBytes, int bytesCopied)
		{
			if (_gui != null)
			{
				_gui.CheckAsyncStopProcessing();
			}
		}

		#endregion
	}
}
