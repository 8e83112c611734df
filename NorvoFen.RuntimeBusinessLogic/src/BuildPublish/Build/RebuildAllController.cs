/*
 * Rebuilds the whole web project with no interactive GUI. RunAsync fills build parameters with all
 * pages, all copy jobs and every optional output. It then puts wrapper GUI services and a log
 * target into the global GuiAbstractor.Current and runs RenderEngine on a clone of the context.
 * The render wrapper discards log output and turns the engine's progress-text calls into a
 * percentage for ProgressAction, based on the page count and the pages processed. The global
 * GuiAbstractor fields are reset to null in a finally block, whether the run succeeds or fails.
 */
using JetBrains.Annotations;
using System;
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using Ralvenor.VoyagerLibrary.Common.IO;


namespace NorvoFen.RuntimeBusinessLogic.BuildPublish.Build
	{
	public class RebuildAllController
		{
		RenderEngineContext _context;
		/// <summary>
		/// Passed on to GetPredefinedAllCopyJobs to choose which copy jobs run; because it is a
		/// params argument, it is an empty array when the caller gives none.
		/// </summary>
		readonly FileOperationOriginalType[] _originalTypes;


		public RebuildAllController([NotNull] RenderEngineContext context, params FileOperationOriginalType[] originalTypes)
			{
			_context = context;
			_originalTypes = originalTypes;
			}

		public delegate void ProgressActionDelegate(int progressPercentage);
		/// <summary>
		/// Set this before RunAsync to receive percentages from 0 to 100; when it is null, progress
		/// is simply not reported.
		/// </summary>
		public ProgressActionDelegate ProgressAction
			{
			private get;
			set;
			}


		void safeCallProgressAction(int progressPercentage)
			{
			ProgressAction?.Invoke(progressPercentage);
			}

		sealed class ExceptionHandlerWrapper : IExceptionHandler
			{
			/// <summary>
			/// Rethrows instead of displaying, so exceptions the engine reports through the GUI
			/// services come out of RunAsync.
			/// </summary>
			void IExceptionHandler.ShowException(Exception exception) => throw exception;
			}

		sealed class GuiServicesWrapper : IGuiServices
			{
			readonly IExceptionHandler _exceptionHandler;


			public GuiServicesWrapper(IExceptionHandler exceptionHandler)
				{
				_exceptionHandler = exceptionHandler;
				}

			IExceptionHandler IGuiServices.ExceptionHandler => _exceptionHandler;

			/// <summary>
			/// Does nothing, so no stop is requested through this path; RunAsync passes its
			/// CancellationToken to the engine instead.
			/// </summary>
			void IGuiServices.CheckAsyncStopProcessing()
				{
				}
			}

		sealed class RenderGuiWrapper : IRenderGui
			{
			readonly RebuildAllController _owner;
			/// <summary>
			/// The engine sets _pageCount through PageCount, and each IncPage call adds one to
			/// _processedPages; calcPercentage reads both.
			/// </summary>
			int _pageCount;
			int _processedPages;


			public RenderGuiWrapper(RebuildAllController owner)
				{
				_owner = owner;
				}

			void ILogTargetSimple.Log(string text)
				{
				}

			void ILogTargetSimple.LogError(string text)
				{
				}

			void ILogTargetSimple.LogWarning(string text)
				{
				}

			void ILogTarget.Log(LogLevel level, string text)
				{
				}

			void ILogTarget.LogError(LogLevel level, string text)
				{
				}

			void ILogTarget.LogWarning(LogLevel level, string text)
				{
				}

			void ILogTarget.WriteLogToFile()
				{
				}

			string? ILogTarget.GetPrevLogMessage(LogLevel level) => null;

			bool ILogTarget.AutoBreak
				{
				set
					{
					}
				}

			void IRenderGui.NotifyUploaded(long fileSize, TimeSpan duration)
				{
				}

			void IProgressLogTarget.CheckAsyncStopProcessing()
				{
				}

			void IProgressLogTarget.SetProgressText(string? text)
				{
				// The text is ignored, and each call only triggers a fresh percentage report.
				_owner.safeCallProgressAction(calcPercentage());
				}

			void IProgressLogTarget.SetCompleteProgressText(string? text)
				{
				_owner.safeCallProgressAction(calcPercentage());
				}

			private int calcPercentage()
				{
				if (_pageCount != 0)
					{
					// With 3 of 8 pages done this is 0.375 × 100 = 37.5, which the int cast
					// truncates to 37; before PageCount is set the method returns 0.
					return (int)(((float)_processedPages / _pageCount) * 100f);
					}
				return 0;
				}

			IProgressLogTargetUser? IProgressLogTarget.User
				{
				get
					{
					return null;
					}
				set
					{
					}
				}

			int IRenderGui.PageCount
				{
				set
					{
					_pageCount = value;
					}
				}

			void IRenderGui.IncPage()
				{
				_processedPages++;
				}

			public Cancelable Cancelable => null!;
			}

		public async Task RunAsync(CancellationToken cancellationToken = default)
			{
			// StoreInformation.All is used here, unlike the single-page build, which creates store
			// information for one output flavor.
			RebuildAllBuildParameterInfo buildParameters = new RebuildAllBuildParameterInfo(_context.WebProject, StoreInformation.All);
			buildParameters.GenerateRssIfApplicable = true;
			buildParameters.GenerateWebFontFilesIfApplicable = true;
			buildParameters.GenerateShopFilesIfApplicable = true;
			buildParameters.GenerateServerBackendFilesIfApplicable = true;

			buildParameters.ForceRssGeneration = true;
			// DontAllow is passed to the visibility check so that no progress GUI can be
			// requested.
			autoConfigureForRebuild(buildParameters, ProgressGuiMode.DontAllow);

			IRenderGui renderGui = new RenderGuiWrapper(this);
			IGuiServices guiServices = new GuiServicesWrapper(new ExceptionHandlerWrapper());
			// The wrappers go into global state before the engine starts, and the finally block
			// below clears them again.
			GuiAbstractor.Current.Services = guiServices;
			GuiAbstractor.Current.LogTarget = renderGui;
			try
				{
				// The engine gets a clone of the context with the wrappers set on it, not _context
				// itself.
				RenderEngine engine = new RenderEngine(_context.Clone().Set(renderGui).Set(guiServices));
				await engine.ProcessAsync(buildParameters, cancellationToken).ConfigureAwait(false);
				}
			finally
				{
				GuiAbstractor.Current.Services = null;
				GuiAbstractor.Current.LogTarget = null;
				}
			}

		void autoConfigureForRebuild(BuildParameterInfo buildParameters, ProgressGuiMode progressGuiMode)
			{
			buildParameters.CheckAndSetVisibilities(CheckAndSetVisibilityMode.All, progressGuiMode);

			buildParameters.WantProcessCopyJobs = true;
			buildParameters.WantProcessNonCopyJobs = true;
			buildParameters.GenerateRssIfApplicable = true;
			buildParameters.GenerateWebFontFilesIfApplicable = true;
			buildParameters.GenerateShopFilesIfApplicable = true;
			buildParameters.GenerateServerBackendFilesIfApplicable = true;
			buildParameters.GenerateSitemapIfApplicable = true;
			buildParameters.GenerateRobotsTxtIfApplicable = true;
			buildParameters.GenerateFaviconsEtAlIfApplicable = true;

			buildParameters.ForceRssGeneration = true;
			buildParameters.ForceSitemapGeneration = true;
			buildParameters.ForceRobotsTxtGeneration = true;
			buildParameters.ForceFaviconsEtAlGeneration = true;
			// Every predefined page ID is selected, along with every copy job for the global
			// folder environment, the store information and the requested original types.
			buildParameters.PageIDs = buildParameters.GetPredefinedAllPageIDs();
			buildParameters.JobsToCopy = buildParameters.GetPredefinedAllCopyJobs(_context.GlobalFolderEnvironment, buildParameters.StoreInformation, _originalTypes);
			}

		/// <summary>
		/// Passes fixed constructor arguments to the base class, and replaces the asynchronous
		/// visibility hook with a direct call to DoCheckAndSetVisibilities.
		/// </summary>
		sealed class RebuildAllBuildParameterInfo : BuildParameterInfo
			{
			public RebuildAllBuildParameterInfo(WebProject webProject, StoreInformation storeInformation)
				: base(webProject, storeInformation, true, null)
				{
				}

			protected override void DoAsyncCheckAndSetVisibilities(WebDependencyManager mgr, CheckAndSetVisibilityMode visibilityMode)
				{
				DoCheckAndSetVisibilities(mgr, visibilityMode);
				}
			}
		}
	}
