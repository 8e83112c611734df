/*
 * Gathers the bundle sources that apply to the current search context and returns them as one
 * array, sorted by OrderPosition ascending. Sources are read in a fixed order: shared bundles,
 * then the assets of article styles that are both used and active, then the assets of each valid
 * injected layout folder, then those of the context's layout and variant when set. Cancellation is
 * checked between these stages. The final sort sets the order that job creation later relies on.
 */
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering
{
	// Bundle render source collection logic.
	public sealed class BundleRenderSourceCollectionController
	{
		/// <summary>
		/// Supplies the web project, layout and variant read by GetBundles, and is handed to the
		/// shared-bundle reader and the folder search.
		/// </summary>
		private RuntimeBusinessLogic.Layouts.Scopes.FolderScopeSearchContext searchContext;

		////constructor
		public BundleRenderSourceCollectionController(RuntimeBusinessLogic.Layouts.Scopes.FolderScopeSearchContext searchContext)
		{
			this.searchContext = searchContext;
		}


		////public
		public BundleSourceInfo[] GetBundles(Ralvenor.VoyagerLibrary.Common.IO.Cancelable cancelable)
		{
			System.Collections.Generic.List<BundleSourceInfo> rawBundles = new System.Collections.Generic.List<BundleSourceInfo>(this.getSharedBundles());

			////article styles
			string[] usedStyleNames = this.searchContext.WebProject?.StyleManager?.GetAllUsedAndActiveStyleNames().Select(s => s.ToLowerInvariant()).ToArray();
			if (usedStyleNames != null && usedStyleNames.Length > 0)
			{
				NorvoFen.CommonInterfaces.CancelHelper.CheckThrowCancel(cancelable, null);
				// Only styles with a non-empty name found in the used list are kept, e.g. a used
				// name "Teaser" matches a style named "teaser".
				RuntimeBusinessLogic.Layouts.Styles.Articles.WebArticleStyle[] usedStyles = this.searchContext.WebProject?.StyleManager?
						.GetAllArticleStyles(false, RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters.LegacyInMemoryAdapterBehavior.Run)
						.Where(style => !string.IsNullOrEmpty(style?.Name) && usedStyleNames.Contains(style.Name.ToLowerInvariant())).ToArray();
				if (usedStyles != null && usedStyles.Any())
				{
					foreach (RuntimeBusinessLogic.Layouts.Styles.Articles.WebArticleStyle style in usedStyles)
					{
						if (style != null)
						{
							rawBundles.AddRange(style.Assets);
						}
					}
				}
			}

			////layout/variant
			NorvoFen.CommonInterfaces.CancelHelper.CheckThrowCancel(cancelable, null);
			rawBundles.AddRange(getInjectedLayoutBundles(this.searchContext));
			if (this.searchContext.Layout != null)
			{
				NorvoFen.CommonInterfaces.CancelHelper.CheckThrowCancel(cancelable, null);
				rawBundles.AddRange(getLayoutBundles(this.searchContext.Layout));
			}
			if (this.searchContext.Variant != null)
			{
				NorvoFen.CommonInterfaces.CancelHelper.CheckThrowCancel(cancelable, null);
				rawBundles.AddRange(getVariantBundles(this.searchContext.Variant));
			}

			////sort
			rawBundles.Sort((x, y) => x.OrderPosition.CompareTo(y.OrderPosition));

			// The sort runs on the combined list, so a style asset with a lower OrderPosition ends
			// up ahead of a shared bundle collected before it.
			return rawBundles.ToArray();
		}


		/// <summary>
		/// Searches injected-layout folders local first, flattens their subfolders and skips those
		/// that do not exist. It then loads the configuration assets of each one that passes the
		/// layout path check; this folder order matters only until GetBundles sorts.
		/// </summary>
		private static System.Collections.Generic.IEnumerable<BundleSourceInfo> getInjectedLayoutBundles(RuntimeBusinessLogic.Layouts.Scopes.FolderScopeSearchContext searchContext)
		{
			////search
			RuntimeBusinessLogic.Layouts.Scopes.FolderScopeSearchFolders tempFolders = new RuntimeBusinessLogic.Layouts.Scopes.FolderScopeSearchHelper(searchContext)
					.GetFolders(RuntimeBusinessLogic.Layouts.Scopes.FolderKind.InjectedLayout, RuntimeBusinessLogic.Layouts.Scopes.FolderSortOrder.LocalFirst);

			////load layouts
			System.Collections.Generic.List<BundleSourceInfo> alreadyKnownBundles = new System.Collections.Generic.List<BundleSourceInfo>();
			foreach (System.IO.DirectoryInfo possibleLayout in tempFolders.Folders.SelectMany(f => f?.Folders ?? System.Array.Empty<System.IO.DirectoryInfo>()).Where(f => f.Exists))
			{
				if (RuntimeBusinessLogic.Layouts.Core.LayoutFileHelper.IsValidLayoutPath(new ZetaShortPaths.ZspFileOrDirectoryInfo(possibleLayout.FullName)))
				{
					RuntimeBusinessLogic.Layouts.Core.Layout layout = new RuntimeBusinessLogic.Layouts.Core.Layout(possibleLayout);
					alreadyKnownBundles.AddRange(layout.Configuration.Assets);
				}
			}

			return alreadyKnownBundles;
		}


		////private
		private System.Collections.Generic.IEnumerable<BundleSourceInfo> getSharedBundles()
		{
			return new RuntimeBusinessLogic.Layouts.Styles.Articles.StylesReading.ScopedSharedBundleAssetsReadController(this.searchContext).GetSharedBundles();
		}


		private static System.Collections.Generic.IEnumerable<BundleSourceInfo> getLayoutBundles(RuntimeBusinessLogic.Layouts.Core.Layout layout)
		{
			return layout.Configuration.Assets;
		}


		private static System.Collections.Generic.IEnumerable<BundleSourceInfo> getVariantBundles(RuntimeBusinessLogic.Layouts.Variants.LayoutVariant variant)
		{
			return variant.Assets;
		}

	}
}
