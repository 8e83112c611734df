/*
 * Extension methods that link a web project to its layout and variant by folder name. The setters
 * store the chosen folder names in the project's layout settings. The getters resolve those names
 * through the context's locator into new Layout or LayoutVariant objects. Layouts are cached in
 * memory, keyed by project folder and layout folder name, while variants are built anew on every
 * call. Every method throws on a null project and does nothing, or returns null, while the project
 * is not loaded.
 */
using System;
using System.Linq;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;
using MoreLinq;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Tools
{
	public static class WebProjectLayoutAndVariantExtensions
	{
		public static void SetLayout(this WebProject webProject, Layout layout)
		{
			if (webProject == null)
			{
				throw new ArgumentNullException(nameof(webProject));
			}

			if (!webProject.IsLoaded)
			{
				return;
			}

			// A null layout clears the stored folder name.
			webProject.SettingsLayout.LayoutFolderName = layout?.FolderNameIntelligent;
		}

		public static void SetVariant(this WebProject webProject, LayoutVariant variant)
		{
			if (webProject == null)
			{
				throw new ArgumentNullException(nameof(webProject));
			}

			if (!webProject.IsLoaded)
			{
				return;
			}

			webProject.SettingsLayout.VariantFolderName = variant?.FolderNameIntelligent;
		}

		/// <summary>
		/// allowNull only covers a layout that the locator cannot find. An empty folder name or an
		/// unloaded project returns null regardless.
		/// </summary>
		public static Layout GetLayout(this WebProject webProject, bool allowNull = false)
		{
			if (webProject == null)
			{
				throw new ArgumentNullException(nameof(webProject));
			}

			if (!webProject.IsLoaded)
			{
				return null;
			}

			if (string.IsNullOrEmpty(webProject.SettingsLayout.LayoutFolderName))
			{
				// Kann sein, wenn dieses Projekt global ist, denn dann existiert der Ordner
				// fix und wird schlussendlich ergänzt.
				return null;
			}

			// The key combines the project base folder, the layout folder name and the method
			// name, so a changed layout folder name misses the cache.
			var cacheKey = MemCacheHelper.MakeKey(
				webProject.BaseFolderPath,
				webProject.SettingsLayout.LayoutFolderName,
				$"{nameof(WebProjectLayoutAndVariantExtensions)}.{nameof(GetLayout)}");
			var retVal = webProject.Context?.CachingEnvironment?.MemCacheManager?.GetData(cacheKey) as Layout;
			if (retVal != null)
			{
				return retVal;
			}

			var test = webProject.Context?.LayoutAndVariantLocator?.GetLayoutByFolderName(webProject.SettingsLayout.LayoutFolderName);
			if (test == null)
			{
				if (allowNull)
				{
					return null;
				}

				// The exception's Data lists each searched folder under a running number and its
				// scope, to show where the lookup looked.
				var ex = new ZpRuntimeBusinessLogicException(string.Format(Resources.LayoutNotFound, webProject.SettingsLayout.LayoutFolderName));
				var index = 0;
				var searchFolders =
					webProject.Context?.LayoutAndVariantLocator?.GetLayoutSearchFolders();
				searchFolders?.ForEach(
					f =>
					{
						f?.Folders?.ForEach(
							g => ex.Data[$"Gesucht in Ordner {++index}, Scope „{f.Scope}“"] = g.FullName);
					});

				throw ex;
			}

			// Only the folder path and scope are taken from the located layout. This new instance
			// is what gets cached.
			retVal = new Layout(test.BaseFolderPath) {Scope = test.Scope};

			webProject.Context?.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, retVal);

			return retVal;
		}

		public static LayoutVariant GetVariant(this WebProject webProject, bool allowNullVariant = true)
		{
			if (webProject == null)
			{
				throw new ArgumentNullException(nameof(webProject));
			}

			if (!webProject.IsLoaded)
			{
				return null;
			}

			// The lookup needs both the layout and the variant folder names, and its result is not
			// cached.
			var test = webProject.Context.LayoutAndVariantLocator?.GetVariantByFolderName(webProject.SettingsLayout.LayoutFolderName, webProject.SettingsLayout.VariantFolderName);
			if (test == null)

			{
				if (allowNullVariant)
				{
					return null;
				}

				throw new ZpRuntimeBusinessLogicException(
					string.Format(Resources.VariantForLayoutNotFound, webProject.SettingsLayout.VariantFolderName, webProject.SettingsLayout.LayoutFolderName));
			}

			return new LayoutVariant(test.BaseFolderPath) {Scope = test.Scope};
		}

		/// <summary>
		/// The first subfolder that is a valid variant folder is returned; the result is
		/// null when no subfolder is valid.
		/// </summary>
		public static LayoutVariant GetFirstVariant(this Layout layout)
			=> layout.VariantsFolderPath.SafeGetDirectories().FirstOrDefault(d => LayoutSelectionController.IsValidVariantFolder(d)) is {} dir
				? new LayoutVariant(dir)
				: default(LayoutVariant);
	}
}
