using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZetaLongPaths;

using NorvoFen.ImageEditing.Core.Helper;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Stocks;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.UserItems;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts {
  /// <summary>
  /// A layout.
  /// </summary>
  public class Layout : ILayout, IComparable, IComparable<Layout> {
    private readonly ZlpDirectoryInfo _baseFolderPath;
    private readonly IRuntimeBusinessLogicHost _host;

    private List<LayoutStockFile> _cacheForStockFiles;
    private List<LayoutStockImage> _cacheForStockImages;
    private LayoutConfiguration _configuration;
    private TemplateProject _templateProject;
    private LayoutUserItemDefinitionCollection _userItemDefinitions;
    private string _xmlFilePath;


    /// <summary>
    /// Initializes a new instance of the <see cref="Layout"/> class.
    /// </summary>
    public Layout(IRuntimeBusinessLogicHost host, ZlpDirectoryInfo baseFolderPath) {
      _host = host;
      _baseFolderPath = baseFolderPath;
      // The configuration file path is fixed once at construction. Changing it later through
      // XmlFilePath only affects a TemplateProject loaded after the change.
      _xmlFilePath = ZlpPathHelper.Combine(_baseFolderPath.FullName, TemplateProjectSettings.GetFixConfigurationFileName(_baseFolderPath));
      _userItemDefinitions = new LayoutUserItemDefinitionCollection(this);
    }


    /// <summary>
    /// Gets the layout configuration.
    /// </summary>
    /// <value>The layout configuration.</value>
    public LayoutConfiguration Configuration {
      get { return _configuration ?? (_configuration = new LayoutConfiguration(this)); }
    }


    /// <summary>
    /// Gets the template project.
    /// </summary>
    /// <value>The template project.</value>
    public TemplateProject TemplateProject {
      // Loaded once on first access and kept until Clear. Setting XmlFilePath after loading does
      // not reload it.
      get {
        if (_templateProject == null) {
          _templateProject = new TemplateProject(_host, null);
          _templateProject.Load(new ZlpFileOrDirectoryInfo(_xmlFilePath));
        }
        return _templateProject;
      }
    }


    /// <summary>
    /// Gets the name of the layout.
    /// </summary>
    /// <value>The name of the layout.</value>
    public string Name {
      get { return Configuration.LayoutName; }
    }


    /// <summary>
    /// Gets the base folder path.
    /// </summary>
    /// <value>The base folder path.</value>
    public ZlpDirectoryInfo BaseFolderPath {
      get { return _baseFolderPath; }
    }


    /// <summary>
    /// Gets the folder path of the layout variants.
    /// </summary>
    /// <value>The folder path of the layout variants.</value>
    public ZlpDirectoryInfo VariantsFolderPath {
      get { return new ZlpDirectoryInfo(System.IO.Path.Combine(BaseFolderPath.FullName, "variants")); }
    }


    /// <summary>
    /// Gets a value indicating whether this instance has variants.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance has variants; otherwise, <c>false</c>.
    /// </value>
    public bool HasVariants {
      get {
        ZlpDirectoryInfo variantFolderPath = VariantsFolderPath;
        // Counts as having variants only if the folder exists and holds at least one .xml file;
        // other files are ignored.
        return variantFolderPath.Exists && variantFolderPath.GetFiles("*.xml").Length > 0;
      }
    }


    /// <summary>
    /// Gets the folder of the layout's own themes.
    /// </summary>
    public ZlpDirectoryInfo LocalThemesFolder {
      get { return new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolderPath.FullName, "themes")); }
    }


    /// <summary>
    /// Gets the folder for the meta content.
    /// </summary>
    /// <value>The meta content folder.</value>
    public ZlpDirectoryInfo MetaFolderPath {
      get { return new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolderPath.FullName, "meta")); }
    }


    /// <summary>
    /// Gets the templates folder.
    /// </summary>
    public ZlpDirectoryInfo TemplatesFolderPath {
      get { return new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolderPath.FullName, "templates")); }
    }


    /// <summary>
    /// Gets the preview output root folder path.
    /// </summary>
    public ZlpDirectoryInfo PreviewOutputRootFolderPath {
      get { return new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolderPath.FullName, "preview")); }
    }


    /// <summary>
    /// Gets the root folder path of the stock images.
    /// </summary>
    /// <value>The root folder path of the stock images.</value>
    public ZlpDirectoryInfo StockImagesFolderPath {
      get {
        ZlpDirectoryInfo folder;
        folder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolderPath.FullName, @"_media\stock-images"));
        // Reading this property creates the folder if it is missing, so even a plain query can
        // write to disk.
        return folder.CheckCreate();
      }
    }


    /// <summary>
    /// Gets the root folder path of the stock files.
    /// </summary>
    /// <value>The root folder path of the stock files.</value>
    public ZlpDirectoryInfo StockFilesFolderPath {
      get {
        ZlpDirectoryInfo folder;
        folder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolderPath.FullName, @"_media\stock-files"));
        return folder.CheckCreate();
      }
    }


    /// <summary>
    /// Gets the stock images.
    /// </summary>
    /// <value>The stock images.</value>
    public IEnumerable<LayoutStockImage> StockImages {
      get {
        if (_cacheForStockImages == null) {
          _cacheForStockImages = new List<LayoutStockImage>();
          foreach (ZlpFileInfo imageFile in StockImagesFolderPath.GetFiles())
            _cacheForStockImages.Add(new LayoutStockImage(imageFile));
        }
        // Returns a copy of the cached list, so callers cannot change the cache. The cache stays
        // until Clear, ResetStockImages or a bypassCache lookup drops it, so files added later are
        // not seen.
        return _cacheForStockImages.ToArray();
      }
    }


    /// <summary>
    /// Gets the stock files.
    /// </summary>
    /// <value>The stock files.</value>
    public IEnumerable<LayoutStockFile> StockFiles {
      get {
        if (_cacheForStockFiles == null) {
          _cacheForStockFiles = new List<LayoutStockFile>();
          foreach (ZlpFileInfo file in StockFilesFolderPath.GetFiles())
            _cacheForStockFiles.Add(new LayoutStockFile(file));
        }
        // Returns a copy of the cached list. Only Clear resets this cache; no method here drops
        // only the stock-file cache.
        return _cacheForStockFiles.ToArray();
      }
    }


    /// <summary>
    /// Gets the user item definitions.
    /// </summary>
    /// <value>The user item definitions.</value>
    public LayoutUserItemDefinitionCollection UserItemDefinitions {
      get { return _userItemDefinitions; }
    }


    /// <summary>
    /// Gets the color scheme of all used colors.
    /// </summary>
    /// <value>The color scheme of all used colors.</value>
    public IEnumerable<Color> ColorSchemeOfAllUsedColors {
      get { return getAllUsedColors(LayoutElementVisibility.All); }
    }


    bool ILayout.IsProtected {
      get { return Configuration.IsProtected; }
    }


    int ILayout.FeaturePriority {
      get { return Configuration.FeaturePriority; }
    }


    string ILayout.LayoutName {
      get { return Configuration.LayoutName; }
    }


    string ILayout.LayoutFolderName {
      get { return Configuration.LayoutFolderName; }
    }


    string ILayout.ID {
      // Formats with the invariant culture so the ID string does not change with the user's
      // locale.
      get { return Configuration.ID.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }


    /// <summary>
    /// Gets the name of the folder.
    /// </summary>
    /// <value>The name of the folder.</value>
    public string FolderName {
      get {
        if (BaseFolderPath != null)
          return BaseFolderPath.Name;
        else
          return null;
      }
    }


    /// <summary>
    /// Gets the name of the folder without any additional context. This may be the original folder name or some layout config parameter like `Name`.
    /// </summary>
    /// <value>The name of the folder.</value>
    public string FolderNameIntelligent {
      get {
        // An empty alternative name counts as unset and falls back to FolderName.
        if (!string.IsNullOrEmpty(AlternativeFolderName))
          return AlternativeFolderName;
        return FolderName;
      }
    }


    /// <summary>
    /// Gets or sets a layout folder name to use instead of the 'FolderName'. Some activities may use this alternative name instead of the original 'FolderName' for displaying the name of the template.
    /// </summary>
    public string AlternativeFolderName { get; set; }


    /// <summary>
    /// Gets the host.
    /// </summary>
    /// <value>The host.</value>
    public IRuntimeBusinessLogicHost Host {
      get { return _host; }
    }


    /// <summary>
    /// Gets or sets the XML file path.
    /// </summary>
    /// <value>The XML file path.</value>
    public string XmlFilePath {
      get { return _xmlFilePath; }
      set { _xmlFilePath = value; }
    }


    int IComparable.CompareTo(object obj) {
      // A null argument reaches CompareTo(Layout) and fails when other.Configuration is read. An
      // argument of another type makes the cast throw InvalidCastException.
      return ((IComparable<Layout>)this).CompareTo((Layout)obj);
    }


    int IComparable<Layout>.CompareTo(Layout other) {
      // Ordinal comparison makes name ordering case-sensitive and independent of culture, so "b"
      // sorts after "Z".
      return string.CompareOrdinal(Configuration.LayoutName, other.Configuration.LayoutName);
    }


    /// <summary>
    /// Creates a new layout.
    /// </summary>
    /// <param name="host">The host.</param>
    /// <param name="information">The header information.</param>
    /// <returns>
    /// The new layout.
    /// </returns>
    public static Layout Create(IRuntimeBusinessLogicHost host, LayoutHeaderInformation information) {
      var layout = new Layout(host, new ZlpDirectoryInfo(information.BaseFolderPath));
      return layout;
    }


    /// <summary>
    /// Deletes this layout permanently from the file system.
    /// </summary>
    public void Delete() {
      // Empties the folder through the safe-delete helper before the recursive Delete removes the
      // folder itself.
      ZlpSafeFileOperations.SafeDeleteDirectoryContents(BaseFolderPath.FullName);
      BaseFolderPath.Delete(true);
      ((IActivatableCache)_host.LayoutManager).ClearCache();
    }


    /// <summary>
    /// Gets the file of a stock image by specifying a relative file path to the layout stock image folder. The path is case-insensitive. Returns null if the image was not found.
    /// </summary>
    /// <param name="relativeFilePath">The relative file path.</param>
    /// <param name="bypassCache">Set to true to not use any cache, default value is false.</param>
    /// <returns>The file.</returns>
    public LayoutStockImage GetStockImageByRelativeFilePath(string relativeFilePath, bool bypassCache = false) {
      // Dropping the cache makes the StockImages getter rescan the folder on this call.
      if (bypassCache)
        _cacheForStockImages = null;
      return (from stockImage in StockImages where String.Compare(stockImage.RelativeFilePath, relativeFilePath, StringComparison.OrdinalIgnoreCase) == 0 select stockImage).FirstOrDefault();
    }


    /// <summary>
    /// Gets the file of a stock file by specifying a relative file path to the layout stock file folder. The path is case-insensitive. Returns null if the file was not found.
    /// </summary>
    /// <param name="relativeFilePath">The relative file path.</param>
    /// <returns>The file.</returns>
    public LayoutStockFile GetStockFileByRelativeFilePath(string relativeFilePath) {
      return (from stockFile in StockFiles where String.Compare(stockFile.RelativeFilePath, relativeFilePath, StringComparison.OrdinalIgnoreCase) == 0 select stockFile).FirstOrDefault();
    }


    /// <summary>
    /// Calculates all formulas of the layout.
    /// </summary>
    public void CalculateFormulas() {
      var scriptController = new LayoutScriptController(_host, this);
      // Formulas are evaluated in the order GetAllItems returns them, and each result is written
      // at once. A formula that reads an item computed later in the same pass sees that item's
      // previous value.
      foreach (LayoutConfigurationItem configurationItem in Configuration.GetAllItems(LayoutElementVisibility.All, false)) {
        if (!string.IsNullOrEmpty(configurationItem.Formula)) {
          LayoutUserItemDefinition userItemDefinition = UserItemDefinitions[configurationItem];
          // Values the user changed by hand are never overwritten by their formula.
          if (!userItemDefinition.ManuallyModified)
            userItemDefinition.Value = scriptController.EvaluateFormula(configurationItem.Formula);
        }
      }
    }


    /// <summary>
    /// Calculates the specified configuration item.
    /// </summary>
    /// <param name="configurationItem">The configuration item.</param>
    public void CalculateFormula(LayoutConfigurationItem configurationItem) {
      if (!string.IsNullOrEmpty(configurationItem.Formula)) {
        var scriptController = new LayoutScriptController(_host, this);
        LayoutUserItemDefinition userItemDefinition = UserItemDefinitions[configurationItem];
        if (!userItemDefinition.ManuallyModified)
          userItemDefinition.Value = scriptController.EvaluateFormula(configurationItem.Formula);
      }
    }


    /// <summary>
    /// Gets the formulas dependencies.
    /// </summary>
    /// <returns>The formula dependency collection</returns>
    public FormulaDependencyCollection GetFormulasDependencies() {
      // Maps the UniqueID of each item with a formula to the item names its formula reads. Two
      // items sharing a UniqueID would make Add throw ArgumentException.
      var items = new Dictionary<string, string[]>();
      var formulaParser = new LayoutScriptController(_host, this);
      IEnumerable<LayoutConfigurationItem> configurationItems = Configuration.GetAllItems(LayoutElementVisibility.All, false);
      foreach (LayoutConfigurationItem configurationItem in configurationItems) {
        if (!string.IsNullOrEmpty(configurationItem.Formula)) {
          string[] affectedItemNames = formulaParser.GetAffectedItemNames(configurationItem.Formula);
          items.Add(configurationItem.UniqueID, affectedItemNames);
        }
      }
      // Reverses the map: for each name read by a formula, it records that the formula's item
      // depends on it. For example, if item X's formula reads A and B, the calls are
      // SetDependency("A", "X") and SetDependency("B", "X").
      var dependencies = new FormulaDependencyCollection();
      foreach (KeyValuePair<string, string[]> pair in items) {
        foreach (string s in pair.Value)
          dependencies.SetDependency(s, pair.Key);
      }
      return dependencies;
    }


    /// <summary>
    /// Applies the changes to user item definitions.
    /// </summary>
    public void ApplyChangesToUserItemDefinitions() {
      IEnumerable<LayoutConfigurationItem> configurationItems = Configuration.GetAllItems(LayoutElementVisibility.All, false);
      foreach (LayoutConfigurationItem configurationItem in configurationItems) {
        // The lookup result goes unused; the loop only touches each definition through the indexer
        // before Store runs.
        LayoutUserItemDefinition userItemDefinition = UserItemDefinitions[configurationItem];
      }
      UserItemDefinitions.Store();
    }


    /// <summary>
    /// Clears the preloaded cache.
    /// </summary>
    public void Clear() {
      // Every lazily loaded part is dropped so the next access reads it from disk again. User item
      // definitions are replaced at once because nothing else recreates them.
      _configuration = null;
      _cacheForStockFiles = null;
      _cacheForStockImages = null;
      _templateProject = null;
      _userItemDefinitions = new LayoutUserItemDefinitionCollection(this);
    }


    /// <summary>
    /// Gets all variants.
    /// </summary>
    /// <returns>The sorted variants.</returns>
    public LayoutSnapshotCollection GetAllVariants() {
      var variants = new LayoutSnapshotCollection();
      ZlpDirectoryInfo folder = VariantsFolderPath;
      // A missing variants folder yields an empty collection rather than an error.
      if (folder.Exists) {
        ZlpFileInfo[] files = folder.GetFiles("*.xml");
        variants.AddRange(from @file in files select new LayoutSnapshot(@file));
      }
      variants.Sort((x, y) => x.CompareTo(y));
      return variants;
    }


    /// <summary>
    /// Resets the stock images and will cause a full reload with the next query.
    /// </summary>
    public void ResetStockImages() {
      _cacheForStockImages = null;
    }


    /// <summary>
    /// Collects each distinct colour held by a colour-selection item visible at the given level; a
    /// colour equal to one already seen is kept once because the set is a HashSet.
    /// </summary>
    private IEnumerable<Color> getAllUsedColors(LayoutElementVisibility visibility) {
      var collection = new HashSet<Color>();
      foreach (LayoutConfigurationItem configItem in Configuration.GetAllItems(visibility, false)) {
        // The editor type is matched case-insensitively by lowering it first; a null
        // EditorTypeName would throw here.
        if (configItem.EditorTypeName.ToLowerInvariant() == "zeta.colorselection") {
          LayoutUserItemDefinition itemDefinition = UserItemDefinitions[configItem];
          var htmlColor = itemDefinition.Value as string;
          // An item with no stored value, or an empty one, falls back to the configuration
          // default; if both are empty the item adds no colour.
          if (string.IsNullOrEmpty(htmlColor))
            htmlColor = configItem.DefaultValue as string;
          if(!string.IsNullOrEmpty(htmlColor)) {
            Color? color = Ralvenor.EnterpriseLibrary.Tools.ImageHelper.ConvertHtmlColorToColor(htmlColor);
            // A string that does not convert to a colour is recorded as Color.Empty, so every such
            // string collapses into that single entry.
            collection.Add(color ?? Color.Empty);
          }
        }
      }
     
      var sortedColors = collection.ToList();
      sortedColors.Sort(colorSortingComparison);
      return sortedColors.ToArray();
    }


    /// <summary>
    /// Orders colours by alpha, then hue, then saturation, then brightness, all ascending. Two
    /// colours that differ but match on all four keys compare as 0, so their relative order after
    /// sorting is not fixed.
    /// </summary>
    private static int colorSortingComparison(Color color1, Color color2) {
      // The == check compares the Color structs as values, so equal colours return 0 without
      // computing hue, saturation or brightness.
      if (color1 == color2 || color1.Equals(color2))
        return 0;
      else if (color1.A < color2.A)
        return -1;
      else if (color1.A > color2.A)
        return 1;
      else if (color1.GetHue() < color2.GetHue())
        return -1;
      else if (color1.GetHue() > color2.GetHue())
        return 1;
      else if (color1.GetSaturation() < color2.GetSaturation())
        return -1;
      else if (color1.GetSaturation() > color2.GetSaturation())
        return 1;
      else if (color1.GetBrightness() < color2.GetBrightness())
        return -1;
      else if (color1.GetBrightness() > color2.GetBrightness())
        return 1;
      return 0;
    }
  }
}
