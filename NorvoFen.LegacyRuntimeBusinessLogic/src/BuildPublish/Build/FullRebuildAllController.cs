/*
 * Runs a complete, GUI-less rebuild of a web project. If the project's settings have a layout, Run
 * first resets and recalculates that layout's user item definitions and applies the layout, plus
 * its variant if one is named, to the template. It then applies template modifications to the web
 * project through TemplateRefreshController. Finally buildWebsiteComplete configures a
 * HelperBuildParameterInfo and hands it to RenderEngine. The Cancelable is checked between these
 * stages and is also given to the render environment, so the engine can check it while rendering.
 */
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.LegacyRuntimeBusinessLogic.Gui;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish.Build
{
    public sealed class FullRebuildAllController
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly IRenderingInputOutputContexts _inputOutputContexts;
        /// <summary>
        /// When true, buildWebsiteComplete calls AutoConfigureForBuild instead of
        /// AutoConfigureForRebuild; the default false means a full rebuild.
        /// </summary>
        private readonly bool _noRebuildOnlyBuild;
        /// <summary>
        /// Filled from the params argument, so it is an empty array when the caller passes no types
        /// and null only if null is passed explicitly; it is handed on unchanged to the
        /// AutoConfigure call.
        /// </summary>
        private readonly FileOperationOriginalType[] _originalTypes;
        private readonly OutputFlavor _outputFlavor;
        private readonly OverrideAllowApplyLayout _overrideAllowApplyLayout;
        private readonly WebProject _webProject;

        public FullRebuildAllController(IRuntimeBusinessLogicHost host, WebProject webProject,
                                        OutputFlavor outputFlavor = OutputFlavor.AllFlavors,
                                        bool noRebuildOnlyBuild = false,
                                        IRenderingInputOutputContexts inputOutputContexts = null,
                                        OverrideAllowApplyLayout overrideAllowApplyLayout =
                                            OverrideAllowApplyLayout.DoNotAllow,
                                        params FileOperationOriginalType[] originalTypes)
        {
            _host = host;
            _webProject = webProject;
            _outputFlavor = outputFlavor;
            _noRebuildOnlyBuild = noRebuildOnlyBuild;
            // When no contexts are supplied, the normal input/output contexts for this project are
            // used, so _inputOutputContexts is never null after construction.
            _inputOutputContexts = inputOutputContexts ?? new NormalRenderingInputOutputContexts(webProject);
            _overrideAllowApplyLayout = overrideAllowApplyLayout;
            _originalTypes = originalTypes;
        }

        public void Run(Cancelable cancelable)
        {
            // Layout work is skipped entirely when the settings have no layout, and the run starts
            // directly with the template refresh.
            if (_webProject.SettingsLayout.ExistsLayout)
            {
                Layout layout = _webProject.SettingsLayout.Layout;
                // The definitions are cleared and stored before ApplyChangesToUserItemDefinitions
                // runs, then stored again after CalculateFormulas, so both the reset and the
                // calculated result are persisted in that order.
                layout.UserItemDefinitions.Clear();
                layout.UserItemDefinitions.Store();
                layout.ApplyChangesToUserItemDefinitions();

                layout.CalculateFormulas();
                layout.UserItemDefinitions.Store();

                checkCancelCreation(cancelable);

                string variantFileName = _webProject.SettingsLayout.VariantFileName;
                // Only the file name with extension of the variant is passed on. An empty result
                // takes the plain layout path in applyLayoutModificationsToTemplate. The true
                // marks the layout as already temporary.
                applyLayoutModificationsToTemplate(_webProject, layout,
                                                   ZlpPathHelper.GetNameWithExtension(variantFileName), true);
            }

            // This step runs whether or not a layout was applied above; it uses the project's own
            // TemplateProjectsManager.
            var modifyController = new TemplateRefreshController(_host, _webProject, _webProject.TemplateProjectsManager);

            modifyController.ApplyTemplateModificationsToWebProject(false, _overrideAllowApplyLayout);

            checkCancelCreation(cancelable);

            buildWebsiteComplete(cancelable);

            checkCancelCreation(cancelable);
        }

        private void buildWebsiteComplete(Cancelable cancelable)
        {
            // StoreInformation is built from _outputFlavor, which is all flavors unless the
            // constructor was told otherwise.
            var param = new HelperBuildParameterInfo(
                _webProject, new StoreInformation(_outputFlavor), _inputOutputContexts);
            if (_noRebuildOnlyBuild)
            {
                param.AutoConfigureForBuild(ProgressGuiMode.DontAllow, _originalTypes);
            }
            else
            {
                param.AutoConfigureForRebuild(ProgressGuiMode.DontAllow, _originalTypes);
            }

            // A single environment object serves as both GUI and log target for the engine, so
            // cancellation and logging go through the same Cancelable-backed instance.
            var renderGuiEnv = new HelperRenderGuiEnvironment(cancelable);

            var renderEngine = new RenderEngine(_host, _webProject, renderGuiEnv, renderGuiEnv);

            renderEngine.Process(param);
        }

        /// <summary>
        /// With no variant name, LayoutController applies the bare layout. Otherwise the named
        /// snapshot is looked up in the project's local variants folder under the layout's folder
        /// name, and layout and variant are applied together.
        /// </summary>
        private void applyLayoutModificationsToTemplate(WebProject webProject, Layout newLayout,
                                                        string newVariantFileName, bool isAlreadyTemporaryLayout)
        {
            if (string.IsNullOrEmpty(newVariantFileName))
            {
                var layoutController = new LayoutController();
                layoutController.ApplyLayoutToWebProject(_host,
                                                         newLayout, webProject,
                                                         webProject.TemplateProjectsManager, _overrideAllowApplyLayout);
            }
            else
            {
                LayoutSnapshot snapshot =
                    LayoutSnapshotManager.GetSnapshotByName(_host, webProject,
                                                            newLayout.FolderNameIntelligent, newVariantFileName,
                                                            webProject.SettingsGeneral.LocalVariantsFolder);
                LayoutSnapshotManager.ApplyLayoutAndVariantToWebProject(
                    _host, newLayout, snapshot, webProject,
                    webProject.TemplateProjectsManager, null,
                    isAlreadyTemporaryLayout, _overrideAllowApplyLayout);
            }
        }

        /// <summary>
        /// Delegates to CancelHelper.CheckThrowCancel, which decides from the Cancelable whether
        /// the run stops at this point.
        /// </summary>
        private static void checkCancelCreation(Cancelable cancelable)
        {
            CancelHelper.CheckThrowCancel(cancelable);
        }

        #region Nested type: HelperBuildParameterInfo

        /// <summary>
        /// The base class is used as is, except that the async visibility hook is routed straight
        /// to DoCheckAndSetVisibilities.
        /// </summary>
        private class HelperBuildParameterInfo : BuildParameterInfo
        {
            public HelperBuildParameterInfo(WebProject webProject,
                                            StoreInformation storeInformation,
                                            IRenderingInputOutputContexts inputOutputContexts)
                : base(webProject, storeInformation, inputOutputContexts)
            {
            }


            protected override void DoAsyncCheckAndSetVisibilities(WebDependencyManager mgr,
                                                                   CheckAndSetVisibilityMode visibilityMode)
            {
                DoCheckAndSetVisibilities(mgr, visibilityMode);
            }
        }

        #endregion
    }
}
