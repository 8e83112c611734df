/*
 * Picks a default layout for a web project, and forces template assets to be copied again while
 * invalidating the related caches. The default comes from searching the layout folders, local ones
 * first, and taking the first layout whose minimum license level the current license meets.
 */
using System.Collections.Concurrent;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Upgrading.ClientLibrary;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.HighLevel;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Core;

public static class LayoutController
{
	public static Layout GetDefaultLayout(WebProject webProject)
	{
		if (webProject.Context == null)
			throw new ArgumentNullException(nameof(webProject.Context));

		var sfs = new FolderScopeSearchHelper(new FolderScopeSearchContext(webProject.Context.GlobalFolderEnvironment, webProject.Context.CachingEnvironment, webProject.Context.PersistanceEnvironment, webProject));

		// Folders are searched local first, so a selectable local layout wins over a global one.
		var layout = LayoutSelectionController.GetAllLayouts(sfs.GetFolders(FolderKind.Layouts, FolderSortOrder.LocalFirst), false).Where(canSelectLayout).FirstOrDefault();


		// A fresh Layout for the same folder is returned, so its configuration loads anew instead
		// of sharing the instance used for the license check.
		if (layout is not null)
			return new Layout(layout.BaseFolderPath);

		throw new ZpRuntimeBusinessLogicException(Properties.Resources.LayoutController_GetDefaultLayout_NoDefaultLayoutFound);
	}


	/// <summary>
	/// Prüft auf MinLic und gibt das zurück, ob dieses Layout wählbar sein soll.
	/// </summary>
	private static bool canSelectLayout(Layout? layout)
	{
		// Level0 is always selectable, Level1 needs the LiteLight feature and Level2 needs
		// UpsellingLight. Any other level throws.
		switch (layout.Configuration.MinLic)
		{
			case MinimumLayoutLicense.Level0: return true;
			case MinimumLayoutLicense.Level1: return LicenseManager.Instance.HasFeature(FeatureTypes.LiteLight);
			case MinimumLayoutLicense.Level2: return LicenseManager.Instance.HasFeature(FeatureTypes.UpsellingLight);
			default: throw new ZpRuntimeBusinessLogicException("mll");
		}
	}


	public static void HighLevelForceAllTemplateAssetsCopied(WebProject webProject, bool pagesToo, bool allAssetsToo, string reason)
	{
		if (webProject == null)
			throw new ArgumentNullException(nameof(webProject));

		if (webProject.Context == null)
			throw new ArgumentNullException(nameof(webProject.Context));
			
		// Template assets are flagged first, then optionally all pages and all project assets.
		// Only after that are the memory and SQL caches, the in-memory cache and the lifetime
		// storages cleared.
		RenderFileOperationManager.ForceAllTemplateAssetsCopied(webProject, reason);

		if (pagesToo)
			webProject.DependencyManager.SetAllPagesDirty(reason + " - Alle Template-Assets werden erzwungen neu kopiert, und hiermit auch die Seiten.", PageSetDirtyMode.All);

		if (allAssetsToo)
			RenderFileOperationManager.ForceAllProjectAssetsCopied(webProject, reason + " - Alle Projekt-Bilder und -Dateien werden erzwungen neu kopiert.");


		webProject.Context.CachingEnvironment?.MemCacheManager?.InvalidateData();
		webProject.Context.CachingEnvironment?.SqlCacheManager?.InvalidateData();
		webProject.ClearInMemoryCache();
		webProject.ClearLifetimeStorages();

		// When the project has a variant, font usage is handled again for it once the caches are
		// cleared.
		var variant = webProject.GetVariant(true);
		if (variant != null)
		{
			var rv = new LayoutFontUsageHandler(webProject);
			rv.HandleModified(variant);
		}
	}
}
