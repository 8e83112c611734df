/*
 * Runs one build of a web project and then publishes the output. Process records the versioning
 * version and switches the code cache, page manager and attribute manager to query providers sized
 * by the page count. It renders each requested page once per usable template link, can generate
 * RSS feeds, and then runs delete jobs before copy jobs through a RenderFileOperationManager. The
 * engine registers itself as that manager's notify sink and implementation, so the manager calls
 * back into the OnProcess*, Do* and Query* members for logging, progress, template-file processing
 * and the file copies and deletes themselves. The finally block flushes queued publish jobs,
 * page-built states, query providers and dirty reasons, and resets the version to unknown, so the
 * per-build state lasts for one Process call.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core
{
	using System;
	using System.IO;
	using Ralvenor.EnterpriseLibrary.Common;
	using Ralvenor.EnterpriseLibrary.Common.Collections;
	using Ralvenor.EnterpriseLibrary.Common.IO;
	using RuntimeBase.Code.Collections;
	using RuntimeBase.Code.Model;
	using RuntimeBase.Code.Sys;
	using Code.AppHost;
	using Code.Gui;
	using Code.Licensing;
	using Code.Publishing;
	using Code.Rendering.Caching;
	using Code.Rendering.Rss;
	using Code.Sys;
	using Code.Template.Entities;
	using Code.Webbing.Entities;
	using Code.Webbing.OperationalAspects.Versioning;
	using Code.Webbing.Pages;
	using Code.Webbing.PageItems;
	using Code.Webbing.Projects;
	using NorvoFen.PlugInConnector;
	using Code.Rendering.FileOperations;
	using Code.Webbing.Dependencies;
	using Properties;

	public class RenderEngine : IDisposable, ICopyFileEventsSink,
		IRenderFileOperationManagerNotifySink,
		IRenderFileOperationImplementation
	{
		/// <summary>
		/// Re-raised from the PublishFileOperationManager created in each Process call, passing on
		/// that manager's sender and arguments unchanged.
		/// </summary>
		public event EventHandler<PublishJobsAddedEventArgs> PublishJobsAdded;

		private readonly WebProject _webProject;
		private readonly IRenderGui _gui;
		private readonly ILogTarget _log;
		private readonly IRenderEvents _events;
		private readonly IGuiServices _guiServices;

		/// <summary>
		/// Refilled for each rendered page in createPage and emptied for project-folder pages, so
		/// it holds only the path of the page currently being built.
		/// </summary>
		private readonly WebPageCollection _navigationPath = new WebPageCollection();
		private RenderCodeCacheManager _codeCacheManager;
		private VersioningVersion _versioningVersion;
		private RenderInterpreter _interpreter;
		private IRenderPlugIn _plugIn;
		private readonly TemplateFileProcessor _processor;
		private readonly WebSettingsTemplateLinkCollection _templateLinks;
		/// <summary>
		/// Page IDs gathered through SetPageBuilt while rendering and written in one batch at the
		/// end of Process; being a set, repeated IDs are stored once.
		/// </summary>
		private readonly Set<int> _pageBuiltStatePageIDs = new Set<int>();
		/// <summary>
		/// Fixed at construction from the license: when false, createPage renders only the primary
		/// template link.
		/// </summary>
		private readonly bool _canRenderMultipleTemplates;
		/// <summary>
		/// Replaced on every Process call; createPage and createRss queue copy jobs on it, so they
		/// are only usable while Process runs.
		/// </summary>
		private PublishFileOperationManager _publishManager;

		public RenderEngine(WebProject webProject, IRenderGui gui, IRenderEvents events, IGuiServices guiServices)
		{
			_webProject = webProject;
			_gui = gui;
			// The GUI object also serves as the log target.
			_log = gui;
			_events = events;
			_guiServices = guiServices;
			_interpreter = new RenderInterpreter(webProject); /// we always have this, even if we use an addin
			_processor = new TemplateFileProcessor(this);

			_templateLinks = new WebSettingsTemplateLinkCollection(webProject.Settings.ActiveTemplateLinks);
			_plugIn = _interpreter; /// as default, but may be overridden
			this.CodeCacheManager.FlushQueryProvider();
			_canRenderMultipleTemplates = LicensingManager.Current.HasLicenseCode(LicenseCodes.Enterprise | LicenseCodes.Universal);
		}

		#region Properties

		public IRenderPlugIn PlugIn
		{
			get { return _plugIn; }
			set { _plugIn = value; }
		}

		public NorvoFen.PlugInConnector.IRenderingPipelineExtender PipelineExtender
		{
			get { return Host.Current.PlugInManager.GetRenderingPipelineExtender(); }
		}

		public WebProject WebProject
		{
			get { return _webProject; }
		}

		public IRenderGui Gui
		{
			get { return _gui; }
		}

		public ILogTarget Log
		{
			get { return _log; }
		}

		public IRenderEvents Events
		{
			get { return _events; }
		}

		/// <summary>
		/// This member is vitally important for the build go work correctly, because it
		/// stores the page navigation path.
		/// </summary>
		public WebPageCollection NavigationPath
		{
			get { return _navigationPath; }
		}

		/// <summary>
		/// Created lazily on first access, which happens in the constructor, in Process and in
		/// doDispose.
		/// </summary>
		public RenderCodeCacheManager CodeCacheManager
		{
			get
			{
				if (_codeCacheManager == null)
					_codeCacheManager = new RenderCodeCacheManager(this.WebProject);

				return _codeCacheManager;
			}
		}

		public VersioningVersion VersioningVersion
		{
			get { return _versioningVersion; }
		}

		/// <summary>
		/// Only the current version restricts page items to released ones; any other version,
		/// including the unknown version left outside Process, also returns unreleased items.
		/// </summary>
		public PageItemRetrieveReleaseMode PageItemsGetReleaseKind
		{
			get
			{
				if (_versioningVersion != VersioningVersion.CurrentVersion)
					return PageItemRetrieveReleaseMode.ReleasedAndUnreleased;
				else
					return PageItemRetrieveReleaseMode.OnlyReleased;
			}
		}

		public bool MakeAllRenderedUrlsAbsolute { get; set; }

		#endregion

		#region Methods

		public void Process(RenderEngineParameterInfo parameterInfo)
		{
			// Set first because page rendering, PageItemsGetReleaseKind and the copy-job checks in
			// createPage and createRss all read it.
			_versioningVersion = parameterInfo.VersioningVersion;

			// Together with storeBuildFinishedDirtyReason in the finally block, this brackets the
			// dirty reasons recorded during the build.
			storeBuildStartedDirtyReason();
			try
			{
				// The providers are sized by the number of pages to render and are switched back
				// with 0 in the finally block.
				this.CodeCacheManager.SwitchToQueryProvider(parameterInfo.PageIDs.Count);
				this.WebProject.PageManager.SwitchToQueryProviderForRendering(parameterInfo.PageIDs.Count);
				this.WebProject.AttributeManager.SwitchToQueryProviderForRendering(parameterInfo.PageIDs.Count);
				if (parameterInfo.WantClearRenderCache)
				{
					this.CodeCacheManager.RemoveCachedItemsFromDatabase();
				}

				_publishManager = new PublishFileOperationManager(this.WebProject, _versioningVersion)
				{
					GuiServices = _guiServices,
					RenderGui = this.Gui
				};
				_publishManager.PublishJobsAdded += publishManager_PublishJobsAdded;

				// With no page IDs, the plug-in and pipeline start and end hooks are skipped, but
				// RSS generation and the publishing phases still run.
				if (!IntCollection.IsNullOrEmpty(parameterInfo.PageIDs))
				{
					if (_plugIn != null)
						_plugIn.OnRenderStart(this);

					IRenderingPipelineExtender pipelineExtender = this.PipelineExtender;
					if (pipelineExtender != null)
						pipelineExtender.OnRenderItem(null, "OnRenderStart", this);

					///
					/// render pages
					///
					_gui.SetProgressText(Resources.Str_RenderEngine_PagesToCopy);
					_gui.PageCount = parameterInfo.PageIDs.Count;
					foreach (int pageID in parameterInfo.PageIDs)
					{
						if (parameterInfo.WantClearRenderCache)
						{
							// Clearing the render cache also invalidates each page's cached codes,
							// with an unknown dirty reason, before that page is built.
							this.CodeCacheManager.InvalidatePageCodes(pageID, PageDirtyReason.Unknown, parameterInfo.VersioningVersion);
						}

						var page = this.WebProject.PageManager.GetPageByID(pageID);
						// IDs that no longer resolve to a page are skipped without any log entry.
						if (page != null)
							createPage(page);
					}

					if (_plugIn != null)
						_plugIn.OnRenderEnd(this);

					if (pipelineExtender != null)
						pipelineExtender.OnRenderItem(null, "OnRenderEnd", this);

					// Only the project folder of the first listed page has its BuildStateModified
					// flag reset.
					var firstPage = this.WebProject.PageManager.GetPageByID(parameterInfo.PageIDs[0]);
					if (firstPage != null)
						firstPage.ProjectFolder.BuildStateModified = false;
				}

				if (parameterInfo.GenerateRssIfApplicable)
				{
					if (this.WebProject.Settings.RssGenerationOption != RssGenerationOption.NoRss)
					{
						// Feeds are built against the primary template project, so without a
						// primary link only a warning is logged and no feed is generated.
						var templateLink = _templateLinks.Primary;
						if (DBObjectBase.IsNullOrEmpty(templateLink))
						{
							Log.LogWarning(Resources.Str_RenderEngine_NoPrimaryTemplateForRSS);
						}
						else
						{
							if (this.WebProject.RssManager.NeedGenerateRss)
							{
								_gui.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingRSSFeed);
								_gui.PageCount = -1;
								Log.Log(Resources.SR_RenderEngine_Process_GeneratingRSSFeed2);

								var pages = this.WebProject.RssManager.GetAllRssRelevantPages();

								// When no page is RSS-relevant, createRss still runs once with a
								// null page; otherwise it runs once per page.
								if (pages == null || pages.Count <= 0)
								{
									createRss(null, parameterInfo.VersioningVersion, templateLink.TemplateProject);
								}
								else
								{
									foreach (WebPage page in pages)
									{
										createRss(page, parameterInfo.VersioningVersion, templateLink.TemplateProject);
									}
								}
							}
						}
					}
				}

				this.WebProject.BuildStateModified = false;

				///
				/// handle publishing
				///
				var publishManager = new RenderFileOperationManager(this.WebProject, _publishManager, parameterInfo.VersioningVersion);

				// The manager is disposed after both the delete and the copy phase, whether they
				// finish or throw.
				using (publishManager)
				{
					publishManager.NotifySink = this;
					publishManager.Implementation = this;
					publishManager.GuiServices = _guiServices;
					publishManager.RenderGui = _gui;
					publishManager.PlugInHost = _gui.PlugInHost;

					// Delete jobs run only on request; each job is processed, its record deleted
					// and then removed from the head of the list. For example, with 3 jobs the
					// progress count is 3 and the loop runs three times until the list is empty.
					if (parameterInfo.WantProcessNonCopyJobs)
					{
						var deleteJobs = publishManager.GetAllDirtyJobs(RenderFileOperationType.Delete);
						if (deleteJobs != null && deleteJobs.Count > 0)
						{
							_gui.SetProgressText(Resources.Str_RenderEngine_FilesAndImagesToDelete);
							_gui.PageCount = deleteJobs.Count;

							while (deleteJobs.Count > 0)
							{
								var job = deleteJobs[0];
								publishManager.ProcessJob(job);
								job.Delete();
								deleteJobs.RemoveAt(0);
							}
						}
					}

					///
					/// process only dirty copy-jobs. Because Copy-jobs can cause non-copy-jobs
					/// to become copy-jobs, and therefore depend on changes of the current copy-jobs,
					/// it is necessary to process all non-copy-jobs before any copy jobs. This means,
					/// during the processing of the non-copy-jobs, copy-jobs may become dirty, too.
					///
					RenderFileOperationJobInfoCollection copyJobs = parameterInfo.JobsToCopy;
					// The copy list comes from the caller and is emptied by this loop in the same
					// head-first way as the delete jobs.
					if (copyJobs.Count > 0)
					{
						_gui.SetProgressText(Resources.Str_RenderEngine_FilesAndImagesToCopy);
						_gui.PageCount = copyJobs.Count;

						while (copyJobs.Count > 0)
						{
							var job = copyJobs[0];
							publishManager.ProcessJob(job);
							job.Delete();
							copyJobs.RemoveAt(0);
						}
					}
				}
			}
			finally
			{
				// Runs on success and on any exception, so providers and versioning state are
				// always reset before Process returns.
				Log.Log(Resources.Str_RenderEngine_StartingFinalizing);

				// Null when an exception is thrown before the publish manager was created in this
				// call.
				if (_publishManager != null)
					_publishManager.FlushJobs();

				// Page-built states are written only after the queued publish jobs have been
				// flushed.
				flushPageBuiltStates();

				this.CodeCacheManager.FlushQueryProvider();
				this.WebProject.PageManager.SwitchToQueryProviderForRendering(0);
				this.WebProject.AttributeManager.SwitchToQueryProviderForRendering(0);
				storeBuildFinishedDirtyReason();
				this.WebProject.DependencyManager.FlushDirtyReasons();

				Log.Log(Resources.Str_RenderEngine_FinalizationFinished);

				// Resetting the version makes PageItemsGetReleaseKind return released and
				// unreleased items again until the next Process call.
				_versioningVersion = VersioningVersion.UnknownVersion;
			}
		}

		public void Dispose()
		{
			doDispose();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The finalizer runs the same cleanup when Dispose was not called; Dispose suppresses it.
		/// </summary>
		~RenderEngine()
		{
			doDispose();
		}

		private void createPage(WebPage page)
		{
			_navigationPath.Clear();
			// Project-folder pages are not rendered, queue no copy job and do not advance
			// progress.
			if (!page.IsProjectFolder)
			{
				_navigationPath.AddRange(this.WebProject.PageManager.GetPathToRootPages(page.ProjectFolder, page.ID));

				///
				/// It makes sense (we need the root-pages first to provide them in special script
				/// variables) to invert the order.
				///
				_navigationPath.Reverse();

				_gui.SetProgressText(Resources.Str_RenderEngine_NumberOfPagesToBuild);
				Log.Log(string.Format(Resources.Str_RenderEngine_BuildingPage, page.Name));

				// Without the license, this warning is logged once for every page built while more
				// than one template link exists.
				if (_templateLinks != null && _templateLinks.Count > 1 && !_canRenderMultipleTemplates)
				{
					Log.LogWarning(Resources.Str_RenderEngine_OtherTemplateProjectsWillBeIgnored);
				}

				RenderPage renderPage;
				IRenderingPipelineExtender pipelineExtender;

				if (_templateLinks != null)
				{
					foreach (WebSettingsTemplateLink templateLink in _templateLinks)
					{
						// For example, with three links and no license only the link marked
						// primary gets a RenderPage; with the license all three are rendered in
						// turn.
						if (_canRenderMultipleTemplates ||
							templateLink.IsPrimary)
						{
							renderPage = new RenderPage(this, page, templateLink, this.Log, _versioningVersion);

							if (_plugIn != null)
							{
								_plugIn.OnRenderStartPage(renderPage);
							}

							pipelineExtender = this.PipelineExtender;
							if (pipelineExtender != null)
							{
								pipelineExtender.OnRenderItem(
									null,
									"OnRenderStartPage",
									renderPage);
							}

							if (this.Gui != null)
								_gui.Log(LogLevel.BelowNormal,
									string.Format(Resources.Str_RenderEngine_TemplateName, templateLink.SymbolicName));

							renderPage.CreatePage();

							// Gives the GUI a chance to stop the build after each template
							// rendering.
							if (this.Gui != null)
								_gui.CheckAsyncStopProcessing();

							if (_plugIn != null)
							{
								_plugIn.OnRenderEndPage(renderPage);
							}

							pipelineExtender = this.PipelineExtender;
							if (pipelineExtender != null)
							{
								pipelineExtender.OnRenderItem(
									null,
									"OnRenderEndPage",
									renderPage);
							}
						}
					}
				}

				// Only a build of the current version queues the page for copying and advances
				// progress; other versions are rendered but not published.
				if (this.VersioningVersion == VersioningVersion.CurrentVersion)
				{
					_publishManager.AddTodoJobCopyPage(page);
					if (this.Gui != null)
						_gui.IncPage();
				}
			}
		}

		private void createRss(WebPage page, VersioningVersion versioningVersion, TemplateProject templateProject)
		{
			// The generator gets a default rendering context and this engine as its engine.
			var rssGenerator = new RssGenerator(this.WebProject, page, versioningVersion, templateProject, _gui, this, default(RenderingContext));
			var file = rssGenerator.CreateRss();
			if (file != null)
			{
				if (this.VersioningVersion == VersioningVersion.CurrentVersion)
				{
					_publishManager.AddTodoJobCopy(file);
					if (this.Gui != null)
						_gui.IncPage();
				}
			}

			// The build date is updated even when no file was produced or the version was not
			// current.
			this.WebProject.RssManager.LatestBuildDate = DateTime.Now;
		}

		private void storeBuildStartedDirtyReason()
		{
			WebDependencyManager dependencyManager = this.WebProject.DependencyManager;
			// The separator comes before the start marker here and after the finish marker, so the
			// two pairs enclose the build's entries.
			dependencyManager.StoreDirtyReason(@"--------------------");
			dependencyManager.StoreDirtyReason(Resources.Str_RenderEngine_BuildStarted);
		}

		private void storeBuildFinishedDirtyReason()
		{
			WebDependencyManager dependencyManager = this.WebProject.DependencyManager;
			dependencyManager.StoreDirtyReason(Resources.Str_RenderEngine_BuildFinished);
			dependencyManager.StoreDirtyReason(@"--------------------");
		}

		private void doDispose()
		{
			// Setting _interpreter to null lets a second call skip disposal, but the code cache
			// flush runs on every call.
			this.CodeCacheManager.FlushQueryProvider();

			if (_interpreter != null)
			{
				_interpreter.Dispose();
				_interpreter = null;
			}
		}

		/// <summary>
		/// The destination path decides whether the job is a processable template file. If it is,
		/// the source text is read, run through the processor and written to the destination with
		/// the host's encoding and BOM settings, and true is returned.
		/// </summary>
		private bool checkAndProcessProcessableTemplateFile(RenderFileOperationJobInfo job)
		{
			if (_processor.IsProcessableJob(new FileInfo(job.AbsolutePath2)))
			{
				var content = UnicodeString.ReadTextFile(new FileInfo(job.AbsolutePath1));
				content = _processor.Process(
					content,
					new FileInfo(job.AbsolutePath2));

				UnicodeString.WriteTextFile(
					new FileInfo(job.AbsolutePath2),
					content,
					Host.Current.WrittenTextFileEncoding,
					Host.Current.WriteTextFilesWithBomIfApplicable,
					UnicodeString.HtmlCharSetChange.AdaptBomIfApplicable);

				return true;
			}

			return false;
		}

		private void flushPageBuiltStates()
		{
			if (_pageBuiltStatePageIDs.Count > 0)
			{
				// All collected IDs go to the dependency manager in one call; clearing afterwards
				// makes the next Process call start empty.
				this.WebProject.DependencyManager.SetPagesBuilt(_pageBuiltStatePageIDs.ToArray());
				_pageBuiltStatePageIDs.Clear();
			}
		}

		/// <summary>
		/// Only records the ID; nothing is persisted until flushPageBuiltStates runs at the end of
		/// Process.
		/// </summary>
		public void SetPageBuilt(WebPage page)
		{
			_pageBuiltStatePageIDs.Add(page.ID);
		}

		private void publishManager_PublishJobsAdded(object sender, PublishJobsAddedEventArgs e)
		{
			// Copying the delegate to a local keeps a handler removed between the null check and
			// the call from causing a null invocation.
			var pa = PublishJobsAdded;
			if (pa != null)
			{
				pa(sender, e);
			}
		}

		#endregion

		#region ICopyFileSink Members

		public void OnProcessDelete(RenderFileOperationJobInfo job)
		{
			IRenderingPipelineExtender pipelineExtender = this.PipelineExtender;
			if (pipelineExtender != null)
			{
				pipelineExtender.OnProcessedJob(
					"OnProcessDelete",
					job);
			}

			// Logs the source file name, since a delete job has no destination.
			_gui.Log(string.Format(Resources.Str_RenderEngine_DeletingFileInTheOutputFolder, new FileInfo(job.AbsolutePath1).Name));
			_gui.IncPage();
			_gui.CheckAsyncStopProcessing();
		}

		public void OnProcessedDelete(RenderFileOperationJobInfo job)
		{
			IRenderingPipelineExtender pipelineExtender = this.PipelineExtender;
			if (pipelineExtender != null)
			{
				pipelineExtender.OnProcessedJob(
					"OnProcessedDelete",
					job);
			}
		}

		public void OnProcessCopy(RenderFileOperationJobInfo job)
		{
			IRenderingPipelineExtender pipelineExtender = this.PipelineExtender;
			if (pipelineExtender != null)
			{
				pipelineExtender.OnProcessedJob(
					"OnProcessCopy",
					job);
			}

			// When the file was handled as a template, neither the copy nor the generation message
			// is logged; progress advances in every case.
			if (!checkAndProcessProcessableTemplateFile(job))
			{
				if (job.ConvertToPdf)
				{
					_gui.Log(string.Format(Resources.Str_RenderEngine_GeneratingFile, new FileInfo(job.AbsolutePath2).Name));
				}
				else
				{
					_gui.Log(string.Format(Resources.Str_RenderEngine_CopyingFile, new FileInfo(job.AbsolutePath2).Name));
				}
			}

			_gui.IncPage();
			_gui.CheckAsyncStopProcessing();
		}

		public void OnProcessedCopy(RenderFileOperationJobInfo job)
		{
			IRenderingPipelineExtender pipelineExtender = this.PipelineExtender;
			if (pipelineExtender != null)
			{
				pipelineExtender.OnProcessedJob(
					"OnProcessedCopy",
					job);
			}
		}

		public void OnSkippedUnchangedCopyFile(RenderFileOperationJobInfo job)
		{
			IRenderingPipelineExtender pipelineExtender = this.PipelineExtender;
			if (pipelineExtender != null)
			{
				pipelineExtender.OnProcessedJob(
					"OnSkippedUnchangedCopyFile",
					job);
			}

			_gui.Log(string.Format(Resources.Str_RenderEngine_SkippedFileBecauseItWasNotModified, new FileInfo(job.AbsolutePath2).Name));
			_gui.CheckAsyncStopProcessing();
		}

		public ILogTargetSimple LogTarget
		{
			get { return _gui; }
		}

		/// <summary>
		/// Without a pipeline extender the answer is false; otherwise the extender's result is
		/// converted to a boolean.
		/// </summary>
		public bool QueryWantCopyFile(RenderFileOperationJobInfo job)
		{
			IRenderingPipelineExtender pipelineExtender = this.PipelineExtender;
			if (pipelineExtender != null)
			{
				return ConvertHelper.ToBoolean(pipelineExtender.OnAction(
					"QueryWantCopyFile",
					job));
			}

			return false;
		}

		/// <summary>
		/// A forced copy always reports true; otherwise the result of copying only newer files is
		/// returned. This engine is passed as the events sink, so OnProgress receives the copy
		/// callbacks.
		/// </summary>
		public bool DoCopyFile(FileInfo filePath, FileInfo destinationFilePath, bool force)
		{
			if (force)
			{
				ProducerFileHelper.CopyFile(filePath, destinationFilePath, this);
				return true;
			}
			return ProducerFileHelper.CopyFileIfNewer(filePath, destinationFilePath, this);
		}

		public void DoDeleteFile(FileInfo sourceFilePath)
		{
			// A missing file is ignored. After a delete, the parent directory is removed if it has
			// no files and no subdirectories left; this goes one level up only.
			if (sourceFilePath.Exists)
			{
				SafeFileOperations.SafeDeleteFile(sourceFilePath.FullName);
				if (sourceFilePath.Directory != null &&
					sourceFilePath.Directory.GetFiles().Length <= 0 &&
					sourceFilePath.Directory.GetDirectories().Length <= 0)
				{
					sourceFilePath.Directory.Delete();
				}
			}
		}

		/// <summary>
		/// This is an event sink for copy events, so it may be very often called
		/// and pretty high load.
		/// </summary>
		public void OnProgress(string sourcePath, string destinationPath, int totalBytes, int bytesCopied)
		{
			if (_gui != null)
			{
				// Only a stop check is done, on every progress callback.
				_gui.CheckAsyncStopProcessing();
			}
		}

		#endregion
	}
}
