/*
 * Extension methods on Layout that resolve the editing subfolders, build text templates from
 * configuration values, find the preview image and evaluate formulas for variant values. A formula
 * result is written into the variant only where a value exists and has not been modified manually.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.HighLevel;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using ZetaShortPaths;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Core;

public static class LayoutExtensions
	{
		public static DirectoryInfo GetInlineEditingFolder(this Layout layout, DirectoryInfo baseInlineEditingFolder)
		{
			// A null layout or a null subfolder name is combined as an empty name.
			return baseInlineEditingFolder.CombineDirectory(layout?.Configuration.InlineEditingSubFolderName ?? string.Empty);
		}

		public static DirectoryInfo GetLayoutEditingFolder(this Layout layout, DirectoryInfo baseLayoutEditingFolder)
		{
			return baseLayoutEditingFolder.CombineDirectory(layout?.Configuration.LayoutEditingSubFolderName ?? string.Empty);
		}

		/// <summary>
		/// Maps each configuration value to a template named by its UniqueID. A null layout yields
		/// an empty list.
		/// </summary>
		public static IEnumerable<TextTemplate> GetAsTextTemplates(this Layout layout)
		{
			var returnValue = new List<TextTemplate>();
			if (layout != null)
				returnValue.AddRange(layout.Values.Select(v => new TextTemplate
				{
					Name = v.UniqueID,
					Value = v.Value
				}));
			return returnValue;
		}


		public static FileInfo? GetPreviewLargeImageFilePath(this Layout layout)
		{
			if (layout == null)
				return null;

			// Returns the first file in the base folder named preview with any extension, or null.
			// CopyFolderContent skips exactly these files at the top level.
			return layout.BaseFolderPath.SafeGetFiles("preview.*").FirstOrDefault();
		}

		public static void CalculateFormulas(this Layout? layout, LayoutVariant variant)
		{
			var jsc = new LayoutScriptingController(layout, variant, null);

			var items = layout?.Configuration.GetAllItems(LayoutElementVisibility.All, false);
			if (items != null)
				foreach (var lci in items)
				{
					if (!string.IsNullOrEmpty(lci.Formula))
					{
						var lvi = new LayoutVariantGetValueInfo { ItemUniqueID = lci.UniqueID, Layout = layout };

						var lv = variant?.GetValue(lvi);
						if (lv != null)
						{
							// Manually modified values keep their content. The formula's file path
							// is variants\variants.json beside the configuration file, or empty
							// when there is no layout.
							if (!lv.ManuallyModified)
								lv.Value = jsc.EvaluateFormula(lci.Formula, layout != null ? layout.Configuration.ConfigurationFilePath.Directory.CombineFile(@"variants\variants.json")?.FullName ?? string.Empty : string.Empty);
						}
					}
				}
			// The scripting controller is released once after all items, not after each item.
			jsc.Cleanup();
		}

		public static void CalculateFormula(this Layout? layout, LayoutConfigurationItem configurationItem, LayoutVariant variant, string filePath)
		{
			if (!string.IsNullOrEmpty(configurationItem.Formula))
			{
				var lvi = new LayoutVariantGetValueInfo { ItemUniqueID = configurationItem.UniqueID, Layout = layout};

				var lv = variant?.GetValue(lvi);
				if (lv != null)
					if (!lv.ManuallyModified)
					{
						// Unlike CalculateFormulas, a scripting controller is created only when a
						// value actually needs recalculating.
						var jse = new LayoutScriptingController(layout, variant, null);
						lv.Value = jse.EvaluateFormula(configurationItem.Formula, filePath);
						jse.Cleanup();
					}
			}
		}
	}
