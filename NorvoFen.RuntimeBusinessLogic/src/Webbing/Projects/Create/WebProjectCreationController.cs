using System;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaShortPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Preview;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create
{
	/// <summary>
	/// Creates web projects from project templates and brings existing ones up to the current version.
	/// </summary>
	public sealed partial class WebProjectCreationController
	{
		private readonly WebProjectCreateContext _createContext;

		public WebProjectCreationController(WebProjectCreateContext createContext)
		{
			_createContext = createContext;
		}

		/// <summary>
		/// Copies the template into a new folder of the projects folder, named from the web name
		/// (else the template's), upgrades it, builds it unless no full build is wanted, and hands
		/// it to the finish action. Runs on a worker.
		/// </summary>
		public Task<WebProjectCreateResult> CreateProjectAsync(WebProjectCreateInformation2 information, CancellationToken cancellationToken)
		{
			return Task.Run(async () =>
			{
				var globalFolderEnvironment = information.GlobalFolderEnvironment ?? _createContext.Context?.GlobalFolderEnvironment;
				var template = information.ProjectTemplate ?? throw new ArgumentException("No project template given.", nameof(information));
				var folderName = MakeValidFolderName(globalFolderEnvironment, string.IsNullOrEmpty(information.WebName) ? template.Name : information.WebName);
				var projectFolder = globalFolderEnvironment!.FolderStorageManager.ProjectsFolder.CombineDirectory(folderName).CheckCreate();

				LayoutCloneController.CopyFolderContent(template.BaseFolderPath, projectFolder,
					new Cancelable(_ => cancellationToken.IsCancellationRequested ? CancelMode.Cancel : CancelMode.Continue));
				cancellationToken.ThrowIfCancellationRequested();

				var projectPath = new ZspFileOrDirectoryInfo(projectFolder.FullName);
				using var webProject = new WebProject(_createContext.Context, ReadOnlyMode.Writable);
				webProject.Context.LayoutAndVariantLocator = new DefaultLayoutAndVariantLocator(webProject);
				webProject.Events.CheckOpen.Add((_, e) => { e.Success = true; });
				webProject.Load(projectPath);

				UpgradeAndConvertWebProject(information.UpgradeWithLinkedDll, webProject, false, information.GetOnlineCommandUrl, information.LoggingInfos, false);

				if (information.WantFullBuild)
				{
					await RebuildAllAsync(webProject, _createContext.ProgressAction, cancellationToken).ConfigureAwait(false);
				}

				information.FinishAction?.Invoke(webProject);
				webProject.Close(WaitFinishedInfo.MainGroup, false);

				return new WebProjectCreateResult { ProjectFileOrFolderPath = projectPath };
			}, cancellationToken);
		}

		/// <summary>
		/// Brings the loaded project up to the current version through the caller's upgrade, when the
		/// upgrade check asks for it or the conversion is forced; the project is closed meanwhile and loaded anew.
		/// A failed upgrade throws its first exception; with report set, the upgrade's messages are
		/// logged.
		/// </summary>
		public void UpgradeAndConvertWebProject(
			Func<UpgradeWithLinkedDllInformation, WebProjectUpgradePerformResult>? upgradeWithLinkedDll,
			WebProject webProject,
			bool report,
			Func<string, string>? getOnlineCommandUrl,
			LoggingInfos? loggingInfos,
			bool forceConversionFromStaticToDynamicIds)
		{
			if (upgradeWithLinkedDll == null) return;

			var baseFolderPath = webProject.BaseFolderPath.FullName;
			var checkResult = WebProjectUpgradeController.CheckUpdate(new WebProjectUpgradeCheckInformation
			{
				WebProjectBaseFolderPath = baseFolderPath,
				LayoutDownloader = _createContext.LayoutDownloader,
				WidgetDownloader = _createContext.WidgetDownloader,
				Force = forceConversionFromStaticToDynamicIds,
				GetOnlineCommandUrl = getOnlineCommandUrl,
			});
			if (!forceConversionFromStaticToDynamicIds && !checkResult.NeedUpgrade) return;

			_createContext.ProgressAction?.Invoke(new CreateNotifyInfo
			{
				ProgressText = Resources.SR_WebProjectCreationController_ConvertingProject,
				FooterText = Resources.SR_WebProjectCreationController_ConvertingProject
			});

			// The project is closed while the upgrade works on its folder and loaded anew after it.
			webProject.Close(WaitFinishedInfo.MainGroup, false);
			WebProjectUpgradePerformResult result;
			try
			{
				result = upgradeWithLinkedDll(new UpgradeWithLinkedDllInformation
				{
					WebProjectBaseFolderPath = baseFolderPath,
					Force = forceConversionFromStaticToDynamicIds,
					ProgressAction = _createContext.ProgressAction,
					UpgradeCheckResult = checkResult
				});
			}
			finally
			{
				webProject.Load(new ZspFileOrDirectoryInfo(baseFolderPath));
			}

			var exception = result?.GetException();
			if (exception != null) throw exception;
			if (report && result != null && result.AnythingToShowToEndUser)
			{
				LogAndTraceHelper.LogInfo(result.MakeFullText());
			}
		}

		/// <summary>
		/// A full rebuild of the project on a worker, reporting the render progress.
		/// </summary>
		public static Task RebuildAllAsync(WebProject project, CreateProgressAction? progress, CancellationToken cancellationToken)
		{
			return Task.Run(async () =>
			{
				var cancelable = new Cancelable(_ => cancellationToken.IsCancellationRequested ? CancelMode.Cancel : CancelMode.Continue);
				var gui = new HelperRenderGuiWrapper(cancelable)
				{
					ProgressAction = info => progress?.Invoke(new CreateNotifyInfo { ProgressText = info.ProgressText, FooterText = info.ProgressText })
				};
				var context = new RenderEngineContext
				{
					WebProject = project,
					GlobalFolderEnvironment = project.Context.GlobalFolderEnvironment,
					CachingEnvironment = project.Context.CachingEnvironment,
					PersistanceEnvironment = project.Context.PersistanceEnvironment,
					PreviewOutputWebServerEnvironment = project.Context.PreviewOutputWebServerEnvironment,
					LayoutAndVariantLocator = new DefaultLayoutAndVariantLocator(project),
					Gui = gui
				};
				await new FullRebuildAllController(context).RunAsync(cancelable, true, cancellationToken).ConfigureAwait(false);
			}, cancellationToken);
		}

		/// <summary>
		/// A folder name made from a project's title. A name already taken in the projects folder
		/// gets a number, counted on from the one the name ends with ("Web" → "Web2", "Web2" → "Web3").
		/// </summary>
		public static string MakeValidFolderName(IGlobalFolderEnvironment globalFolderEnvironment, string name)
		{
			var folderName = ProducerStringHelper.MakeValidFolderName(name);
			var projectsFolder = globalFolderEnvironment?.FolderStorageManager?.ProjectsFolder;
			if (projectsFolder == null || !projectsFolder.CombineDirectory(folderName).Exists)
			{
				return folderName;
			}

			var hasNumber = ProducerFileHelper.DetectLastNumberInString(folderName, out var before, out var after, out var number, out var digits);
			var next = hasNumber ? number + 1 : 2;
			string result;
			do
			{
				result = hasNumber ? before + ProducerFileHelper.MakeNumLen(next, digits) + after : folderName + next;
				next++;
			}
			while (projectsFolder.CombineDirectory(result).Exists);

			return result;
		}
	}
}
