/*
 * Runs a full rebuild of a web project without an interactive GUI. Run builds a parameter object
 * that covers all output flavors, forces RSS, sitemap and robots.txt generation, and selects all
 * pages and the copy jobs matching the original types given to the constructor; it then hands that
 * object to a RenderEngine. Before rendering it registers minimal GUI services and a log target on
 * the shared GuiAbstractor.Current, and clears both in a finally block so they do not outlive the
 * run. The log target drops every log message and turns each progress-text update into a call of
 * the optional ProgressAction. Errors sent to the exception handler are rethrown, so they leave
 * Run as exceptions.
 */
using System;

using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Gui;
using NorvoFen.LegacyRuntimeBusinessLogic.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish.Build
{
	public class RebuildAllController
	{
		#region Fields 

			private readonly IRuntimeBusinessLogicHost _host;
			/// <summary>
			/// Filters the copy jobs chosen in autoConfigureForRebuild; with no extra constructor
			/// arguments, params makes this an empty array.
			/// </summary>
			private readonly FileOperationOriginalType[] _originalTypes;
			private readonly WebProject	                  _project;

		#endregion Fields 

		#region Constructors 

			public RebuildAllController(IRuntimeBusinessLogicHost host, WebProject project, params FileOperationOriginalType[] originalTypes)
			{
				_host = host;
				_project = project;
				_originalTypes = originalTypes;
			}

		#endregion Constructors 

		#region Properties 

			/// <summary>
			/// Write-only from outside; read only through safeCallProgressAction, once per
			/// progress-text update from the render engine.
			/// </summary>
			public ProgressActionDelegate ProgressAction { private get; set; }

		#endregion Properties 

		#region Methods 

			/// <summary>
			/// Turns on copy and non-copy jobs, forces all three generators and selects the
			/// predefined full page and copy-job sets; progressGuiMode is passed only to the
			/// visibility check.
			/// </summary>
			private void autoConfigureForRebuild(BuildParameterInfo buildParameters, ProgressGuiMode progressGuiMode)
			{
				buildParameters.CheckAndSetVisibilities(CheckAndSetVisibilityMode.All, progressGuiMode);
				buildParameters.WantProcessCopyJobs				= true;
				buildParameters.WantProcessNonCopyJobs			= true;
				buildParameters.GenerateRssIfApplicable			= true;
				buildParameters.GenerateSitemapIfApplicable		= true;
				buildParameters.GenerateRobotsTxtIfApplicable	= true;
				buildParameters.ForceRssGeneration				= true;
				buildParameters.ForceSitemapGeneration			= true;
				buildParameters.ForceRobotsTxtGeneration		= true;
				buildParameters.PageIDs							= buildParameters.GetPredefinedAllPageIDs();
				// Copy jobs use this parameter object's own StoreInformation and are narrowed to
				// _originalTypes.
				buildParameters.JobsToCopy						= buildParameters.GetPredefinedAllCopyJobs(buildParameters.StoreInformation, _originalTypes);
			}

			private void safeCallProgressAction()
			{
				// Copying to a local means a concurrent set to null between the check and the call
				// cannot cause a NullReferenceException.
				var safeCall = ProgressAction;
				if (safeCall != null) {
					safeCall.Invoke();
				}
			}

			public void Run()
			{
				//
				//  Configure things
				//
				var buildParameters	= new RebuildAllBuildParameterInfo(_project, new StoreInformation(OutputFlavor.AllFlavors)){
					GenerateRssIfApplicable	= true,
					ForceRssGeneration		= true
				};
				// The initializer already set the RSS flags; this call sets them again together
				// with everything else, with the progress GUI disallowed.
				autoConfigureForRebuild(buildParameters, ProgressGuiMode.DontAllow);

				//
				//  Create Render-Gui-Workaround and register it
				//
				var logTarget = new RenderGuiWrapper(this);
				// The wrapped exception handler rethrows, so a reported error aborts the rebuild.
				var ioGui = new GuiServicesWrapper(new ExceptionHandlerWrapper());
				// GuiAbstractor.Current is shared state; these registrations hold only for the
				// duration of this render.
				GuiAbstractor.Current.Services = ioGui;
				GuiAbstractor.Current.LogTarget	= logTarget;

				//
				//  Do it!
				//
				RenderEngine	rengine;
				try {
					rengine = new RenderEngine(_host, _project, logTarget, ioGui);
					rengine.Process(buildParameters);
				} finally {
					// Runs even if the engine throws, so a failed rebuild does not leave this
					// run's wrappers registered globally.
					GuiAbstractor.Current.Services = null;
					GuiAbstractor.Current.LogTarget	= null;
				}
			}
		#endregion Methods 

		#region Nested Types 

			public delegate void ProgressActionDelegate();

			/// <summary>
			/// Rethrows every exception it is asked to show, turning display requests into failures
			/// of Run.
			/// </summary>
			private class ExceptionHandlerWrapper : IExceptionHandler
			{
				void IExceptionHandler.ShowException(Exception exception)
				{
					throw exception;
				}
			}

			private class GuiServicesWrapper : IGuiServices
			{
				#region Fields 

					private readonly IExceptionHandler _exceptionHandler;

				#endregion Fields 

				#region Constructors 

					public GuiServicesWrapper(IExceptionHandler exceptionHandler)
					{
						_exceptionHandler = exceptionHandler;
					}

				#endregion Constructors 

				#region Properties 

					IExceptionHandler IGuiServices.ExceptionHandler { get { return _exceptionHandler; } }

				#endregion Properties 

				#region Methods 

					/// <summary>
					/// No-op: nothing in this controller ever requests a stop.
					/// </summary>
					void IGuiServices.CheckAsyncStopProcessing()
					{
					}

				#endregion Methods 

			}

			private class RebuildAllBuildParameterInfo : BuildParameterInfo
			{
				#region Methods 

					/// <summary>
					/// Calls DoCheckAndSetVisibilities directly with the same manager and mode,
					/// bypassing any asynchronous path.
					/// </summary>
					protected override void DoAsyncCheckAndSetVisibilities(WebDependencyManager mgr, CheckAndSetVisibilityMode visibilityMode)
					{
						DoCheckAndSetVisibilities(mgr, visibilityMode);
					}
				
					#region Constructors 

						/// <summary>
						/// Uses the normal input and output contexts of the project.
						/// </summary>
						public RebuildAllBuildParameterInfo(WebProject webProject, StoreInformation storeInformation): base(webProject, storeInformation)
						{
						}

					#endregion Constructors 

				#endregion Methods 
			}

			/// <summary>
			/// Log target for the headless run: all log calls do nothing, User always reads null
			/// and ignores writes, and only the two progress-text methods have an effect.
			/// </summary>
			private class RenderGuiWrapper : IRenderGui
			{
				#region Fields 

					private readonly RebuildAllController _owner;

				#endregion Fields 

				#region Constructors 

					public RenderGuiWrapper(RebuildAllController owner)
					{
						_owner = owner;
					}

				#endregion Constructors 

				#region Methods 

					void IProgressLogTarget.CheckAsyncStopProcessing()
					{
					}

					IProgressLogTargetUser IProgressLogTarget.User
					{
						get { return null; }
						set { }
					}

					void IProgressLogTarget.SetProgressText(string text)
					{
						// The text is ignored; the callback only learns that progress happened.
						_owner.safeCallProgressAction();
					}

					void IProgressLogTarget.SetCompleteProgressText(string text)
					{
						_owner.safeCallProgressAction();
					}

					void ILogTarget.Log(LogLevel level, string text)
					{
					}

					void ILogTarget.LogError(LogLevel level, string text)
					{
					}

					void ILogTarget.WriteLogToFile()
					{
					}

					string ILogTarget.GetPrevLogMessage(LogLevel level) => null;

					void ILogTarget.LogWarning(LogLevel level, string text)
					{
					}

					bool ILogTarget.AutoBreak{ set{} }

					void IRenderGui.IncPage()
					{
					}

					public void LogError(string text)
					{
					}

					public void LogWarning(string text)
					{
					}

					public void Log(string text)
					{
					}

					int IRenderGui.PageCount { set { } }
					
				#endregion Methods 
			}

		#endregion Nested Types 
	}
}
