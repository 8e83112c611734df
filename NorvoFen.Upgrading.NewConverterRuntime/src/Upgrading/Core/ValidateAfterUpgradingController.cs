/*
 * Runs a full rebuild of a project's preview output (OutputFlavor.Preview). Progress text comes
 * from the formatter of MoveFromTemporaryToRealFolderAfterSuccessfulUpgradeController. Unlike the
 * rebuild after moving, it takes its environments from the project's own context and lets the
 * caller cancel through progress.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Layouts.Preview;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Core;

internal static class ValidateAfterUpgradingController
{
    public static void Validate(WebProject webProject, Cancelable progress, Action<string> additionalProgressInfoAction)
    {
        var renderGuiWrapper = new HelperRenderGuiWrapper(progress)
        {
            ProgressAction = info =>
            {
                // A cancel request in the report throws here and ends the rebuild; otherwise each
                // report's text, even an empty one, goes to the caller's callback.
                CancelHelper.CheckThrowCancel(info.Cancelable, null);
                additionalProgressInfoAction?.Invoke(MoveFromTemporaryToRealFolderAfterSuccessfulUpgradeController.MakeProgressActionText(info));
            }
        };
        var guiServicesWrapper = new HelperGuiServicesWrapper(new HelperExceptionHandlerWrapper());
        var rebuildAll = new FullRebuildAllController(new RenderEngineContext
                {
                    WebProject = webProject,
                    CachingEnvironment = webProject.Context.CachingEnvironment,
                    GlobalFolderEnvironment = webProject.Context.GlobalFolderEnvironment,
                    Gui = renderGuiWrapper,
                    GuiServices = guiServicesWrapper,
                    LayoutAndVariantLocator = new DefaultLayoutAndVariantLocator(webProject),
                    PreviewOutputWebServerEnvironment = webProject.Context.PreviewOutputWebServerEnvironment
                },
                OutputFlavor.Preview, false, null);
        // Each cancel check calls progress with a null argument; when progress is null the result
        // is CancelMode.None, and the rebuild runs to the end.
        rebuildAll.Run(_ => progress?.Invoke(null) ?? CancelMode.None);
    }
}
