/*
 * Maps a project's legacy layout and variant settings onto layouts and variants that exist, but
 * only for projects whose stored database version is at most 194. Convert first calls
 * checkCreateConvertLayout, which replaces a missing or non-standard layout with a guessed one and
 * returns a suggested variant name. It then re-reads the layout from the possibly updated setting
 * and passes it to checkCreateConvertVariant, which either creates a variant from legacy data or
 * deletes legacy layout data. Renaming the old layout folder comes back as a deferred action that
 * runs last, because the variant step still looks variants up under the old layout folder name.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Core;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Layout.Core.ToV125;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125
{
	internal sealed class LayoutVariantTransformationConverter
	{
		private readonly WebProject _webProject;
		private readonly IExternalFunctionsProvider _externalFunctionsProvider;
		/// <summary>
		/// When true, an existing layout folder is kept as it is without checking it against the
		/// standard layouts.
		/// </summary>
		private readonly bool _disableCheckForAllowedLayout;
		/// <summary>
		/// When true, the variant step only evaluates and neither creates a variant nor deletes
		/// legacy layout data.
		/// </summary>
		private readonly bool _noCreateOrDeleteVariantIfNotPresent;

		public LayoutVariantTransformationConverter(WebProject webProject, IExternalFunctionsProvider externalFunctionsProvider, bool disableCheckForAllowedLayout, bool noCreateOrDeleteVariantIfNotPresent)
		{
			_webProject = webProject;
			_externalFunctionsProvider = externalFunctionsProvider;
			_disableCheckForAllowedLayout = disableCheckForAllowedLayout;
			_noCreateOrDeleteVariantIfNotPresent = noCreateOrDeleteVariantIfNotPresent;
		}

		public void Convert()
		{
			var wpDbVersion = WebProjectUpgradeConverter.GetCurrentDatabaseVersion(_webProject);

			// Newer databases skip the whole conversion.
			if (wpDbVersion <= 194)
			{
				// Ab hier werden die Layout und Variant-Namen in web.wpstore konvertiert!

				var layoutFolderName = _webProject.SettingsLayout.LayoutFolderName;
				if (string.IsNullOrEmpty(layoutFolderName))
				{
					// noch nichts zum konvertieren!
					return;
				}

				string suggestedVariantName;
				var defaultVariantChecker = checkCreateConvertLayout(out suggestedVariantName);

				// Read from the settings again rather than from the local name, since
				// checkCreateConvertLayout may have stored a different folder name.
				var layout = _webProject.Context.LayoutAndVariantLocator.GetLayoutByFolderName(_webProject.SettingsLayout.LayoutFolderName);
				checkCreateConvertVariant(layout, layoutFolderName, suggestedVariantName);
				defaultVariantChecker?.Invoke();
			}
		}

		/// <summary>
		/// Returns null when nothing must be moved later, otherwise a closure that renames the old
		/// layout folder inside its parent; for example, layouts/Classic becomes
		/// layouts/__old.Classic. variantName stays null unless a guess was made.
		/// </summary>
		private Action checkCreateConvertLayout(out string variantName)
		{
			variantName = null;

			var layoutFolderName = _webProject.SettingsLayout.LayoutFolderName;

			var layout = _webProject.Context.LayoutAndVariantLocator.GetLayoutByFolderName(layoutFolderName);
			var oldLayout = layout;
			// With checks disabled, an existing layout folder is accepted unchanged.
			if (layout != null && layout.BaseFolderPath.Exists && _disableCheckForAllowedLayout)
			{
				return null;
			}

			var guessed = new BestGuessV125LayoutDeterminer(_webProject.Context.GlobalFolderEnvironment.FolderStorageManager.GlobalLayoutsFolder, _webProject.BaseFolderPath);
			// A guess is needed when the layout is unknown, its folder is gone, or its name isn't
			// an exact standard layout; a guess that yields no name or no known layout throws.
			if (layout == null || !layout.BaseFolderPath.Exists || !guessed.HasExactLayoutInV12(layoutFolderName))
			{
				// nicht mehr vorhandenes layout auf vorhandenes abbilden!
				var v125Layout = guessed.GuessV125Layout(layoutFolderName, out variantName);

				layout = string.IsNullOrEmpty(v125Layout) ? null : _webProject.Context.LayoutAndVariantLocator.GetLayoutByFolderName(v125Layout);
				if (layout == null)
				{
					throw new Exception("Kein passendes Layout für '" + layoutFolderName + "' gefunden.");
				}

				{
					// nur, wenn der folder-name verändert wurde:
					if (layoutFolderName.EqualsNoCase(v125Layout) == false)
					{
						_webProject.SettingsLayout.LayoutFolderName = v125Layout;
						_webProject.SettingsLayout.Store();
					}
					var baseFolderPath = oldLayout?.BaseFolderPath;
					if (baseFolderPath != null && baseFolderPath.Exists)
					{
						return () =>
						{
							// Umbenennung nach 5.1.3, weil wenn das Layout irgendwo verlinkt ist, dann kann sich die Backup-Datei nicht einlesen,
							// da sie natürlich nicht existiert und es deswegen irgendwie verwirrt ist.
							baseFolderPath.MoveTo(baseFolderPath.Parent.CombineDirectory("__old." + baseFolderPath.Name).FullName);
						};
					}
				}
			}

			return null;
		}

		private void checkCreateConvertVariant(RuntimeBusinessLogic.Layouts.Core.Layout layout, string oldLayoutFolderName, string suggestedVariantName)
		{
			// An empty setting falls back to the variant name suggested by the layout guess; a
			// trailing .xml is then cut, so "Blue.xml" (8 characters) becomes "Blue" (8 − 4 = 4).
			var variantname = _webProject.SettingsLayout.VariantFolderName; // Legacy ID

			if (string.IsNullOrEmpty(variantname))
			{
				variantname = suggestedVariantName;
			}

			if (variantname.EndsWithNoCase(".xml"))
			{
				variantname = variantname.Substring(0, variantname.Length - ".xml".Length);
			}

			// Only ever switches from false to true: an empty name, a variant found outside the
			// new layout's folder, or no existing non-empty variant folder after both lookups each
			// set it.
			bool createDefaultVariant = false;

			if (string.IsNullOrEmpty(variantname))
			{
				createDefaultVariant = true;
			}
			else
			{
				// Looked up under the old layout name first, then under the new layout when the
				// first lookup finds nothing usable.
				var variant = _webProject.Context.LayoutAndVariantLocator.GetVariantByFolderName(oldLayoutFolderName, variantname);
				if (variant != null)
				{
					if (!variant.BaseFolderPath.FullName.StartsWithNoCase(layout.BaseFolderPath.FullName))
					{
						createDefaultVariant = true;
					}
				}

				if (variant == null || variant.BaseFolderPath.Exists == false || ZetaShortPaths.ZspExtensions.IsEmpty(variant.BaseFolderPath))
				{
					variant = _webProject.Context.LayoutAndVariantLocator.GetVariantByFolderName(layout.FolderNameIntelligent, variantname);
				}

				if (variant != null)
				{
					if (!variant.BaseFolderPath.FullName.StartsWithNoCase(layout.BaseFolderPath.FullName))
					{
						createDefaultVariant = true;
					}
				}

				if (variant == null || variant.BaseFolderPath.Exists == false || ZetaShortPaths.ZspExtensions.IsEmpty(variant.BaseFolderPath))
				{
					// variante nicht vorhanden
					createDefaultVariant = true;
				}
			}

			if (_noCreateOrDeleteVariantIfNotPresent == false)
			{
				if (createDefaultVariant)
				{
					// Default Variant wird angelegt
					var v125 = new V125FromLegacyVariantCreater(_webProject, _externalFunctionsProvider);
					// Falls back to the suggested name when the variant name is empty; a null
					// result means no variant was created and throws before the setting is stored.
					var newVariantFolderName = v125.CreateVariant(layout, oldLayoutFolderName, string.IsNullOrEmpty(variantname) ? suggestedVariantName : variantname);
					if (newVariantFolderName == null)
					{
						throw new Exception("Für Layout '" + layout.FolderNameIntelligent + "' konnte keine Legacy-Variante erstellt werden.");
					}
					_webProject.SettingsLayout.VariantFolderName = newVariantFolderName;
					_webProject.SettingsLayout.Store();
				}
				else
				{
					// Reached when a usable variant already sits inside the new layout; the legacy
					// layout data for the old name is removed instead of creating a variant.
					var deleter = new V125LegacyLayoutDeleter(_webProject, _externalFunctionsProvider);
					deleter.Delete(layout, oldLayoutFolderName);
				}
			}
		}
	}
}
