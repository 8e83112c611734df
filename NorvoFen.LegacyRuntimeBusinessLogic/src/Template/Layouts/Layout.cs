/*
 * Wraps one layout folder on disk. The constructor derives the configuration file path from the
 * base folder, and the properties derive the variants, meta, templates, preview and stock media
 * subfolders from it. The configuration, template project and stock image and file lists load
 * lazily on first access and stay in private fields until Clear drops them; ResetStockImages or a
 * bypassing image lookup drops only the image list. The formula methods evaluate configuration
 * items through a fresh LayoutScriptController and write the results into the user item
 * definitions. Those definitions also feed the sorted, duplicate-free list of used colors.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;

using Ralvenor.VoyagerLibrary.Common;

using ZetaLongPaths;

using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Stocks;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.UserItems;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using NorvoFen.LegacyRuntimeBusinessLogic.Imaging;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts
{
    /// <summary>
    /// A layout. This is the base class for all types of layouts.
    /// </summary>
    public class Layout : ILayout, IComparable, IComparable<Layout>
    {
        #region Constructor

        /// <summary>
        /// Only paths and the user item collection are set up here, and nothing is read from disk
        /// until a lazy property is touched. The configuration file name comes from
        /// TemplateProjectSettings.GetFixConfigurationFileName for this folder.
        /// </summary>
        public Layout(IRuntimeBusinessLogicHost host, ZlpDirectoryInfo baseFolderPath)
        {
            _host = host;
            _baseFolderPath = baseFolderPath;

            _xmlFilePath = ZlpPathHelper.Combine(_baseFolderPath.FullName, TemplateProjectSettings.GetFixConfigurationFileName(_baseFolderPath));

            _userItemDefinitions = new LayoutUserItemDefinitionCollection(this);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the Configuration.
        /// </summary>
        public LayoutConfiguration Configuration
        {
            // Created on first access and then reused; Clear sets the field back to null, so the
            // next read builds a new LayoutConfiguration.
            get
            {
                return _configuration ?? (_configuration = new LayoutConfiguration(this));
            }
        }

        /// <summary>
        /// Gets the TemplateProject as entity.
        /// </summary>
        public TemplateProject TemplateProject
        {
            // The project is built with a null second argument and loaded from _xmlFilePath on
            // first read. Assigning XmlFilePath afterwards has no effect on it until Clear resets
            // the field.
            get
            {
                if (_templateProject == null)
                {
                    _templateProject = new TemplateProject(_host, null);
                    _templateProject.Load(new ZlpFileOrDirectoryInfo(_xmlFilePath));
                }

                return _templateProject;
            }
        }

        public string Name
        {
            get
            {
                return Configuration.LayoutName;
            }
        }

        /// <summary>
        /// Gets the path of the layout's base folder.
        /// </summary>
        public ZlpDirectoryInfo BaseFolderPath
        {
            get
            {
                return _baseFolderPath;
            }
        }

        /// <summary>
        /// Gets the path of the layout's variants folder.
        /// </summary>
        public ZlpDirectoryInfo VariantsFolderPath
        {
            get
            {
                return new ZlpDirectoryInfo(Path.Combine(BaseFolderPath.FullName, "variants"));
            }
        }

        /// <summary>
        /// Gets whether this layout has variants.
        /// </summary>
        public bool HasVariants
        {
            // True only when the variants folder exists and holds at least one file matching
            // *.xml, the same filter GetAllVariants loads.
            get
            {
                var info = VariantsFolderPath;
                return (info.Exists && (info.GetFiles("*.xml").Length > 0));
            }
        }

        /// <summary>
        /// Gets the path of the layout's meta folder.
        /// </summary>
        public ZlpDirectoryInfo MetaFolderPath
        {
            get
            {
                return new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolderPath.FullName, "meta"));
            }
        }

        /// <summary>
        /// Gets the path of the layout's templates folder.
        /// </summary>
        public ZlpDirectoryInfo TemplatesFolderPath
        {
            get
            {
                return new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolderPath.FullName, "templates"));
            }
        }

        /// <summary>
        /// Gets the path of the layout's preview output root folder.
        /// </summary>
        public ZlpDirectoryInfo PreviewOutputRootFolderPath
        {
            get
            {
                return new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolderPath.FullName, "preview"));
            }
        }

        /// <summary>
        /// Gets the folder path of the stock images folder.
        /// </summary>
        public ZlpDirectoryInfo StockImagesFolderPath
        {
            // The combined path is handed to ProducerFileHelper.CheckCreateFolder, and the folder
            // it returns is what StockImages lists files from.
            get
            {
                var result = new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolderPath.FullName, @"_media\stock-images"));
                return ProducerFileHelper.CheckCreateFolder(result);
            }
        }

        /// <summary>
        /// Gets the folder path of the stock files folder.
        /// </summary>
        public ZlpDirectoryInfo StockFilesFolderPath
        {
            // Built the same way as StockImagesFolderPath; StockFiles lists the returned folder.
            get
            {
                var result = new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolderPath.FullName, @"_media\stock-files"));
                return ProducerFileHelper.CheckCreateFolder(result);
            }
        }

        /// <summary>
        /// Gets all layout stock images.
        /// </summary>
        public IEnumerable<LayoutStockImage> StockImages
        {
            // The file list is read from disk once and cached. Each later read copies the cached
            // list with ToArray, so callers cannot change the cache. New files on disk stay
            // invisible until ResetStockImages, Clear or a GetStockImageByRelativeFilePath call
            // with bypassCache drops the list.
            get
            {
                if (_cacheForStockImages == null)
                {
                    _cacheForStockImages = new List<LayoutStockImage>();
                    var files = StockImagesFolderPath.GetFiles();
                    foreach (var file in files)
                    {
                        _cacheForStockImages.Add(new LayoutStockImage(file));
                    }
                }
                return _cacheForStockImages.ToArray();
            }
        }

        /// <summary>
        /// Gets all layout stock files.
        /// </summary>
        public IEnumerable<LayoutStockFile> StockFiles
        {
            // Cached like StockImages, but only Clear drops this cache.
            get
            {
                if (_cacheForStockFiles == null)
                {
                    _cacheForStockFiles = new List<LayoutStockFile>();
                    var files = StockFilesFolderPath.GetFiles();
                    foreach (var file in files)
                    {
                        _cacheForStockFiles.Add(new LayoutStockFile(file));
                    }
                }
                return _cacheForStockFiles.ToArray();
            }
        }

        public LayoutUserItemDefinitionCollection UserItemDefinitions
        {
            get
            {
                return _userItemDefinitions;
            }
        }

        /// <summary>
        /// Gets all used colors of the layout.
        /// Notes:
        /// - Sorted for calculating 'disability' flag (see ColorScheme.CheckForDisibility())
        /// - Delivers all colors, no dublicates.
        /// </summary>
        public IEnumerable<Color> ColorSchemeOfAllUsedColors
        {
            // Always asks for LayoutElementVisibility.All, so items of every visibility contribute
            // colors.
            get
            {
                return getAllUsedColors(LayoutElementVisibility.All);
            }
        }

        #endregion

        #region Public Properties from Interface

        public string FolderName
        {
            get
            {
                // Null only when no base folder was supplied; otherwise it is the last segment of
                // the folder path.
                return BaseFolderPath == null ? null : BaseFolderPath.Name;
            }
        }

        public string FolderNameIntelligent
        {
            get
            {
                // Prefers AlternativeFolderName when it is non-empty. For example,
                // AlternativeFolderName "copy" with folder "main" gives "copy", while null or ""
                // falls back to FolderName.
                return !string.IsNullOrEmpty(AlternativeFolderName) ? AlternativeFolderName : FolderName;
            }
        }

        public string AlternativeFolderName { get; set; }

        public IRuntimeBusinessLogicHost Host { get { return _host; } }

        public string XmlFilePath
        {
            get
            {
                return _xmlFilePath;
            }
            set
            {
                _xmlFilePath = value;
            }
        }

        #endregion

        #region Interface Implementation of IComparable
        
        /// <summary>
        /// The cast throws InvalidCastException when obj is not a Layout.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            return (this as IComparable<Layout>).CompareTo((Layout)obj);
        }
        
        int IComparable<Layout>.CompareTo(Layout other)
        {
            // The ordinal comparison is case-sensitive and culture-independent: "Zeta" sorts
            // before "alpha" because 'Z' (90) is below 'a' (97).
            return string.CompareOrdinal(Configuration.LayoutName, other.Configuration.LayoutName);
        }

        #endregion

        #region Explicit Interface Implementation

        bool ILayout.IsProtected
        {
            get { return Configuration.IsProtected; }
        }

        int ILayout.FeaturePriority
        {
            get { return Configuration.FeaturePriority; }
        }

        string ILayout.LayoutName
        {
            get { return Configuration.LayoutName; }
        }

        string ILayout.LayoutFolderName
        {
            get
            {
                return Configuration.LayoutFolderName;
            }
        }

        string ILayout.ID
        {
            // Formatted with the invariant culture, so the string does not depend on the current
            // thread culture.
            get { return Configuration.ID.ToString(CultureInfo.InvariantCulture); }
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Only information.BaseFolderPath is used; everything else is read lazily from that
        /// folder.
        /// </summary>
        public static Layout Create(IRuntimeBusinessLogicHost host, LayoutHeaderInformation information)
        {
            var result = new Layout(host, new ZlpDirectoryInfo(information.BaseFolderPath));
            return result;
        }

        /// <summary>
        /// Contents are removed with ZlpSafeFileOperations before the recursive Delete(true). The
        /// layout manager cache is cleared afterwards; the cast throws InvalidCastException if the
        /// host's LayoutManager does not implement IActivatableCache.
        /// </summary>
        public void Delete()
        {
            ZlpSafeFileOperations.SafeDeleteDirectoryContents(BaseFolderPath.FullName);
            BaseFolderPath.Delete(true);
            ((IActivatableCache)_host.LayoutManager).ClearCache();
        }

        /// <summary>
        /// Matching is ordinal and case-insensitive, so "Logos\A.png" finds "logos\a.png", and null
        /// is returned when nothing matches. With bypassCache set, the image list is re-read from
        /// disk before the search.
        /// </summary>
        public LayoutStockImage GetStockImageByRelativeFilePath(string relativeFilePath, bool bypassCache = false)
        {
            if (bypassCache)
            {
                _cacheForStockImages = null;
            }
            var stockImages = StockImages;
            return stockImages == null
                ? null
                : stockImages.FirstOrDefault(stockImage => String.Compare(stockImage.RelativeFilePath, relativeFilePath, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Uses the same case-insensitive match as for images, but always against the cached list;
        /// only Clear makes newly added files findable.
        /// </summary>
        public LayoutStockFile GetStockFileByRelativeFilePath(string relativeFilePath)
        {
            var stockFiles = StockFiles;
            return stockFiles == null
                ? null
                : stockFiles.FirstOrDefault(stockFile => String.Compare(stockFile.RelativeFilePath, relativeFilePath, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Calculates all formulas of the whole layout (all items).
        /// </summary>
        public void CalculateFormulas()
        {
            // Create render command runtime
            var formulaEngine = new LayoutScriptController(_host, this);

            // Items are visited in the order GetAllItems returns them, with no dependency ordering
            // applied here. Items with an empty formula are skipped, and definitions marked
            // ManuallyModified keep their value.
            var allItems = Configuration.GetAllItems(LayoutElementVisibility.All, false);
            foreach (var configurationItem in allItems)
            {
                if (!string.IsNullOrEmpty(configurationItem.Formula))
                {
                    var userItemDefinition = UserItemDefinitions[configurationItem];
                    if (!userItemDefinition.ManuallyModified)
                    {
                        userItemDefinition.Value = formulaEngine.EvaluateFormula(configurationItem.Formula);
                    }
                }
            }
        }

        /// <summary>
        /// Calculate the formula for one layout element.
        /// </summary>
        /// <param name="configurationItem"></param>
        public void CalculateFormula(LayoutConfigurationItem configurationItem)
        {
            // Single-item form of CalculateFormulas. Nothing happens for an empty formula or a
            // manually modified definition, and the script controller is created only when there
            // is a formula.
            if (!string.IsNullOrEmpty(configurationItem.Formula))
            {
                // Create render command runtime
                var formulaEngine = new LayoutScriptController(_host, this);
                var userItemDefinition = UserItemDefinitions[configurationItem];
                if (!userItemDefinition.ManuallyModified)
                {
                    userItemDefinition.Value = formulaEngine.EvaluateFormula(configurationItem.Formula);
                }
            }
        }

        /// <summary>
        /// Inverts "what each formula reads": for every item with a formula, each name the formula
        /// references becomes a source pointing at that item. For example, item "total" with a
        /// formula reading "a" and "b" produces SetDependency("a", "total") and SetDependency("b",
        /// "total").
        /// </summary>
        public FormulaDependencyCollection GetFormulasDependencies()
        {
            // Create Script runtime
            var formulaEngine = new LayoutScriptController(_host, this);

            // Build list of all affected variables
            var allDependencies = new Dictionary<string, string[]>();
            var allItems = Configuration.GetAllItems(LayoutElementVisibility.All, false);
            foreach (var configurationItem in allItems)
            {
                // Entries are keyed by UniqueID, and Dictionary.Add throws ArgumentException if
                // two items with formulas share one.
                if (!string.IsNullOrEmpty(configurationItem.Formula))
                {
                    // Get all affected layout elements
                    var affectedItemNames = formulaEngine.GetAffectedItemNames(configurationItem.Formula);

                    // Store in collection
                    allDependencies.Add(configurationItem.UniqueID, affectedItemNames);
                }
            }

            // Generate collection of layout element dependencies
            var result = new FormulaDependencyCollection();
            foreach (var item in allDependencies)
            {
                var targetItem = item.Key;
                foreach (var targetSource in item.Value)
                {
                    result.SetDependency(targetSource, targetItem);
                }
            }

            return result;
        }

        /// <summary>
        /// Visits every configuration item of any visibility through the UserItemDefinitions
        /// indexer, then persists the whole collection with Store.
        /// </summary>
        public void ApplyChangesToUserItemDefinitions()
        {
            var allItems = Configuration.GetAllItems(LayoutElementVisibility.All, false);
            foreach (var configurationItem in allItems)
            {
                var userItemDefinition = UserItemDefinitions[configurationItem];
            }
            UserItemDefinitions.Store();
        }

        /// <summary>
        /// Drops every lazy cache and replaces the user item collection, so the next access reloads
        /// configuration, project and stock lists. XmlFilePath, AlternativeFolderName and the base
        /// folder are kept.
        /// </summary>
        public void Clear()
        {
            _configuration = null;
            _cacheForStockFiles = null;
            _cacheForStockImages = null;
            _templateProject = null;
            _userItemDefinitions = new LayoutUserItemDefinitionCollection(this);
        }

        /// <summary>
        /// Returns an empty collection when the variants folder is missing. Otherwise it holds one
        /// LayoutSnapshot per *.xml file, sorted with LayoutSnapshot.CompareTo.
        /// </summary>
        public LayoutSnapshotCollection GetAllVariants()
        {
            // Load all variants and build list
            var result = new LayoutSnapshotCollection();
            var variantsFolder = VariantsFolderPath;
            if (variantsFolder.Exists)
            {
                var variantFiles = variantsFolder.GetFiles("*.xml");
                result.AddRange(variantFiles.Select(file => new LayoutSnapshot(file)));
            }
            result.Sort((x, y) => x.CompareTo(y));
            return result;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only the image cache is dropped; stock files stay cached.
        /// </summary>
        public void ResetStockImages()
        {
            _cacheForStockImages = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets all used colors of the layout.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<Color> getAllUsedColors(LayoutElementVisibility visibility)
        {
            // Prepare all colors found in the collection
            var allColors = new HashSet<Color>();

            // The HashSet removes duplicate colors before sorting, so each color appears once in
            // the result no matter how many items use it.
            var allConfigurationItems = Configuration.GetAllItems(visibility, false);
            foreach (var configurationItem in allConfigurationItems)
            {
                // Only consider color objects
                if (configurationItem.EditorTypeName.ToLowerInvariant() == "zeta.colorselection")
                {
                    // Only items whose editor type name, lower-cased, equals zeta.colorselection
                    // get here, so any casing matches. The stored value is used when it is a
                    // non-empty string; otherwise the item's DefaultValue is used, and items with
                    // neither are skipped.
                    var userItemDefinition = UserItemDefinitions[configurationItem];
                    string cmykString = userItemDefinition.Value as String;
                    // Take default value if no value set for color item
                    if (String.IsNullOrEmpty(cmykString))
                    {
                        cmykString = configurationItem.DefaultValue as string;
                    }
                    if (!String.IsNullOrEmpty(cmykString))
                    {
                        var color = ImageEditingColorHelper.ConvertHtmlColorToColor(cmykString);
                        // When the converter returns null, Color.Empty is added instead. The set
                        // keeps at most one such entry, and because Color.Empty has alpha 0, it
                        // sorts ahead of any color with higher alpha.
                        allColors.Add(color == null ? Color.Empty : (Color)color);
                    }
                }
            }

            // Sort list -> first equal elements, then saturation and brightness (will be handled by CheckForDisibility())
            var list = allColors.ToList();
            // After sorting, colors with equal alpha sit next to each other, ordered by hue, then
            // saturation, then brightness.
            list.Sort(colorSortingComparison);

            return list.ToArray();
        }

        /// <summary>
        /// Color comparison.
        /// </summary>
        /// <param name="color1"></param>
        /// <param name="color2"></param>
        /// <returns></returns>
        private static int colorSortingComparison(Color color1, Color color2)
        {
            // Orders by alpha, then hue, saturation and brightness, all ascending. For example,
            // opaque red (hue 0) sorts before opaque green (hue 120), and two colors with equal
            // alpha and hue but saturation 0.5 and 1.0 sort in that order.
            if (color1 == color2 || color1.Equals(color2))
            {
                return 0;
            }

            // If alpha channel value is higher, do not consider this color -> the following code take this into account
            if (color1.A < color2.A)
            {
                return -1;
            }
            if (color1.A > color2.A)
            {
                return +1;
            }

            // Check now only hue, saturation and brightness. Alpha is not considered (see above) and red, green, blue will normally not set when saturation is set to zero
            if (color1.GetHue() < color2.GetHue())
            {
                return -1;
            }
            if (color1.GetHue() > color2.GetHue())
            {
                return +1;
            }

            if (color1.GetSaturation() < color2.GetSaturation())
            {
                return -1;
            }
            if (color1.GetSaturation() > color2.GetSaturation())
            {
                return +1;
            }

            if (color1.GetBrightness() < color2.GetBrightness())
            {
                return -1;
            }
            if (color1.GetBrightness() > color2.GetBrightness())
            {
                return +1;
            }

            // Reached when alpha, hue, saturation and brightness all match but the colors are not
            // equal. For example, Color.Red against Color.FromArgb(255, 255, 0, 0) differ only in
            // being named, so they compare as 0 here.
            return 0;
        }

        #endregion

        #region Fields

        private readonly ZlpDirectoryInfo _baseFolderPath;
        private readonly IRuntimeBusinessLogicHost _host;
        /// <summary>
        /// Null means not loaded yet; StockFiles fills it on demand and Clear resets it.
        /// </summary>
        private List<LayoutStockFile> _cacheForStockFiles;
        /// <summary>
        /// Null means not loaded yet; StockImages fills it, and ResetStockImages, Clear and
        /// bypassing lookups reset it.
        /// </summary>
        private List<LayoutStockImage> _cacheForStockImages;
        private LayoutConfiguration _configuration;
        private TemplateProject _templateProject;
        private LayoutUserItemDefinitionCollection _userItemDefinitions;
        /// <summary>
        /// Set from the base folder in the constructor. The XmlFilePath setter can replace it,
        /// which affects TemplateProject only before its first load or after Clear.
        /// </summary>
        private string _xmlFilePath;

        #endregion
    }
}
