// The other half of the partial UpgradeController: the rebuild that the upgrade suggests, run after the project is moved back.
using System;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.RuntimeBusinessLogic.Layouts.Preview;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Core;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Helper;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading
{
	public sealed partial class UpgradeController
	{
		private static void doHandleRebuildSuggestion(
			WebProjectContext context,
			UpgradeResult.RebuildType rebuildSuggestion,
			string projectBasePath,
			Cancelable progress,
			Action<string> additionalProgressInfoAction)
		{
			switch (rebuildSuggestion)
			{
				case UpgradeResult.RebuildType.Rebuild:
				case UpgradeResult.RebuildType.Build:
					var webProject = WebProjectInstanceCreator.NewWebProject(context, ReadOnlyMode.Writable);
					webProject.Events.CheckOpen.Add((_, e) => { e.Success = true; });
					webProject.Load(new ZspFileOrDirectoryInfo(projectBasePath));
					try
					{
						var gui = new HelperRenderGuiWrapper(progress)
						{
							ProgressAction = info =>
							{
								CancelHelper.CheckThrowCancel(info.Cancelable, null);
								additionalProgressInfoAction?.Invoke(
									MoveFromTemporaryToRealFolderAfterSuccessfulUpgradeController.MakeProgressActionText(info));
							}
						};
						new FullRebuildAllController(
							new RenderEngineContext
							{
								WebProject = webProject,
								CachingEnvironment = context.CachingEnvironment,
								GlobalFolderEnvironment = context.GlobalFolderEnvironment,
								Gui = gui,
								GuiServices = new HelperGuiServicesWrapper(new HelperExceptionHandlerWrapper()),
								LayoutAndVariantLocator = new DefaultLayoutAndVariantLocator(webProject),
								PreviewOutputWebServerEnvironment = context.PreviewOutputWebServerEnvironment
							},
							OutputFlavor.Output,
							rebuildSuggestion == UpgradeResult.RebuildType.Build)
							.Run(new Cancelable(_ => progress?.Invoke(null) ?? CancelMode.None));
					}
					finally
					{
						WebProjectCloseAndOpenController.FullyCloseWebProject(webProject,
							new WebProjectCloseAndOpenController.CloseInfo { CloseSimilarDBs = false });
					}
					break;

				case UpgradeResult.RebuildType.None:
					break;

				default:
					throw new ArgumentOutOfRangeException(nameof(rebuildSuggestion));
			}
		}
	}
}
