/*
 * Represents one layout variant folder whose settings, values, tags, assets and attributes are
 * kept in a values.json file inside it. Loading only records the folder and marks the data as
 * unread. The first member that needs the data calls checkDoRead, which parses the file once under
 * the shared lock and fills the private fields and lists. GetValue returns a stored value, or
 * creates one from the layout configuration item's formula or default and keeps it. Store writes
 * the settings and the non-empty lists back to values.json. Stock images and stock files are found
 * by scanning the assets subfolder on each request.
 */
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Text;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;
using ZetaColorTools;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Assets;
using NorvoFen.RuntimeBusinessLogic.Layouts.Attributes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Stocks;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Variants;

/// <summary>
/// Variants sort first by folder scope and then by folder name.
/// </summary>
[DebuggerDisplay("{BaseFolderPath}")]
public sealed class LayoutVariant : IComparable, IComparable<LayoutVariant>
{
    /// <summary>
    /// Filled from the "assets" array of values.json, together with the folder that the file was
    /// read from.
    /// </summary>
    private readonly List<BundleSourceInfo> _assets = [];
    private readonly List<WebAttribute> _attributes = [];
    /// <summary>
    /// Guards the lists and _hasRead; Values, Tags, ReplaceValues, Store and GetValue hold it while
    /// they read or change the lists.
    /// </summary>
    private readonly Lock _thisLock = new();
    private readonly List<LayoutVariantValue> _variantValues = [];
    private readonly List<LayoutVariantTag> _tags = [];
    /// <summary>
    /// Stays false until checkDoRead has run; Load and Reload reset it, so the next access reads
    /// values.json again.
    /// </summary>
    private bool _hasRead;
    private bool _isAutomatic;
    private bool _isProtected;
    private bool _nameIsStandAlone;
    private int _orderPosition;
    private string _version;

    /// <summary>
    /// White only until a read; a missing or empty guiColor in the file yields Color.Empty instead.
    /// </summary>
    private Color _guiColor = Color.White;

    /// <summary>
    /// Touches no files; values.json is read lazily on first access.
    /// </summary>
    public LayoutVariant(DirectoryInfo baseFolderPath)
    {
        Load(baseFolderPath);
    }

    /// <summary>
    /// Raised by NotifyValueChanged with the list of changed configuration items.
    /// </summary>
    public FastSmartWeakEvent<EventHandler<LayoutConfigurationItemValueChangesEventArgs>>
        ValueChanged { get; } = new();


    public FolderScope Scope { get; set; }

    /// <summary>
    /// Returns the internal list itself, not a copy as Values and Tags do.
    /// </summary>
    public IEnumerable<BundleSourceInfo> Assets
    {
        get
        {
            checkDoRead();
            return _assets;
        }
    }

    public IEnumerable<WebAttribute> Attributes
    {
        get
        {
            checkDoRead();
            return _attributes;
        }
    }

    private string FolderName => BaseFolderPath?.Name;

    /// <summary>
    ///     Gibt den ersetzten Namen sofern verfügbar zurück. Ansonsten wird der Name des Ordners zurückgegeben
    /// </summary>
    public string FolderNameIntelligent
    {
        get
        {
            if (!string.IsNullOrEmpty(AlternativeFolderName))
            {
                return AlternativeFolderName;
            }

            return FolderName;
        }
    }

    /// <summary>
    /// Only FolderNameIntelligent reads this, and Load resets it to null.
    /// </summary>
    public string AlternativeFolderName { private get; set; }

    public DirectoryInfo AssetsFolderPath => BaseFolderPath.CombineDirectory("assets");

    public DirectoryInfo BaseFolderPath { get; private set; }

    /// <summary>
    /// Enumerated anew on every access: all files below the assets folder, recursively, whose
    /// extension matches an image extension case-insensitively.
    /// </summary>
    private IEnumerable<LayoutStockImage> StockImages => AssetsFolderPath.SafeGetFiles(SearchOption.AllDirectories)
        .Where(f => new[] { ".jpg", ".jpeg", ".jpe", ".png", ".gif", ".svg" }.Any(g =>
            g.EqualsNoCase(f.Extension)))
        .Select(f => new LayoutStockImage(f));

    /// <summary>
    /// The complement of StockImages: every file below assets whose extension is not in the image
    /// list.
    /// </summary>
    private IEnumerable<LayoutStockFile> StockFiles => AssetsFolderPath.SafeGetFiles(SearchOption.AllDirectories)
        .Where(f => !new[] { ".jpg", ".jpeg", ".jpe", ".png", ".gif", ".svg" }.Any(g =>
            g.EqualsNoCase(f.Extension)))
        .Select(f => new LayoutStockFile(f));


    /// <summary>
    ///     Liefert den Namen ohne Order Teil
    /// </summary>
    public string Name => StripOrderPrefix(BaseFolderPath?.Name);

    /// <summary>
    ///     Liefert den zum Sortieren gedachten Name mit Order Teil
    /// </summary>
    public string NameForSorting => BaseFolderPath?.Name;

    public Color GuiColor
    {
        get
        {
            checkDoRead();
            return _guiColor;
        }
        // The setters here and on IsAutomatic, IsProtected and Version do not trigger the read, so
        // a value set before the first read is replaced when checkDoRead runs.
        set => _guiColor = value;
    }

    public bool IsAutomatic
    {
        get
        {
            checkDoRead();
            return _isAutomatic;
        }
        set => _isAutomatic = value;
    }

    public bool IsProtected
    {
        get
        {
            checkDoRead();
            return _isProtected;
        }
        set => _isProtected = value;
    }

    /// <summary>
    /// No setter; this and OrderPosition come only from values.json.
    /// </summary>
    public bool NameIsStandAlone
    {
        get
        {
            checkDoRead();
            return _nameIsStandAlone;
        }
    }

    public int OrderPosition
    {
        get
        {
            checkDoRead();
            return _orderPosition;
        }
    }

    public string Version
    {
        get
        {
            checkDoRead();
            return _version;
        }
        set => _version = value;
    }

    /// <summary>
    /// Returns a copy taken under the lock, so callers can enumerate it while the list changes.
    /// </summary>
    public LayoutVariantValue[] Values
    {
        get
        {
            using (_thisLock.EnterScope())
            {
                checkDoRead();
                return _variantValues.ToArray();
            }
        }
    }

    public LayoutVariantTag[] Tags
    {
        get
        {
            using (_thisLock.EnterScope())
            {
                checkDoRead();
                return _tags.ToArray();
            }
        }
    }

    /// <summary>
    /// A null obj becomes a null other; an object of another type throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((LayoutVariant)obj);
    }

    /// <summary>
    /// Within one scope, folder names are compared case-insensitively including the "00-" prefix,
    /// so the prefix drives the order; across scopes the enum's integer values decide, and a null
    /// other counts as Global.
    /// </summary>
    public int CompareTo(LayoutVariant other)
    {
        // Global bleibt immer an Index 0 bzw. ist immer der Anfang von der Menggen im UI.

        if (Scope == other?.Scope)
        {
            // Yields 0 when this variant has no folder path.
            return BaseFolderPath?.Name.CompareNoCase(other.BaseFolderPath?.Name) ?? 0;
        }

        return ((int)Scope).CompareTo((int)(other?.Scope ?? FolderScope.Global));
    }

    /// <summary>
    /// Switching folders drops the alternative name and the cached data; the file is read on next
    /// access.
    /// </summary>
    public void Load(DirectoryInfo baseFolderPath)
    {
        AlternativeFolderName = null;
        BaseFolderPath = baseFolderPath;
        clear();
    }

    /// <summary>
    /// Does nothing when no folder has been set.
    /// </summary>
    public void Reload()
    {
        if (BaseFolderPath != null)
        {
            Load(BaseFolderPath);
        }
    }

    private void clear()
    {
        using (_thisLock.EnterScope())
        {
            _hasRead = false;
            _variantValues.Clear();
            _assets.Clear();
            _attributes.Clear();
        }
    }

    /// <summary>
    /// Scans the assets folder on every call and matches the relative path case-insensitively;
    /// returns null when nothing matches.
    /// </summary>
    public LayoutStockImage GetStockImageByRelativeFilePath(string relativeFilePath)
    {
        return StockImages.FirstOrDefault(i =>
            i.RelativeFilePath.EqualsNoCase(relativeFilePath));
    }

    public LayoutStockFile GetStockFileByRelativeFilePath(string relativeFilePath)
    {
        return StockFiles.FirstOrDefault(i =>
            i.RelativeFilePath.EqualsNoCase(relativeFilePath));
    }

    /// <summary>
    ///     Ersetzt alle Value Elemente
    /// </summary>
    /// <param name="values">Values</param>
    public void ReplaceValues(IEnumerable<LayoutVariantValue> values)
    {
        // Reading first ensures a later lazy read cannot overwrite the replacement; a null
        // argument leaves the value list empty.
        using (_thisLock.EnterScope())
        {
            checkDoRead();
            _variantValues.Clear();
            if (values != null)
            {
                _variantValues.AddRange(values);
            }
        }
    }

    /// <summary>
    /// Examples: "03-Blue" becomes "Blue"; "3-Blue", "AB-Blue" and "03Blue" stay unchanged; null
    /// becomes an empty string.
    /// </summary>
    private static string StripOrderPrefix(string fileName)
    {
        // Format pro Verzeichnisname: '00-Value-Name'. Der Name ohne '00-' Strippen:
        if (string.IsNullOrEmpty(fileName) || fileName.Length < 3 || fileName[2] != '-' ||
            !char.IsDigit(fileName[0]) || !char.IsDigit(fileName[1]))
        {
            return fileName ?? string.Empty;
        }

        return fileName.Substring(3);
    }


    /// <summary>
    /// Always writes the settings object, and each of values, assets, attributes and tags only when
    /// it is non-empty; values.json is overwritten as UTF-8.
    /// </summary>
    public void Store()
    {
        using (_thisLock.EnterScope())
        {
            // Forces a read first, so fields not yet loaded are not written out with their
            // defaults.
            checkDoRead();
            var jo = new JObject
            {
                {
                    "settings",
                    new JObject
                    {
                        new JProperty("guiColor",
                            ColorConvertingHelper.Instance.ConvertColorToHtmlColor(_guiColor)),
                        new JProperty("isAutomatic", _isAutomatic),
                        new JProperty("isProtected", _isProtected),
                        new JProperty("nameIsStandAlone", _nameIsStandAlone),
                        new JProperty("orderPosition", _orderPosition),
                        new JProperty("version", _version)
                    }
                }
            };

            var array = VariantValuesWriter.WriteValuesToObject(_variantValues);
            var arrayAssets = AssetsWriter.WriteAssetsToObject(_assets);
            var arrayAttributes = AttributesWriter.WriteAttributesToObject(_attributes);
            var arrayTags = VariantTagsWriter.WriteTagsToObject(_tags);

            // Empty collections are left out of the file entirely.
            if (array.Count > 0)
            {
                jo.Add("values", new JArray(array));
            }

            if (arrayAssets.Count > 0)
            {
                jo.Add("assets", new JArray(arrayAssets));
            }

            if (arrayAttributes.Count > 0)
            {
                jo.Add("attributes", new JArray(arrayAttributes));
            }

            if (arrayTags.Count > 0)
            {
                jo.Add("tags", new JArray(arrayTags));
            }

            var fileInfo = BaseFolderPath.CombineFile("values.json");

            fileInfo?.WriteAllText(jo.AsString() ?? string.Empty, encoding: Encoding.UTF8);
        }
    }

    private void checkDoRead()
    {
        // The flag is checked and set inside the lock, so another thread waits for a read in progress
        // instead of taking the still empty lists; callers such as Values and GetValue already hold the
        // lock, and entering it again on the same thread nests.
        using (_thisLock.EnterScope())
        {
            if (_hasRead)
            {
                return;
            }

            // Set before the file is read, so a later call does not read again even if this read
            // fails.
            _hasRead = true;
            _variantValues.Clear();

            const string filename = "values.json";

            var file = BaseFolderPath.CombineFile(filename);
            // Folder of values.json, handed to the asset loader together with the assets array.
            var loadedFromJsonFolderPath = ZspPathHelper.GetDirectoryPathNameFromFilePath(file?.FullName);
            var doc = file.CheckExists().ReadAllText(encoding: Encoding.UTF8);

            JsonReadProtector.Protect(file, doc, () =>
            {
                var j = JObject.Parse(doc);

                var token = j.SelectToken("$.settings.guiColor");
                // Goes through the property setter; an empty value, or one the converter returns
                // null for, gives Color.Empty.
                GuiColor = string.IsNullOrEmpty(token?.Value<string>())
                    ? Color.Empty
                    : ColorConvertingHelper.Instance.ConvertHtmlColorToColor(token.Value<string>())
                       ?? Color.Empty;

                token = j.SelectToken("$.settings.isAutomatic");
                // A missing or empty value reads as false; the same holds for isProtected and
                // nameIsStandAlone.
                _isAutomatic = !string.IsNullOrEmpty(token?.Value<string>()) &&
                               ConvertHelper.ToBoolean(token.Value<string>());

                token = j.SelectToken("$.settings.isProtected");
                _isProtected = !string.IsNullOrEmpty(token?.Value<string>()) &&
                               ConvertHelper.ToBoolean(token.Value<string>());

                token = j.SelectToken("$.settings.nameIsStandAlone");
                _nameIsStandAlone = !string.IsNullOrEmpty(token?.Value<string>()) &&
                                    ConvertHelper.ToBoolean(token.Value<string>());

                token = j.SelectToken("$.settings.orderPosition");
                // A missing or empty orderPosition becomes 0.
                _orderPosition = string.IsNullOrEmpty(token?.Value<string>())
                    ? 0
                    : ConvertHelper.ToInt32(token.Value<string>());

                token = j.SelectToken("$.settings.version");
                // A missing version falls back to
                // ProducerAssemblyInformation.ApplicationBuildVersion.
                _version = string.IsNullOrEmpty(token?.Value<string>())
                    ? ProducerAssemblyInformation.ApplicationBuildVersion.ToString()
                    : token.Value<string>();


                _variantValues.Clear();
                _variantValues.AddRange(
                    VariantValuesLoader.LoadValues(j["values"] as JArray));

                _tags.Clear();
                _assets.Clear();
                _attributes.Clear();

                _tags.AddRange(VariantTagsLoader.LoadTags(j["tags"] as JArray));
                _assets.AddRange(
                    AssetsLoader.LoadAssets(j["assets"] as JArray, loadedFromJsonFolderPath));
                _attributes.AddRange(
                    AttributesLoader.LoadAttributes(j["attributes"] as JArray));
            });
        }
    }

    /// <summary>
    /// Looks up the stored value by item unique ID; if none exists, builds one from the layout's
    /// configuration item, adds it to the list and returns it, so later calls get the same object.
    /// </summary>
    public LayoutVariantValue GetValue(LayoutVariantGetValueInfo info)
    {
        using (_thisLock.EnterScope())
        {
            checkDoRead();

            var layoutVariantValue =
                _variantValues.FirstOrDefault(v => v.UniqueID?.Equals(info.ItemUniqueID) ?? false);

            if (layoutVariantValue == null)
            {
                LayoutConfigurationItem refItem = null;
                object value = null;

                if (info.Layout != null)
                {
                    refItem = info.Layout.Configuration.GetItemByUniqueID(info.ItemUniqueID);

                    if (refItem != null)
                    {
                        if (refItem.HasFormula)
                        {
                            var controller = info.ScriptingController;
                            // Only a controller created here is disposed here; one passed in stays
                            // the caller's to dispose.
                            var shouldDispose = controller == null;

                            try
                            {
                                controller ??=
                                    new(info.Layout, this);

                                // Ticket Id 31601 - Beim 1. Item Order Durchlauf ignorieren - bei verhindern von rekrusiven Endlosschleifen 
                                // KvpListItems Konfiguration item.KvpConfiguration soll sich nicht selbst falsch konfigurieren (wenn beim ersten item noch andere items referenziert werden)
                                if (info.ItemUniqueID != null)
                                {
                                    controller.Context.Shared.IgnoreLayoutItemUniqueIDs.Add(info.ItemUniqueID);
                                }

                                value = controller.EvaluateFormula(refItem.Formula,
                                  info.Layout.Configuration.ConfigurationFilePath.FullName);
                            }
                            finally
                            {
                                if (shouldDispose)
                                {
                                    controller?.CheckDispose();
                                }
                            }
                        }
                        else
                        {
                            // Items without a formula take their default value.
                            value = refItem.DefaultValue;
                        }
                    }
                }

                // ManuallyModified is true when no configuration item was found or its calculated
                // visibility is not None; the value is turned into a string with the invariant
                // culture.
                layoutVariantValue = new()
                {
                    ManuallyModified = refItem == null ||
                                       refItem.GetCalculatedVisibility() != LayoutElementVisibility.None,
                    UniqueID = info.ItemUniqueID,
                    Value = value == null
                        ? null
                        : ConvertHelper.ToString(value, null, CultureInfo.InvariantCulture)
                };

                _variantValues.Add(layoutVariantValue);
            }

            return layoutVariantValue;
        }
    }

    public void NotifyValueChanged(IList<LayoutConfigurationItem> items)
    {
        var args = new LayoutConfigurationItemValueChangesEventArgs(items);

        OnValueChanged(args);
    }

    private void OnValueChanged(LayoutConfigurationItemValueChangesEventArgs args)
    {
        ValueChanged.Raise(this, args);
    }

    /// <summary>
    /// Only repoints the folder; unlike Load, the cached data and the alternative name stay.
    /// </summary>
    public void ChangeBaseFolderPath(DirectoryInfo newPath)
    {
        BaseFolderPath = newPath;
    }
}
