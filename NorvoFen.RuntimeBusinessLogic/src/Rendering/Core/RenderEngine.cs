/*
 * Renders a web project's pages and auxiliary files into output folders and queues the results for
 * publishing. Process is the single entry point. It prepares per-run state (a cloned
 * StoreInformation, a TemplateFileProcessor and a PublishFileOperationManager) and renders each
 * requested page once per allowed template link. It then optionally generates RSS, sitemap,
 * robots.txt and URL-rewrite files from the primary template link, writes a fingerprint page, and
 * drains delete and copy jobs through a RenderFileOperationManager that receives this class as its
 * sink and implementation. CurrentlyRenderedOutputFlavor, NavigationPath and the collected
 * built-page IDs are shared state exposed to the objects the engine passes itself to, and the
 * finally blocks flush publish jobs and built states.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Threading;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LicensingV12;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Publishing.ModifyingInformation;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Sitemaps;
using NorvoFen.RuntimeBusinessLogic.Rendering.RobotsTxt;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core.Interpreter;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Rendering;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core
{
	/// <summary>
	/// Acts both as the render coordinator and as the callback target for file operations: it
	/// implements the copy-progress sink handed to ProducerFileHelper and the notify sink and
	/// implementation interfaces handed to RenderFileOperationManager in Process. One instance can
	/// run Process repeatedly; _parameterInfo and StoreInformation are cleared at the end of each
	/// run, while the processor and publish manager are replaced at the start of the next.
	/// </summary>
	public class RenderEngine :
		ICopyFileEventsSink,
		IRenderFileOperationManagerNotifySink,
		IRenderFileOperationImplementation
	{

		#region Constructors

		/// <summary>
		/// The GUI object doubles as the log target, so Log and Gui return the same instance. The
		/// interpreter starts as the plug-in, so its hooks run during rendering unless PlugIn is
		/// replaced. Whether links other than the primary template link are rendered is fixed here
		/// from the license feature and stays fixed for the life of the engine.
		/// </summary>
		public RenderEngine(IRuntimeBusinessLogicHost host, WebProject webProject, IRenderGui gui, IGuiServices guiServices)
		{
			this._host = host;
			this._webProject = webProject;
			this._gui = gui;
			this._log = gui;
			this._guiServices = guiServices;
			this._interpreter = new RenderInterpreter(host, webProject);
			this._templateLinks = webProject.SettingsTemplateLink.TemplateLinks;
			this._plugIn = this._interpreter;
			this._canRenderMultipleTemplates = this._host.LicenseManager.HasFeature(FeatureTypes.RenderMultipleProjects);

			#region Create Manual Reset Events
			const int cNumThreads = NumThreads;
			ManualResetEvent[] rChangeFinished = new ManualResetEvent[cNumThreads];
			for (int i = 0; i < cNumThreads; i++)
			{
				rChangeFinished[i] = new ManualResetEvent(true);
			}
			#endregion
		}

		#endregion

		#region Constants

		private const int NumThreads = 5;

		#endregion

		#region Public Additional Properties

		/// <summary>
		/// Setting this to null disables every plug-in callback, because each call site checks for
		/// null first.
		/// </summary>
		public IRenderPlugIn PlugIn
		{
			get { return this._plugIn; }
			set { this._plugIn = value; }
		}

		public WebProject WebProject
		{
			get { return this._webProject; }
		}

		public IRenderGui Gui
		{
			get { return this._gui; }
		}

		public ILogTarget Log
		{
			get { return this._log; }
		}

		/// <summary>
		/// Holds only the path of the page currently inside createPage; it is emptied for project
		/// folders.
		/// </summary>
		public IEnumerable<WebPage> NavigationPath
		{
			get { return this._navigationPath; }
		}

		/// <summary>
		/// A clone of the parameter's StoreInformation, set at the start of Process and set back to
		/// null when it finishes, so it is only meaningful during a run.
		/// </summary>
		public StoreInformation StoreInformation { get; private set; }

		/// <summary>
		/// Holds Preview or Output only while a flavor-specific generation step runs; the getter
		/// throws when it is None, so reads outside those steps fail instead of returning a default
		/// flavor. The setter has no check, and the engine resets the value to None after each
		/// step.
		/// </summary>
		public OutputFlavor CurrentlyRenderedOutputFlavor
		{
			get
			{
				if (this._currentlyRenderedOutputFlavor == OutputFlavor.None)
				{
					throw new Exception(Resources.RenderEngine_CurrentlyRenderedOutputFlavor_Output_flavor_not_yet_set_);
				}
				return this._currentlyRenderedOutputFlavor;
			}
			set { this._currentlyRenderedOutputFlavor = value; }
		}

		public bool MakeAllRenderedUrlsAbsolute { get; set; }

		public IRenderingInputOutputContexts InputOutputContexts { get { return _inputOutputContexts; } }

		

		#endregion

		#region ICopyFileEventsSink Members

		/// <summary>
		/// ProducerFileHelper receives this engine as the sink in DoCopyFile, so each progress
		/// report runs the GUI's stop check; the path and byte total are not used.
		/// </summary>
		public void OnProgress(string sourcePath, int totalBytes)
		{
			if (this._gui != null)
			{
				this._gui.CheckAsyncStopProcessing();
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// With force set the copy always runs and true is returned; otherwise the result comes
		/// straight from CopyFileIfNewer.
		/// </summary>
		public bool DoCopyFile(ZlpFileInfo filePath, ZlpFileInfo destinationFilePath, bool force)
		{
			if (force)
			{
				ProducerFileHelper.CopyFile(filePath, destinationFilePath, this);
				return true;
			}
			else
			{
				bool rSuccess = ProducerFileHelper.CopyFileIfNewer(filePath, destinationFilePath, this);
				return rSuccess;
			}
		}

		/// <summary>
		/// Missing files are ignored. After deleting, only the immediate parent folder is removed,
		/// and only when it holds no files and no subfolders; e.g. deleting out/a/b/x.html where b
		/// held only x.html removes b but leaves a, even if a is now empty.
		/// </summary>
		public void DoDeleteFile(ZlpFileInfo sourceFilePath)
		{
			if (sourceFilePath.Exists)
			{
				ZlpSafeFileOperations.SafeDeleteFile(sourceFilePath.FullName);
				if (sourceFilePath.Directory != null && sourceFilePath.Directory.GetFiles().Length <= 0 && sourceFilePath.Directory.GetDirectories().Length <= 0)
				{
					ZlpSafeFileOperations.SafeDeleteDirectory(sourceFilePath.Directory.FullName);
				}
			}
		}

		public void OnProcessDelete(RenderFileOperationJobInfo job)
		{
			this.Gui.Log(string.Format(Resources.Str_RenderEngine_DeletingFileInTheOutputFolder, new ZlpFileInfo(job.AbsolutePath1).Name));
			this._gui.IncPage();
			this._gui.CheckAsyncStopProcessing();
		}

		public void OnProcessedDelete(RenderFileOperationJobInfo job)
		{
		}

		/// <summary>
		/// A job is first offered to template processing, then to folder-asset compression; DidCopy
		/// is set only when one of them handled the target file. Otherwise only the copy is logged
		/// and DidCopy keeps its value. Either way the page counter advances once per job.
		/// </summary>
		public void OnProcessCopy(RenderFileOperationJobInfo job)
		{
			if (checkAndProcessProcessableTemplateFile(job))
			{
				job.DidCopy = true;
			}
			else if (checkAndProcessFolderAssetFile(job))
			{
				job.DidCopy = true;
			}
			else
			{
				this.Gui.Log(string.Format(Resources.Str_RenderEngine_CopyingFile, new ZlpFileInfo(job.AbsolutePath2).Name));
			}
			this._gui.IncPage();
			this._gui.CheckAsyncStopProcessing();
		}

		public void OnProcessedCopy(RenderFileOperationJobInfo job)
		{
		}

		/// <summary>
		/// Unlike the process callbacks, a skipped file does not advance the page counter.
		/// </summary>
		public void OnSkippedUnchangedCopyFile(RenderFileOperationJobInfo job)
		{
			this.Gui.Log(string.Format(Resources.Str_RenderEngine_SkippedFileBecauseItWasNotModified, new ZlpFileInfo(job.AbsolutePath2).Name));
			this._gui.CheckAsyncStopProcessing();
		}



		public ILogTargetSimple LogTarget
		{
			get { return this.Gui; }
		}

		/// <summary>
		/// Every job gets false here.
		/// </summary>
		public bool QueryWantCopyFile(RenderFileOperationJobInfo job)
		{
			return false;
		}

		
		/// <summary>
		/// Parameters are adjusted for preview-only mode before being stored and before
		/// StoreInformation is cloned, so the clone already lacks the Output flag. The outer
		/// finally clears _parameterInfo, which NotifyImageAssetContentCopyCreated reads, so that
		/// method only works while Process runs. The inner finally flushes queued publish jobs and
		/// built-page states and undoes the query-provider switch even when rendering throws.
		/// </summary>
		public void Process(RenderEngineParameterInfo parameterInfo)
		{
			// if only preview is allowed, then modify parameters!
			checkModifyParameterInfo(parameterInfo);

			this._parameterInfo = parameterInfo;
			try
			{
				// A new processor is built for each run with this engine as its owner;
				// checkAndProcessProcessableTemplateFile relies on it being set before any copy
				// job is processed.
				this._processor = new TemplateFileProcessor(this._host, this, parameterInfo.RenderingInputOutputContexts);
				this.StoreInformation = parameterInfo.StoreInformation.Clone();
				this._inputOutputContexts = parameterInfo.RenderingInputOutputContexts;
				try
				{
					if (parameterInfo.WantClearRenderCache)
					{
						this.WebProject.ImageAssetContentCopyOptimizingCacheController.ClearCache();
					}

					// Both managers receive the number of requested pages; the finally block makes
					// the matching calls with -1.
					this.WebProject.PageManager.SwitchToQueryProviderForRendering(parameterInfo.PageIDs.Count);
					this.WebProject.AttributeManager.SwitchToQueryProviderForRendering(parameterInfo.PageIDs.Count);

					// A new publish manager is created per run; its PublishJobsAdded event is
					// relayed through this engine's own event, so subscribers keep a single
					// subscription across runs.
					this._publishManager = new PublishFileOperationManager(this.WebProject, this.StoreInformation);
					this._publishManager.GuiServices = this._guiServices;
					this._publishManager.RenderGui = this.Gui;
					this._publishManager.PublishJobsAdded += this.PublishManagerPublishJobsAdded;

					// Plug-in start and end hooks and page rendering happen only when at least one
					// page ID was requested; the auxiliary files below are considered either way.
					if (!IntCollection.IsNullOrEmpty(parameterInfo.PageIDs))
					{
						if (this._plugIn != null)
						{
							this._plugIn.OnRenderStart();
						}
						this._gui.SetProgressText(Resources.Str_RenderEngine_PagesToCopy);
						// The count comes from PageIDs even when the Pages collection is the one
						// rendered.
						this._gui.PageCount = parameterInfo.PageIDs.Count;

						// Already loaded page objects take precedence; IDs are resolved through
						// the page manager's cache only when Pages is null or empty.
						if (parameterInfo.Pages != null && parameterInfo.Pages.Count > 0)
						{
							foreach (WebPage page in parameterInfo.Pages)
							{
								this.createPage(page);
							}
						}
						else
						{
							foreach (int pageID in parameterInfo.PageIDs)
							{
								// A page ID that resolves to null is skipped, since createPage
								// reads page.IsProjectFolder.
								WebPage page = this.WebProject.PageManager.GetPageByID(pageID, DataCacheUsage.UseCache);
								if (page != null)
								{
									this.createPage(page);
								}
							}
						}
						if (this._plugIn != null)
						{
							this._plugIn.OnRenderEnd();
						}

						// Only the project folder of the first requested page has its flag
						// cleared; e.g. IDs 12 and 40 in different folders leave the second
						// folder's flag untouched. If that page or its folder cannot be found,
						// nothing is cleared.
						WebPage rPage = this.WebProject.PageManager.GetPageByID(parameterInfo.PageIDs[0], DataCacheUsage.UseCache);
						if (rPage != null)
						{
							WebProjectFolder rProjectFolder = rPage.ProjectFolder;
							if (rProjectFolder != null)
							{
								rProjectFolder.BuildStateModified = false;
							}
						}
					}

					// Scripts registered while rendering pages are dropped here, before the
					// auxiliary files are generated.
					this._interpreter.ClearScriptsToRunOnFinishedPage(); // because only save if OK

					// Create RSS?
					if (parameterInfo.GenerateRssIfApplicable)
					{
						// RSS needs four conditions in turn: the request flag, a project option
						// other than DoNotGenerateRssFeed, a non-empty primary template link, and
						// either a pending need or forced generation. With no relevant pages
						// createRss is called once with a null page; otherwise it is called once
						// per page, so three relevant pages give three calls.
						if (this.WebProject.SettingsGeneral.RssGenerationOption != ProjectRssGenerationOption.DoNotGenerateRssFeed)
						{
							TemplateWebbingConnection.WebSettingsTemplateLink rTemplateLink = RenderEngine.getPrimaryTemplateLink(this._templateLinks);
							if (rTemplateLink == null || rTemplateLink.IsEmpty)
							{
								this.Log.LogWarning(Resources.Str_RenderEngine_NoPrimaryTemplateForRSS);
							}
							else
							{
								if (this.WebProject.RssManager.NeedGenerateRss || parameterInfo.ForceRssGeneration)
								{
									this._gui.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingRSSFeed);
									// A page count of -1 replaces the page total set for page
									// rendering while this step runs.
									this._gui.PageCount = -1;
									this.Log.Log(Resources.SR_RenderEngine_Process_GeneratingRSSFeed2);
									WebPageCollection rPagesRelevantForRssGeneration = this.WebProject.RssManager.GetAllRssRelevantPages();
									if (rPagesRelevantForRssGeneration == null || rPagesRelevantForRssGeneration.Count <= 0)
									{
										this.createRss(null, parameterInfo.StoreInformation, rTemplateLink.GetTemplateProject());
									}
									else
									{
										foreach (WebPage page in rPagesRelevantForRssGeneration)
										{
											this.createRss(page, parameterInfo.StoreInformation, rTemplateLink.GetTemplateProject());
										}
									}
								}
							}
						}
					}

					// Create Sitemap?
					if (parameterInfo.GenerateSitemapIfApplicable)
					{
						// Uses the same gates as RSS; each relevant page gives one createSitemap
						// call, and an empty or null list gives a single call with a null page.
						if (this.WebProject.SettingsGeneral.SitemapGenerationOption != ProjectSitemapGenerationOption.DoNotGenerateSitemap)
						{
							TemplateWebbingConnection.WebSettingsTemplateLink rTemplateLink = RenderEngine.getPrimaryTemplateLink(this._templateLinks);
							if (rTemplateLink == null || rTemplateLink.IsEmpty)
							{
								this.Log.LogWarning(Resources.Str_RenderEngine_NoPrimaryTemplateForSitemap);
							}
							else
							{
								SitemapController rSitemapController = new SitemapController(this.WebProject);
								if (rSitemapController.NeedGenerateSitemap || parameterInfo.ForceSitemapGeneration)
								{
									this._gui.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingSitemap);
									this._gui.PageCount = -1;
									this.Log.Log(Resources.SR_RenderEngine_Process_GeneratingSitemap2);
									WebPageCollection rPagesRelevantForSitemapGeneration = rSitemapController.GetAllSitemapRelevantPages();
									if (rPagesRelevantForSitemapGeneration == null || rPagesRelevantForSitemapGeneration.Count <= 0)
									{
										this.createSitemap(null, parameterInfo.StoreInformation, rTemplateLink.GetTemplateProject());
									}
									else
									{
										foreach (WebPage page in rPagesRelevantForSitemapGeneration)
										{
											this.createSitemap(page, parameterInfo.StoreInformation, rTemplateLink.GetTemplateProject());
										}
									}
								}
							}
						}
					}

					// Create robots.txt?
					if (parameterInfo.GenerateRobotsTxtIfApplicable)
					{
						if (this.WebProject.SettingsGeneral.WantGenerateRobotsTxt)
						{
							TemplateWebbingConnection.WebSettingsTemplateLink rTemplateLink = RenderEngine.getPrimaryTemplateLink(this._templateLinks);
							if (rTemplateLink == null || rTemplateLink.IsEmpty)
							{
								this.Log.LogWarning(Resources.Str_RenderEngine_NoPrimaryTemplateForRobotsTxt);
							}
							else
							{
								// robots.txt is generated with a single call and a null page.
								RobotsTxtController rRobotsTxtController = new RobotsTxtController(this.WebProject);
								if (rRobotsTxtController.NeedGenerateRobotsTxt || parameterInfo.ForceRobotsTxtGeneration)
								{
									this._gui.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingRobotsTxt);
									this._gui.PageCount = -1;
									this.Log.Log(Resources.SR_RenderEngine_Process_GeneratingRobotsTxt2);
									this.createRobotsTxt(null, parameterInfo.StoreInformation, rTemplateLink.GetTemplateProject());
								}
							}
						}
					}

					// Create URL rewriting?
					if (parameterInfo.GenerateUrlRewriteIfApplicable)
					{
						UrlRewritingSettings rSettings = new UrlRewritingSettings(this.WebProject);
						if (rSettings.IsActive)
						{
							TemplateWebbingConnection.WebSettingsTemplateLink rTemplateLink = RenderEngine.getPrimaryTemplateLink(this._templateLinks);
							if (rTemplateLink == null || rTemplateLink.IsEmpty)
							{
								this.Log.LogWarning(Resources.Str_RenderEngine_NoPrimaryTemplateForUrlRewrite);
							}
							else
							{
								// The generator is built before the need check because
								// NeedGenerateUrlRewrite is read from it; the same instance then
								// writes the files.
								UrlRewritingRenderingGenerator rUrlRewritingRenderingGenerator = new UrlRewritingRenderingGenerator(this._host, this.WebProject, null, parameterInfo.StoreInformation, rTemplateLink.GetTemplateProject());
								if (rUrlRewritingRenderingGenerator.NeedGenerateUrlRewrite || parameterInfo.ForceUrlRewriteGeneration)
								{
									this._gui.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingUrlRewrite);
									this._gui.PageCount = -1;
									this.Log.Log(Resources.SR_RenderEngine_Process_GeneratingUrlRewrite2);
									this.createUrlRewrite(rUrlRewritingRenderingGenerator);
								}
							}
						}
					}

					// The project-wide flag is cleared only when page rendering and all generation
					// steps above finished without throwing.
					this.WebProject.BuildStateModified = false;

					// The fingerprint page needs a primary link but, unlike the steps above, does
					// not check IsEmpty.
					TemplateWebbingConnection.WebSettingsTemplateLink rPrimaryTemplateLink = RenderEngine.getPrimaryTemplateLink(this._templateLinks);
					if (rPrimaryTemplateLink != null)
					{
						this.createFingerPrintFile(rPrimaryTemplateLink.GetTemplateProject());
					}

					#region Create file operation jobs

					// The manager gets this engine as notify sink and implementation, so its job
					// processing can call back into OnProcessDelete, OnProcessCopy, DoCopyFile and
					// the other interface members; it is disposed once all jobs are processed.
					using (RenderFileOperationManager rFileManager = new RenderFileOperationManager(this.WebProject, _publishManager, parameterInfo.StoreInformation))
					{
						rFileManager.NotifySink = this;
						rFileManager.Implementation = this;
						rFileManager.GuiServices = this._guiServices;
						rFileManager.RenderGui = _gui;
						// File jobs

						// Create Delete jobs

						if (parameterInfo.WantProcessNonCopyJobs)
						{
							// Delete jobs run only when the caller asked for non-copy jobs.
							RenderFileOperationJobInfoCollection todoDeleteJobs = rFileManager.GetAllDirtyJobs(RenderFileOperationType.Delete);
							if (todoDeleteJobs!=null && todoDeleteJobs.Count > 0)
							{
								this._gui.SetProgressText(Resources.Str_RenderEngine_FilesAndImagesToDelete);
								this._gui.PageCount = todoDeleteJobs.Count;
								// Each job is processed, then its Delete is called and it is
								// removed from the head of the collection, so the collection is
								// empty when the loop ends normally.
								while (todoDeleteJobs.Count > 0)
								{
									RenderFileOperationJobInfo job = todoDeleteJobs[0];
									rFileManager.ProcessJob(job);
									job.Delete();
									todoDeleteJobs.RemoveAt(0);
								}
							}
						}

						// Create copy jobs
						RenderFileOperationJobInfoCollection todoCopyJobs = parameterInfo.JobsToCopy;
						// JobsToCopy is the caller's collection and is drained in place. Count is
						// re-read on each pass, so jobs that NotifyImageAssetContentCopyCreated
						// appends while the loop runs are processed too, and a job it removes
						// before reaching the head is never processed.
						if (todoCopyJobs.Count > 0)
						{
							this._gui.SetProgressText(Resources.Str_RenderEngine_FilesAndImagesToCopy);
							this._gui.PageCount = todoCopyJobs.Count;
							while (todoCopyJobs.Count > 0)
							{
								RenderFileOperationJobInfo job = todoCopyJobs[0];
								rFileManager.ProcessJob(job);
								job.Delete();
								todoCopyJobs.RemoveAt(0);
							}
						}
					}

					#endregion
				}
				finally
				{
					this.Log.Log(Resources.Str_RenderEngine_StartingFinalizing);

					if (this._publishManager != null)
					{
						this._publishManager.FlushJobs();
					}
					// Built states are flushed before StoreInformation is set to null below,
					// because the flush passes StoreInformation to the dependency manager.
					flushPageBuiltStates();
                    
                    this.WebProject.PageManager.SwitchToQueryProviderForRendering(-1);
                    this.WebProject.AttributeManager.SwitchToQueryProviderForRendering(-1);

					this.Log.Log(Resources.Str_RenderEngine_FinalizationFinished);
					this.StoreInformation = null;
				}
			}
			finally
			{
				this._parameterInfo = null;
			}
		}

		/// <summary>
		/// When the rendering.onlyPreview app setting converts to true, the Output bit is cleared
		/// from the run's flavor and every copy job whose flavor contains Output is removed. For
		/// example, a run flavor of Preview plus Output becomes Preview, while a job with Preview
		/// plus Output is removed rather than narrowed, because HasFlag only tests for the Output
		/// bit. The parameter object is changed in place.
		/// </summary>
		private static void checkModifyParameterInfo(RenderEngineParameterInfo parameterInfo)
		{
			if (ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["rendering.onlyPreview"]))
			{
				// prevent render OutputFlavor output flavor files!
				parameterInfo.StoreInformation.OutputFlavor &= ~(OutputFlavor.Output);

				parameterInfo.JobsToCopy.RemoveAll(job => job.StoreInformation.OutputFlavor.HasFlag(OutputFlavor.Output));
			}
		}

		#endregion

		#region Support Methods

		/// <summary>
		/// The rewrite text is built in memory and the file is written to disk; publishing is
		/// queued only when the text is non-empty, a file was written and the run includes Output.
		/// The first of the generated jobs receives the in-memory text. LatestBuildDate is updated
		/// whether or not anything was queued.
		/// </summary>
		private void createUrlRewrite(UrlRewritingRenderingGenerator rc)
		{
			string rHtmlCode = rc.CreateInMemory();
			ZlpFileInfo rCreatedFilePath = rc.Create();
			if (!string.IsNullOrEmpty(rHtmlCode) && rCreatedFilePath!=null && (this.StoreInformation.OutputFlavor & OutputFlavor.Output) != 0)
			{
				PublishFileOperationJobInfoCollection rJobs = this._publishManager.GenerateTodoJobModify(rCreatedFilePath);
				// we normally only expect one job when using .htaccess files
				ModifyServerFileInformationUrlRewriteConfiguration.FillJob(rJobs.First(), rHtmlCode);
				this._publishManager.AddTodoJobs(rJobs);
				if (this._gui != null)
				{
					this._gui.IncPage();
				}
			}
			rc.LatestBuildDate = DateTime.Now;
		}

		/// <summary>
		/// Returns the first link marked primary, or null when there is none; the callers in
		/// Process treat a null link and an empty link alike.
		/// </summary>
		private static TemplateWebbingConnection.WebSettingsTemplateLink getPrimaryTemplateLink(IEnumerable<TemplateWebbingConnection.WebSettingsTemplateLink> templateLinks)
		{
			TemplateWebbingConnection.WebSettingsTemplateLink rPrimaryTemplateLink = templateLinks.FirstOrDefault(templateLink => templateLink.IsPrimary);
			return rPrimaryTemplateLink;
		}

		public event EventHandler<PublishJobsAddedEventArgs> PublishJobsAdded;

		/// <summary>
		/// Project folders are not rendered, though the navigation path is still cleared. For a
		/// normal page, the list from GetPathToRootPages is stored reversed in _navigationPath.
		/// Each template link gets its own disposed RenderPage. Without the multi-template license
		/// only primary links render, so three links with one primary give one RenderPage plus a
		/// warning. The page is queued for publishing once, not once per template, and only when
		/// the run includes Output, the contexts allow it and the page is active.
		/// </summary>
		private void createPage(WebPage page)
		{
			this._interpreter.ClearScriptsToRunOnFinishedPage(); // because only save if OK

			this._navigationPath.Clear();

			if (!page.IsProjectFolder)
			{
				this._navigationPath.AddRange(this.WebProject.PageManager.GetPathToRootPages(page.ID));
				this._navigationPath.Reverse();
				this._gui.SetProgressText(Resources.Str_RenderEngine_NumberOfPagesToBuild);

				this.Log.Log(string.Format(Resources.Str_RenderEngine_BuildingPage, page.Name));
				if (this._templateLinks != null && this._templateLinks.Count > 1 && !this._canRenderMultipleTemplates)
				{
					this.Log.LogWarning(Resources.Str_RenderEngine_OtherTemplateProjectsWillBeIgnored);
				}
				if (this._templateLinks != null)
				{
					foreach (TemplateWebbingConnection.WebSettingsTemplateLink templateLink in this._templateLinks)
					{
						if (this._canRenderMultipleTemplates || templateLink.IsPrimary)
						{
							using (RenderPage renderPage = new RenderPage(this._host, this, page, templateLink, this.InputOutputContexts, this.Log, this.StoreInformation))
							{
								if (this._plugIn != null)
								{
									this._plugIn.OnRenderStartPage();
								}
								if (this.Gui != null)
								{
									_gui.Log(LogLevel.Info, string.Format(Resources.Str_RenderEngine_TemplateName, templateLink.SymbolicName));
								}
								renderPage.CreatePage();
								if (this.Gui != null)
								{
									this._gui.CheckAsyncStopProcessing();
								}
								if (this._plugIn != null)
								{
									this._plugIn.OnRenderEndPage();
								}
							}
						}
					}
				}

				if ((this.StoreInformation.OutputFlavor & OutputFlavor.Output) != 0 && this.InputOutputContexts.AllAddRenderedPagesToBeAddedToPublishing && page.IsActive)
				{
					this._publishManager.AddTodoJobCopyPage(page);
					if (this.Gui != null)
					{
						this._gui.IncPage();
					}
				}
			}
		}

		/// <summary>
		/// Writes a small page from a resource template to /_media/index.html under the first
		/// active, visible project folder, using a temporary in-memory page only to compute the
		/// output path. A flavor of All is narrowed to Output so the path resolves to the output
		/// location, and other flavors pass through unchanged. The placeholders receive the current
		/// time, a fresh GUID without hyphens, the license key hash and the build version, and the
		/// file is queued for a publishing copy whatever the flavor.
		/// </summary>
		private void createFingerPrintFile(TemplateProject templateProject)
		{
			StoreInformation rStoreInformation = this.StoreInformation.Clone();
			if (rStoreInformation.OutputFlavor == OutputFlavor.All)
			{
				rStoreInformation.OutputFlavor = OutputFlavor.Output;
			}
			ZlpFileInfo rFilePath = this.WebProject.PageManager.GetAbsolutePageOutputFilePath(new WebPage(this.WebProject.PageManager)
			{
				IsTemporaryInMemoryOnly = true, 
				FolderName = "/_media", 
				FileName = "index", 
				FileType = ".html", 
				ProjectFolder = this.WebProject.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible)
			}, templateProject, rStoreInformation);
			string rFingerPrintPageHtml = Resources.SR_BacklinkPageHtml;
			// The "G" format follows the current culture, so the date text depends on the
			// machine's regional settings.
			rFingerPrintPageHtml = rFingerPrintPageHtml.Replace("{last-modified}", DateTime.Now.ToString("G"));
			rFingerPrintPageHtml = rFingerPrintPageHtml.Replace("{fingerprint}", Guid.NewGuid().ToString("N"));
			rFingerPrintPageHtml = rFingerPrintPageHtml.Replace("{licensehash}", this._host.LicenseManager.LicenseKeyHash);
			rFingerPrintPageHtml = rFingerPrintPageHtml.Replace("{version}", this._host.ApplicationBuildVersion.ToString());
			UnicodeString.WriteTextFile(rFilePath, rFingerPrintPageHtml, UnicodeString.DetectHtmlEncoding(rFingerPrintPageHtml), this._host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Leave);
			this._publishManager.AddTodoJobCopy(rFilePath);
		}

		/// <summary>
		/// Nothing happens unless the passed StoreInformation includes Output. The engine's flavor
		/// reads as Output while the generator, which receives this engine, runs, and is reset to
		/// None afterwards. A returned file is queued for publishing, and the RSS manager's build
		/// date is updated whether or not a file came back.
		/// </summary>
		private void createRss(WebPage page, StoreInformation storeInformation, TemplateProject templateProject)
		{
			if ((storeInformation.OutputFlavor & OutputFlavor.Output) != 0)
			{
				this.CurrentlyRenderedOutputFlavor = OutputFlavor.Output;
				RssGenerator rRssGenerator = new RssGenerator(this._host, this.WebProject, page, storeInformation, templateProject, this.Gui, this, new RenderingContext(), this._inputOutputContexts);
				ZlpFileInfo rFilePath = rRssGenerator.CreateRss();
				if (rFilePath!=null && (this.StoreInformation.OutputFlavor & OutputFlavor.Output) != 0)
				{
					this._publishManager.AddTodoJobCopy(rFilePath);
					if (this.Gui != null)
					{
						this._gui.IncPage();
					}
				}

				this.WebProject.RssManager.LatestBuildDate = DateTime.Now;
				this.CurrentlyRenderedOutputFlavor = OutputFlavor.None;
			}
		}

		/// <summary>
		/// Unlike createRss, the sitemap is generated for any flavor; only queuing the file for
		/// publishing depends on the Output bit of the run's StoreInformation. A new controller
		/// instance records the build date.
		/// </summary>
		private void createSitemap(WebPage page, StoreInformation storeInformation, TemplateProject templateProject)
		{
			SitemapGenerator rSitemapGenerator = new SitemapGenerator(this._host, this.WebProject, page, storeInformation, templateProject, this.Gui, this);
			ZlpFileInfo rFilePath = rSitemapGenerator.CreateSitemap();
			// Publish 
			if (rFilePath!=null && (this.StoreInformation.OutputFlavor & OutputFlavor.Output) != 0)
			{
				this._publishManager.AddTodoJobCopy(rFilePath);
				if (this.Gui != null)
				{
					this._gui.IncPage();
				}
			}

			SitemapController rSitemapController = new SitemapController(this.WebProject);
			rSitemapController.LatestBuildDate = DateTime.Now;
		}

		/// <summary>
		/// Same pattern as createSitemap: generate, queue the file when one exists and the run
		/// includes Output, then record the build date on a new controller.
		/// </summary>
		private void createRobotsTxt(WebPage page, StoreInformation storeInformation, TemplateProject templateProject)
		{
			RobotsTxtGenerator rGenerator = new RobotsTxtGenerator(this._host, this.WebProject, page, storeInformation, templateProject);
			ZlpFileInfo rFilePath = rGenerator.CreateRobotsTxt();
			// Publish 
			if (rFilePath!=null && (this.StoreInformation.OutputFlavor & OutputFlavor.Output) != 0)
			{
				this._publishManager.AddTodoJobCopy(rFilePath);
				if (this.Gui != null)
				{
					this._gui.IncPage();
				}
			}

			RobotsTxtController rController = new RobotsTxtController(this.WebProject);
			rController.LatestBuildDate = DateTime.Now;
		}

		/// <summary>
		/// Handles only folder-asset jobs for which the compression processor reports something to
		/// compress; otherwise it returns false, so OnProcessCopy falls back to logging. The source
		/// is read from the first path. The Preview write keeps the text unchanged and the Output
		/// write passes it through compression, both to the second path.
		/// </summary>
		private bool checkAndProcessFolderAssetFile(RenderFileOperationJobInfo job)
		{
			if (job.OriginalType == FileOperationOriginalType.FolderAsset)
			{
				ZlpFileInfo rTargetFile = new ZlpFileInfo(job.AbsolutePath2);
				CompressionProcessor rProcessor = new CompressionProcessor(rTargetFile, this._webProject.SettingsGeneral.CompressCssFiles, this._webProject.SettingsGeneral.CompressJavaScriptFiles, this._webProject.SettingsGeneral.CompressHtmlFiles, this._webProject.SettingsGeneral.WrittenTextFileEncoding);
				if (rProcessor.HasAnythingToCompress)
				{
					Encoding rEncoding;
					string rHtml = UnicodeString.ReadTextFile(new ZlpFileInfo(job.AbsolutePath1), out rEncoding);

					if ((job.StoreInformation.OutputFlavor & OutputFlavor.Preview) != 0)
					{
						string rPreviewHtml = rHtml;
						UnicodeString.WriteTextFile(rTargetFile, rPreviewHtml, this._host.WrittenTextFileEncoding, this._host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Leave);
					}
					if ((job.StoreInformation.OutputFlavor & OutputFlavor.Output) != 0)
					{
						string rOutputHtml = rProcessor.CheckCompress(rHtml);
						UnicodeString.WriteTextFile(rTargetFile, rOutputHtml, this._host.WrittenTextFileEncoding, this._host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Leave);
					}

					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Processable targets come first: Less sources go to ProcessLessCssFile, and other text
		/// goes through the template processor once per flavor bit, with
		/// CurrentlyRenderedOutputFlavor set so the processor, which holds this engine, sees the
		/// matching flavor. Preview text has its inline-editing placeholders expanded, while Output
		/// text has them removed and is then compressed. Targets that are not processable are only
		/// compressed, when the settings call for it. The result is true whenever this method
		/// handled the file.
		/// </summary>
		private bool checkAndProcessProcessableTemplateFile(RenderFileOperationJobInfo job)
		{
			ZlpFileInfo rTargetFile = new ZlpFileInfo(job.AbsolutePath2);
			if (this._processor.IsProcessableJob(rTargetFile))
			{
				CompressionProcessor rProcessor = new CompressionProcessor(rTargetFile, this._webProject.SettingsGeneral.CompressCssFiles, this._webProject.SettingsGeneral.CompressJavaScriptFiles, this._webProject.SettingsGeneral.CompressHtmlFiles, this._webProject.SettingsGeneral.WrittenTextFileEncoding);

				ZlpFileInfo rSourceFile = new ZlpFileInfo(job.AbsolutePath1);

				if (this._processor.IsLessCssJob(rSourceFile))
				{
					this._processor.ProcessLessCssFile(rSourceFile, rTargetFile);
				}
				else
				{
					Encoding rEncoding;
					string rHtml = UnicodeString.ReadTextFile(new ZlpFileInfo(job.AbsolutePath1), out rEncoding);
					//  Preview
					if ((job.StoreInformation.OutputFlavor & OutputFlavor.Preview) != 0)
					{
						this.CurrentlyRenderedOutputFlavor = OutputFlavor.Preview;
						string rPreviewHtml = this._processor.Process(rHtml, rTargetFile);

						// unencoded text editable region code
						rPreviewHtml = new PreviewManager(this._host).ExpandInlineEditingPlaceholdersExtended(rPreviewHtml, true);
				
						UnicodeString.WriteTextFile(rTargetFile, rPreviewHtml, this._host.WrittenTextFileEncoding, this._host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Leave);
					}

					// Output
					if ((job.StoreInformation.OutputFlavor & OutputFlavor.Output) != 0)
					{
						this.CurrentlyRenderedOutputFlavor = OutputFlavor.Output;
						string rOutputHtml = this._processor.Process(rHtml, rTargetFile);
						
						// remove text editable placeholders
						rOutputHtml = PreviewManager.RemoveInlineEditingPlaceholders(rOutputHtml, false);

						rOutputHtml = rProcessor.CheckCompress(rOutputHtml);
						UnicodeString.WriteTextFile(rTargetFile, rOutputHtml, this._host.WrittenTextFileEncoding, this._host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Leave);
					}

					// Reset so that reads of CurrentlyRenderedOutputFlavor outside this step throw
					// again.
					this.CurrentlyRenderedOutputFlavor = OutputFlavor.None;
				}

				return true;
			}
			else
			{
				// Compressing CSS, JavaScript or HTML
				CompressionProcessor rCompressionProcessor = new CompressionProcessor(rTargetFile, this._webProject.SettingsGeneral.CompressCssFiles, this._webProject.SettingsGeneral.CompressJavaScriptFiles, this._webProject.SettingsGeneral.CompressHtmlFiles, this._webProject.SettingsGeneral.WrittenTextFileEncoding);
				if (rCompressionProcessor.HasAnythingToCompress)
				{
					Encoding rEncoding;
					string rHtml = UnicodeString.ReadTextFile(new ZlpFileInfo(job.AbsolutePath1), out rEncoding);
					string rAddCompressedHtml = rCompressionProcessor.CheckCompress(rHtml);
					UnicodeString.WriteTextFile(rTargetFile, rAddCompressedHtml, this._host.WrittenTextFileEncoding, this._host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Leave);
					return true;
				}
				else
				{
					return false;
				}
			}
		}


		/// <summary>
		/// The IDs gathered by SetPageBuilt go to the dependency manager in one call and are then
		/// cleared, so the next run starts with an empty set.
		/// </summary>
		private void flushPageBuiltStates()
		{
			if (this._pageBuiltStatePageIDs.Count > 0)
			{
				this.WebProject.DependencyManager.SetPagesBuilt(this._pageBuiltStatePageIDs.ToArray(), this.StoreInformation);
				this._pageBuiltStatePageIDs.Clear();
			}
		}

		/// <summary>
		/// Only records the ID; the hash set collapses repeated calls for the same page, and
		/// nothing is stored until flushPageBuiltStates runs at the end of Process.
		/// </summary>
		public void SetPageBuilt(WebPage page)
		{
			this._pageBuiltStatePageIDs.Add(page.ID);
		}

		/// <summary>
		/// Relays the publish manager's event with the original sender, so handlers see the publish
		/// manager, not this engine, as the sender.
		/// </summary>
		private void PublishManagerPublishJobsAdded(object sender, PublishJobsAddedEventArgs e)
		{
			if (this.PublishJobsAdded != null)
			{
				this.PublishJobsAdded(sender, e);
			}
		}

		#endregion

		#region Implementation Fields

		private readonly bool _canRenderMultipleTemplates;
		private readonly IRenderGui _gui;
		private readonly IGuiServices _guiServices;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly RenderInterpreter _interpreter;
		private readonly ILogTarget _log;
		/// <summary>
		/// One list is reused for every page and cleared at the start of each createPage call.
		/// </summary>
		private readonly WebPageCollection _navigationPath = new WebPageCollection();
		/// <summary>
		/// Page IDs marked built during the current run, waiting for flushPageBuiltStates.
		/// </summary>
		private readonly HashSet<int> _pageBuiltStatePageIDs = new HashSet<int>();
		private readonly IList<TemplateWebbingConnection.WebSettingsTemplateLink> _templateLinks;
		private readonly WebProject _webProject;
		private OutputFlavor _currentlyRenderedOutputFlavor;
		private IRenderingInputOutputContexts _inputOutputContexts;
		private RenderEngineParameterInfo _parameterInfo;
		private IRenderPlugIn _plugIn;
		/// <summary>
		/// Replaced at the start of each Process call; used by template file processing during copy
		/// jobs.
		/// </summary>
		private TemplateFileProcessor _processor;
		/// <summary>
		/// Created in each Process call; page, feed, sitemap and other results are queued through
		/// it, and it is flushed in Process's finally block.
		/// </summary>
		private PublishFileOperationManager _publishManager;
		#endregion

		/// <summary>
		/// Only valid during Process, since _parameterInfo is null otherwise. The matching jobs are
		/// copy jobs for the same image asset and template, with exactly the same flavor and sub
		/// type 3. When more than one matches, the first is removed, so two matches leave one. The
		/// jobs that a separate manager for the given StoreInformation generates are then appended
		/// to JobsToCopy, where the copy loop in Process can still reach them.
		/// </summary>
		public void NotifyImageAssetContentCopyCreated(WebImageAsset imageAsset, TemplateProject templateProject, StoreInformation storeInformation)
		{
			List<RenderFileOperationJobInfo> rJobs = this._parameterInfo.JobsToCopy.Where(job => job.OperationType == RenderFileOperationType.Copy
				&& job.OriginalType == FileOperationOriginalType.ImageAsset
				&& job.OriginalID == imageAsset.ID
				&& job.TemplateID == templateProject.ID
				&& job.StoreInformation.OutputFlavor == storeInformation.OutputFlavor
				&& job.OriginalSubType == 3).ToList();
            // N.B. >1 is also wanted - because exactly ONE is recommended. The other one was already added to this collection - we are intrested in an additional optimized one.
			if (rJobs.Count() > 1)
			{
				this._parameterInfo.JobsToCopy.Remove(rJobs.First());
			}
			
			RenderFileOperationManager rFileManager = new RenderFileOperationManager(this.WebProject, storeInformation);
			ICollection<RenderFileOperationJobInfo> realJobs = rFileManager.GenerateTodoJobCopyImageAsset(imageAsset, true);
			this._parameterInfo.JobsToCopy.AddRange(realJobs);
		}
	}
}
