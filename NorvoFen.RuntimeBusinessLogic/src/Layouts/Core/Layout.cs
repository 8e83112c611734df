/*
 * Represents one layout folder on disk and exposes its well-known subfolders, a lazily created
 * configuration and its asset files. Name, ordering and lookups all come from the base folder:
 * Name is the folder name, comparisons are ordinal on that name, and stock images and files are
 * found by scanning the assets folder on demand. Color extraction walks every configuration item
 * that uses a color editor, resolves each one through the given variant and falls back to the
 * item's default.
 */
using System.Diagnostics;
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Stocks;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using System.Diagnostics.CodeAnalysis;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.HighLevel;
using ZetaShortPaths;
using ZetaColorTools;
using System.Drawing;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Core;

[DebuggerDisplay("{BaseFolderPath}")]
public class Layout : IComparable, IComparable<Layout>
	{
		public Layout(DirectoryInfo baseFolderPath)
		{
			BaseFolderPath = baseFolderPath;
		}

		/// <summary>
		/// Delegates to Configuration, so a first call also creates the configuration object before
		/// reloading it.
		/// </summary>
		public void Reload()
		{
			Configuration.Reload();
		}

		[AllowNull]

		[MaybeNull]
		private NorvoFen.RuntimeBusinessLogic.Layouts.Configuration.LayoutConfiguration _configuration;

		/// <summary>
		/// Created on first access and kept for the lifetime of this instance, so every later
		/// access returns the same object.
		/// </summary>
		public NorvoFen.RuntimeBusinessLogic.Layouts.Configuration.LayoutConfiguration Configuration
		{
			get
			{
				return _configuration ?? (_configuration = new NorvoFen.RuntimeBusinessLogic.Layouts.Configuration.LayoutConfiguration(this));
			}
		}

		public string Name => FolderNameIntelligent;

		public DirectoryInfo BaseFolderPath { get; }

		public DirectoryInfo AssetsFolderPath => BaseFolderPath.CombineDirectory("assets");

		public DirectoryInfo VariantsFolderPath => BaseFolderPath.CombineDirectory("variants");

		public DirectoryInfo LocalWidgetsFolderPath => BaseFolderPath.CombineDirectory("widgets");

		public DirectoryInfo LocalArticleGroupsFolderPath => BaseFolderPath.CombineDirectory("articlegroups");

		public DirectoryInfo PageTemplatesFolderPath => BaseFolderPath.CombineDirectory(@"templates\pages");

		public DirectoryInfo PartialsFolderPath => BaseFolderPath.CombineDirectory(@"templates\partials");


		/// <summary>
		/// Each access rescans the whole assets tree. Images are the files whose extension matches
		/// the list case-insensitively, and StockFiles takes exactly the complement, so every asset
		/// falls into one of the two sets.
		/// </summary>
		private IEnumerable<LayoutStockImage> StockImages => 
			AssetsFolderPath.SafeGetFiles(SearchOption.AllDirectories)
				.Where(f => new[] {".jpg", ".jpeg", ".jpe", ".png", ".gif", ".svg"}.Any(g => g.EqualsNoCase(f.Extension)))
				.Select(f => new LayoutStockImage(f));

		private IEnumerable<LayoutStockFile> StockFiles =>
			AssetsFolderPath.SafeGetFiles(SearchOption.AllDirectories)
				.Where(f => !new[] { ".jpg", ".jpeg", ".jpe", ".png", ".gif", ".svg" }.Any(g => g.EqualsNoCase(f.Extension)))
				.Select(f => new LayoutStockFile(f));



		public string FolderName => BaseFolderPath.Name;

		public string FolderNameIntelligent => FolderName;


		public FolderScope Scope { get; set; }

		/// <summary>
		/// Copies the configuration values into an array, so callers enumerate a snapshot.
		/// </summary>
		public IEnumerable<LayoutVariantValue> Values => Configuration.Values.ToArray();


		int IComparable.CompareTo(object obj)
		{
			return ((IComparable<Layout>)this).CompareTo((Layout) obj);
		}

		/// <summary>
		/// Ordinal, case-sensitive comparison of Name, which is used when layouts are sorted, as in
		/// LayoutHelper.MarkIfSelectable.
		/// </summary>
		int IComparable<Layout>.CompareTo(Layout other)
		{
			return string.CompareOrdinal(Name, other?.Name);
		}

		public IEnumerable<Color> GetColorSchemeOfAllUsedColors(LayoutVariant variant)
		{
			return getAllUsedColors(LayoutElementVisibility.All, variant);
		}


		/// <summary>
		/// Matches the relative path case-insensitively and returns null when no image matches.
		/// </summary>
		public LayoutStockImage? GetStockImageByRelativeFilePath(string relativeFilePath)
		{
			return StockImages.FirstOrDefault(i => i.RelativeFilePath.EqualsNoCase(relativeFilePath));
		}

		public LayoutStockFile? GetStockFileByRelativeFilePath(string relativeFilePath)
		{
			return StockFiles.FirstOrDefault(i => i.RelativeFilePath.EqualsNoCase(relativeFilePath));
		}


		/// <summary>
		/// The HashSet drops duplicates, so two items that both resolve to the same color yield one
		/// entry. The result is ordered with ColorHelper.ColorSortingComparison.
		/// </summary>
		private IEnumerable<Color> getAllUsedColors(LayoutElementVisibility visibility, LayoutVariant variant)
		{
			var list = new HashSet<Color>();
			using (var jsc = new LayoutScriptingController(this, variant, null))
			{
				foreach (var lci in Configuration.GetAllItems(visibility, false, null))
				{
					if (lci.EditorTypeName.EqualsNoCase("zeta.colorselection"))
					{
						var lvi = new LayoutVariantGetValueInfo { ItemUniqueID = lci.UniqueID, Layout = this, ScriptingController = jsc };

						// A null variant gives a null value, so each color item then contributes
						// its default. An empty stored value also falls back to the default, and
						// text that doesn't convert to a color adds nothing.
						var value = variant?.GetValue(lvi)?.Value;
						if (string.IsNullOrEmpty(value))
						{
							Color? col1 = ColorConvertingHelper.Instance.ConvertHtmlColorToColor(lci.DefaultValue as string);
							if (col1.HasValue)
								list.Add(col1.Value);
						}

						if (!string.IsNullOrEmpty(value))
						{
							Color? col2 = ColorConvertingHelper.Instance.ConvertHtmlColorToColor(value);
							if (col2.HasValue)
								list.Add(col2.Value);
						}
					}
				}
			}

			var sortedColors = list.ToList();
			sortedColors.Sort(ColorHelper.ColorSortingComparison);

			return sortedColors.ToArray();
		}
	}
