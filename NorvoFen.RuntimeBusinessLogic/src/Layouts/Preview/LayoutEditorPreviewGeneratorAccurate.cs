/*
 * Renders a preview of one page of a web project into a private folder for the layout editor.
 * Initialize picks the page and redirects the project's output base folder to the preview folder,
 * pushing the previous folder on a stack. Uninitialize pops it back. The two path getters push and
 * pop around their own work, so they give preview paths even when the generator is not
 * initialized. CreatePreviewAsync needs Initialize to run first, since it uses the chosen page and
 * layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Preview;

public class LayoutEditorPreviewGeneratorAccurate
{
	private ICachingEnvironment _cachingEnvironment;

	private WebProject _project;

	private int _mainWindowSelectedPageID;

	/// <summary>
	/// Unique per instance: the constructor appends a new GUID folder to the given base path. For
	/// example, base "preview" becomes "preview/&lt;guid&gt;".
	/// </summary>
	private readonly string _previewOutputBaseFolderPath;

	private Ref<Layout> _layout;

	private WebPage _pageToRender;

	private Cancelable _progress;

	private Ref<LayoutVariant> _variant;

	/// <summary>
	/// Lets Uninitialize pop only the folder that Initialize pushed, so repeated Uninitialize calls
	/// do not pop twice.
	/// </summary>
	private bool _wasInitialized;

	/// <summary>
	/// Holds the output folders to restore. Each push has a matching pop, so getter calls made
	/// while initialized return to the preview folder, and the final pop restores the project's own
	/// folder.
	/// </summary>
	private readonly Stack<DirectoryInfo> _previousOutputBaseFolderStack;

	private const OutputFlavor OutputFlavor = NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.OutputFlavor.Preview;

	public LayoutEditorPreviewGeneratorAccurate(ICachingEnvironment cachingEnvironment, WebProject project, int mainWindowSelectedPageID, string previewOutputBaseFolderPath)
	{
		_cachingEnvironment = cachingEnvironment;
		_project = project;
		_mainWindowSelectedPageID = mainWindowSelectedPageID;
		_previewOutputBaseFolderPath = new DirectoryInfo(previewOutputBaseFolderPath).CombineDirectory(Guid.NewGuid().ToString()).FullName;
		_previousOutputBaseFolderStack = new Stack<DirectoryInfo>();
	}

	public FileInfo PreviewFilePath
	{
		get
		{
			pushWebProjectForPreviewRendering(clearCache: false);
			try
			{
				using (new WebProjectContextOptionsGuard(_project.Context?.Options))
				{
					if (_project.Context?.Options != null)
					{
						_project.Context.Options.AllowFallbackToDefaultTemplate = true;
					}

					return _project.PageManager.GetAbsolutePageOutputFilePath(_pageToRender, _layout?.Value, new StoreInformation(NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.OutputFlavor.Preview));
				}
			}
			finally
			{
				popWebProjectForPreviewRendering(clearCache: false);
			}
		}
	}

	public DirectoryInfo PreviewBaseFolderPath
	{
		get
		{
			pushWebProjectForPreviewRendering(clearCache: false);
			try
			{
				using (new WebProjectContextOptionsGuard(_project.Context?.Options))
				{
					if (_project.Context?.Options != null)
					{
						_project.Context.Options.AllowFallbackToDefaultTemplate = true;
					}

					return new FlavorManager(_pageToRender?.WebProject).GetOutputOrPreviewBaseFolderPath(new StoreInformation(NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.OutputFlavor.Preview));
				}
			}
			finally
			{
				popWebProjectForPreviewRendering(clearCache: false);
			}
		}
	}

	public void Initialize(Ref<Layout> layout, Ref<LayoutVariant> variant)
	{
		// Undoes any earlier Initialize, so calling Initialize again does not leave a second
		// redirection on the stack.
		Uninitialize();
		_layout = layout;
		_variant = variant;
		_pageToRender = detectPageToRender();
		pushWebProjectForPreviewRendering();
		_wasInitialized = true;
	}

	private WebPage detectPageToRender()
	{
		// Fallback order: first the page selected in the main window when its ID is positive, then
		// the page with object ID layout_preview_page, then the first global page of the first
		// project folder, counting inactive and hidden pages. If none of these exists, the call
		// throws.
		WebPage webPage = ((_mainWindowSelectedPageID > 0) ? _project.PageManager.GetPageByID(_mainWindowSelectedPageID) : null);
		if (webPage == null)
		{
			webPage = _project.PageManager.GetPageByObjectIDLazy("layout_preview_page");
			if (webPage == null)
			{
				webPage = _project.PageManager.GetFirstGlobalPage(
					_project.PageManager.GetFirstProjectFolder(PageActiveMode.All, PageVisibleMode.All),
					PageActiveMode.All, PageVisibleMode.All);
				if (webPage == null)
				{
					throw new ZpRuntimeBusinessLogicException(
						string.Format(Resources.LayoutEditorPreviewGeneratorAccurate_Initialize_NoPageFound, "layout_preview_page"));
				}
			}
		}

		return webPage;
	}

	public void Uninitialize()
	{
		if (_wasInitialized)
		{
			popWebProjectForPreviewRendering();
			_wasInitialized = false;
		}
	}

	public async Task CreatePreviewAsync(Cancelable progress, CancellationToken cancellationToken = default(CancellationToken))
	{
		_progress = progress;
		await runAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
	}

	private async Task runAsync(CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		// Only a variant the normal user may edit gets its formulas recalculated and stored before
		// rendering.
		if (_variant?.Value != null && _variant.Value.CanNormalUserEdit(_layout.Value))
		{
			_layout.Value.CalculateFormulas(_variant.Value);
			_variant.Value.Store();
		}

		cancellationToken.ThrowIfCancellationRequested();
		// Deletes the old preview output and clears the caches, so no files or cached data from an
		// earlier preview carry over.
		ZspSafeFileOperations.SafeDeleteDirectoryContents(_previewOutputBaseFolderPath);
		clearCaches();
		// Renders only the chosen page in the preview flavor and forces web fonts and bundles. It
		// skips RSS, shop and server backend files and does not write render state back to the
		// database.
		RenderEngineParameterInfo renderEngineParameters = new RenderEngineParameterInfo(_project, new StoreInformation(NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.OutputFlavor.Preview),
			isRebuild: true)
		{
			GenerateRssIfApplicable = false,
			GenerateWebFontFilesIfApplicable = true,
			GenerateShopFilesIfApplicable = false,
			GenerateServerBackendFilesIfApplicable = false,
			ForceRssGeneration = false,
			PageIDs = new UniqueIntCollection
			{
				_pageToRender.ID
			},
			AllowOnDemandBundleCreation = true,
			ForceWebFontsGeneration = true,
			ForceBundleGeneration = true,
			WantProcessCopyJobs = true,
			WantClearRenderCache = true,
			WriteStateBackToDatabase = false,
			IsLayoutEditor = true
		};
		using (RenderFileOperationManager renderFileOperationManager = new RenderFileOperationManager(
			       _project.Context?.GlobalFolderEnvironment, _project, new StoreInformation(NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.OutputFlavor.Preview)))
		{
			IEnumerable<RenderFileOperationJobInfo> source = renderFileOperationManager.GenerateTodoJobCopyAllTemplateAssets();
			// ToList runs the job enumeration while the manager is still alive, before the using
			// block disposes it.
			renderEngineParameters.JobsToCopy = source.ToList();
		}

		HelperRenderGuiWrapper gui = new HelperRenderGuiWrapper(_progress);
		HelperGuiServicesWrapper guiServices = new HelperGuiServicesWrapper(new HelperExceptionHandlerWrapper());
		// The GUI services and log target are shared through GuiAbstractor.Current. The finally
		// block resets them to null, even when rendering fails or is cancelled.
		GuiAbstractor.Current.Services = guiServices;
		GuiAbstractor.Current.LogTarget = gui;
		using (new WebProjectContextOptionsGuard(_project.Context.Options))
		{
			_project.Context.Options.AllowFallbackToDefaultTemplate = true;
			try
			{
				RenderEngine renderEngine = new RenderEngine(new RenderEngineContext
				{
					GlobalFolderEnvironment = _project.Context.GlobalFolderEnvironment,
					CachingEnvironment = _project.Context.CachingEnvironment,
					PersistanceEnvironment = _project.Context.PersistanceEnvironment,
					Gui = gui,
					GuiServices = guiServices,
					LayoutAndVariantLocator = _project.Context.LayoutAndVariantLocator,
					PreviewOutputWebServerEnvironment = _project.Context.PreviewOutputWebServerEnvironment,
					WebProject = _project
				});
				await renderEngine.ProcessAsync(renderEngineParameters, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			}
			finally
			{
				GuiAbstractor.Current.Services = null;
				GuiAbstractor.Current.LogTarget = null;
			}
		}
	}

	private void pushWebProjectForPreviewRendering(bool clearCache = true)
	{
		// Saves the current output base folder so the matching pop can restore it.
		_previousOutputBaseFolderStack.Push(_project.SettingsOutput.GetOutputBaseFolder());
		_project.SettingsOutput.SetOutputBaseFolder(new DirectoryInfo(_previewOutputBaseFolderPath));
		if (clearCache)
		{
			clearCaches();
		}
	}

	private void clearCaches()
	{
		_cachingEnvironment.MemCacheManager.InvalidateData(MemCacheClearerWidgetsPreserver);
		_cachingEnvironment.SqlCacheManager.InvalidateData();
	}

	/// <summary>
	/// Returns false for keys that start with the widget-file prefix and true for all others.
	/// clearCaches passes it to the memory-cache invalidation.
	/// </summary>
	public static bool MemCacheClearerWidgetsPreserver(string key)
	{
		return !key.StartsWith("WidgetFile-3972498-");
	}

	private void popWebProjectForPreviewRendering(bool clearCache = true)
	{
		// An empty stack restores nothing instead of throwing.
		DirectoryInfo directoryInfo = ((_previousOutputBaseFolderStack.Count > 0) ? _previousOutputBaseFolderStack.Pop() : null);
		if (directoryInfo != null)
		{
			_project.SettingsOutput.SetOutputBaseFolder(directoryInfo);
		}

		if (clearCache)
		{
			clearCaches();
		}
	}
}
