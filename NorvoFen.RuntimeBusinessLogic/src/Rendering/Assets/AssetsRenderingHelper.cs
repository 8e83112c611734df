/*
 * Renders a list of bundle source assets into preview output for one web project. It turns the
 * assets into copy jobs and builds render parameters that switch off RSS, web font, shop and
 * server backend generation. Those parameters force bundle generation, process the copy jobs and
 * clear the render cache. The render engine then runs on a thread-pool task. During the run,
 * helper GUI wrappers sit in the process-wide GuiAbstractor, and default-template fallback is
 * switched on inside a project options guard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;
using NorvoFen.RuntimeBusinessLogic.Layouts.Preview;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Assets
{
	public sealed class AssetsRenderingHelper
	{
		private WebProject? _project;

		public AssetsRenderingHelper(WebProject project)
		{
			_project = project;
		}

		public async Task RenderAssetsToPreviewAsync(IList<BundleSourceInfo>? assets, CancellationToken cancellationToken = default)
		{
			// A missing project or an empty asset list returns before any job is built or any
			// global GUI state is set.
			if (_project == null || assets == null || assets.Count <= 0)
			{
				return;
			}

			cancellationToken.ThrowIfCancellationRequested();

			var storeInformation = new StoreInformation(OutputFlavor.Preview);
			var bundleJobCreationController = new BundleRenderJobCreationController(_project.Context.GetFolderScopeSearchContext(_project));
			// The bundle source assets become the copy jobs passed below as JobsToCopy.
			var copyJobs = bundleJobCreationController.GenerateJobs(null, storeInformation, assets.ToArray());
			var buildParameters = new RenderEngineParameterInfo(_project, storeInformation, false, null)
			{
				GenerateRssIfApplicable = false,
				GenerateWebFontFilesIfApplicable = false,
				GenerateShopFilesIfApplicable = false,
				GenerateServerBackendFilesIfApplicable = false,
				ForceRssGeneration = false,
				PageIDs = [],
				AllowOnDemandBundleCreation = true,
				ForceWebFontsGeneration = false,
				ForceBundleGeneration = true,
				WantProcessCopyJobs = true,
				WantClearRenderCache = true,
				WriteStateBackToDatabase = false,
				IsLayoutEditor = true,
				JobsToCopy = copyJobs
			};

			var renderGui = new HelperRenderGuiWrapper(null);
			var guiServices = new HelperGuiServicesWrapper(new HelperExceptionHandlerWrapper());

			// These globals are set before the try block, so the finally block clears them even
			// when engine creation or processing throws.
			GuiAbstractor.Current.Services = guiServices;
			GuiAbstractor.Current.LogTarget = renderGui;
			// The guard wraps the project options and is disposed when the method exits, after the
			// finally block below.
			using var ignoredProjectOptions = new WebProjectContextOptionsGuard(_project.Context.Options);
			_project.Context.Options.AllowFallbackToDefaultTemplate = true;
			try
			{
				var renderEngine = new RenderEngine(new RenderEngineContext
				{
					GlobalFolderEnvironment = _project.Context.GlobalFolderEnvironment,
					CachingEnvironment = _project.Context.CachingEnvironment,
					PersistanceEnvironment = _project.Context.PersistanceEnvironment,
					Gui = renderGui,
					GuiServices = guiServices,
					LayoutAndVariantLocator = _project.Context.LayoutAndVariantLocator,
					PreviewOutputWebServerEnvironment = _project.Context.PreviewOutputWebServerEnvironment,
					WebProject = _project,
					ShopValidation = null
				});

				// The token goes to both Task.Run and ProcessAsync, so a cancellation before the
				// task starts skips the run. Because of ConfigureAwait(false), the finally block
				// may run on a pool thread.
				await Task.Run(() => renderEngine.ProcessAsync(buildParameters, cancellationToken), cancellationToken).ConfigureAwait(false);
			}
			finally
			{
				GuiAbstractor.Current.Services = null;
				GuiAbstractor.Current.LogTarget = null;
			}
		}
	}
}
