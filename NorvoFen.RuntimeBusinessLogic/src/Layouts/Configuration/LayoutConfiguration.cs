/*
 * Loads and saves a layout's settings from layout.json in the layout's base folder, plus
 * categories, simple-mode flag and preset fonts from variants/variants.json beside it. The
 * constructor and Reload both run load, which clears the lists and refills them from the files,
 * then rejects category items whose UniqueIDs clash. Store writes both files back, leaving out
 * most settings that match the defaults load would assume. The query methods all start from
 * GetCategories, which filters categories by visibility flags, and then flatten their items.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Text;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using Version = System.Version;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Assets;
using NorvoFen.RuntimeBusinessLogic.Layouts.Attributes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using ZetaShortPaths;
using LayoutHelper = NorvoFen.RuntimeBusinessLogic.Layouts.Core.LayoutHelper;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Configuration
{
    public class LayoutConfiguration
    {
        #region Fields..................................................................................................

        /// <summary>
        /// Raw stored flag; the public IsProtected getter masks it on manufacturer installations,
        /// but Store writes this raw value so the saved flag survives either way.
        /// </summary>
        private bool _isProtected;
        private readonly List<BundleSourceInfo> _assets = new();
        private readonly List<WebAttribute> _attributes = new();
        private readonly List<LayoutVariantValue> _variantValues = new();
        private readonly List<LayoutConfigurationCategory> _categories = new();
        /// <summary>
        /// Expanded list shown to callers, with placeholders such as "{Default}" already replaced
        /// by real family names.
        /// </summary>
        private readonly List<string> _presetFontNames = new();
        private readonly List<Tuple<string, string>> _presetFontSizes = new();
        /// <summary>
        /// The font entries exactly as read from variants.json, placeholders included, so
        /// storeVariantSettings can write them back unexpanded instead of writing the expanded
        /// list.
        /// </summary>
        private readonly List<string> _rawPresetFontNames = new();

        #endregion


        /// <summary>
        /// Reads the files right away, so any exception raised by load surfaces from the
        /// constructor.
        /// </summary>
        public LayoutConfiguration(Core.Layout layout)
        {
            Layout = layout;
            load();
        }

        #region Properties..............................................................................................

        public IEnumerable<BundleSourceInfo> Assets => _assets;

        public IEnumerable<WebAttribute> Attributes => _attributes;

        public IEnumerable<LayoutVariantValue> Values => _variantValues;

        public MinimumLayoutLicense MinLic { get; private set; }

        public Core.Layout Layout { get; }

        public Version Version { get; private set; }
        public Version MinAppVersion { get; private set; }
        public Version MaxAppVersion { get; private set; }

        /// <summary>
        /// Built from Layout.BaseFolderPath on every access rather than cached.
        /// </summary>
        public FileInfo ConfigurationFilePath => Layout.BaseFolderPath.CombineFile("layout.json");

        public bool HasSimpleMode { get; private set; }

        public bool HasHeader { get; private set; }

        public bool IsProtected
        {
            // True only when the file marked the layout protected and the current installation is
            // not a manufacturer one.
            get => _isProtected && !LicenseManager.Instance.IsManufacturerInstallation;
            internal set => _isProtected = value;
        }

        public bool AllowSvg { get; private set; }
        public bool IsVisible { get; private set; }

        /// <summary>
        /// Returns a fresh array copy, so callers cannot change the internal list.
        /// </summary>
        public IEnumerable<string> PresetFontNames => _presetFontNames.ToArray();

        public IEnumerable<Tuple<string, string>> PresetFontSizes => _presetFontSizes.ToArray();

        private static IEnumerable<string> allInstalledFontFamilyNames
        {
            get
            {
                var items = new List<string>();

                // The collection is disposed once the names are copied out, which is why the
                // result is materialised with ToArray inside the using block.
                using (var fontsCollection = new InstalledFontCollection())
                {
                    // Only families that have a Regular style are kept; the names are then sorted
                    // with the default string comparer.
                    items.AddRange(fontsCollection.Families.Where(f => f.IsStyleAvailable(FontStyle.Regular)).Select(f => f.Name));

                    items.Sort();
                    return items.ToArray();
                }
            }
        }

        private static IEnumerable<string> defaultFontFamilyNames
        {
            get
            {
                var items = new List<string>
                {
                    "Arial",
                    "Times",
                    "Verdana",
                    "Georgia",
                    "Courier New",
                    "Comics Sans MS",
                    "Tahoma"
                };

                return items.ToArray();
            }
        }

        private static IEnumerable<Tuple<string, string>> defaultFontSizes
        {
            get
            {
                // Each pair is a display label and a CSS size; the first entry pairs a label with
                // an empty string.
                var items = new List<Tuple<string, string>>
                {
                    new(Resources.LayoutConfiguration_defaultFontSizes_Default, string.Empty),
                    new(Resources.LayoutConfiguration_defaultFontSizes_Very_small, "8px"),
                    new(Resources.LayoutConfiguration_defaultFontSizes_Small, "10px"),
                    new(Resources.LayoutConfiguration_defaultFontSizes_Normal, "12px"),
                    new(Resources.LayoutConfiguration_defaultFontSizes_Medium, "14px"),
                    new(Resources.LayoutConfiguration_defaultFontSizes_Large, "18px"),
                    new(Resources.LayoutConfiguration_defaultFontSizes_Very_large, "22px")
                };

                return items.ToArray();
            }
        }

        public bool WasDownloaded { get; private set; }

        public bool CanContainer { get; private set; }
        public bool CanContainerCss { get; private set; }
        public bool CanParagraphCss { get; private set; }
        public bool CanParagraphColumnCss { get; private set; }
        public bool CanAreaCss { get; private set; }
        public bool CanWebFonts { get; private set; }

        public string InlineEditingSubFolderName { get; private set; }

        public string LayoutEditingSubFolderName { get; private set; }

        public bool IsSelectable { get; set; }

        #endregion

        #region Methods.................................................................................................

        /// <summary>
        /// Runs the same load as the constructor, so lists are cleared and refilled from the
        /// current file contents.
        /// </summary>
        public void Reload()
        {
            load();
        }

        private void load()
        {
            var layoutJson = ConfigurationFilePath.CheckExists().ReadAllText(Encoding.UTF8);

            // The folder holding layout.json, handed to AssetsLoader together with the assets
            // array.
            var loadedFromJsonFolderPath = ZspPathHelper.GetDirectoryPathNameFromFilePath(ConfigurationFilePath.FullName);

            JsonReadProtector.Protect(ConfigurationFilePath, layoutJson, () =>
            {
                var rootObject = JObject.Parse(layoutJson);

                //-------------------------------------------
                //settings
                var settings = rootObject["settings"];
                // When the settings node is missing, none of these properties are assigned and
                // they keep whatever values they already had.
                if (settings != null)
                {
                    var version = settings["version"]?.ValueLazy<string>();

                    var minAppVersion = settings["minAppVersion"]?.ValueLazy<string>();
                    var maxAppVersion = settings["maxAppVersion"]?.ValueLazy<string>();

                    _isProtected = settings["isProtected"]?.ValueLazy(false) ?? false;
                    HasHeader = settings["hasHeader"]?.ValueLazy(false) ?? false;

                    MinLic = settings["minLic"]?.ValueLazyEnumFromInt(MinimumLayoutLicense.Level0) ?? MinimumLayoutLicense.Level0;

                    // An absent or empty string becomes new Version(), i.e. 0.0; a string
                    // System.Version cannot parse throws here.
                    Version = string.IsNullOrEmpty(version) ? new Version() : new Version(version);

                    MinAppVersion = string.IsNullOrEmpty(minAppVersion) ? new Version() : new Version(minAppVersion);
                    MaxAppVersion = string.IsNullOrEmpty(maxAppVersion) ? new Version() : new Version(maxAppVersion);

                    WasDownloaded = settings["wasDownloaded"]?.ValueLazy(false) ?? false;

                    //-------------------------------------------
                    CanContainer = settings["canContainer"]?.ValueLazy(false) ?? false;
                    CanContainerCss = settings["canContainerCss"]?.ValueLazy(false) ?? false;
                    CanParagraphCss = settings["canParagraphCss"]?.ValueLazy(false) ?? false;
                    CanParagraphColumnCss = settings["canParagraphColumnCss"]?.ValueLazy(false) ?? false;
                    CanAreaCss = settings["canAreaCss"]?.ValueLazy(false) ?? false;

                    CanWebFonts = settings["canWebFonts"]?.ValueLazy(false) ?? false;

                    InlineEditingSubFolderName = settings["inlineEditingSubFolderName"]?.ValueLazy<string>();

                    LayoutEditingSubFolderName = settings["layoutEditingSubFolderName"]?.ValueLazy<string>();

                    // Unlike the other flags, AllowSvg and IsVisible default to true when the key
                    // is absent, matching Store, which writes them only when false.
                    AllowSvg = settings["allowSvg"]?.ValueLazy(true) ?? true;

                    IsVisible = settings["isVisible"]?.ValueLazy(true) ?? true;
                }
                //-------------------------------------------
                //categories
                _categories.Clear();
                _presetFontNames.Clear();
                _rawPresetFontNames.Clear();

                // variants.json sits in a "variants" subfolder next to layout.json; when it is
                // missing, categories stay empty and HasSimpleMode keeps its previous value.
                var variantsFileInfo = ConfigurationFilePath.Directory.CombineFile("variants\\variants.json");

                if (variantsFileInfo.Exists)
                {
                    var variantsFileText = variantsFileInfo.CheckExists().ReadAllText(Encoding.UTF8);
                    var variantsJson = JObject.Parse(variantsFileText);

                    HasSimpleMode = variantsJson["settings"]?["hasSimpleMode"]?.ValueLazy(false) ?? false;

                    var categories = (JArray)variantsJson["categories"];
                    if (categories != null)
                    {
                        foreach (JObject category in categories)
                        {
                            // Each category gets a reference to this configuration before loading
                            // its own JSON object.
                            var layoutConfigurationCategory = new LayoutConfigurationCategory(this);

                            layoutConfigurationCategory.Load(category);

                            _categories.Add(layoutConfigurationCategory);
                        }
                    }

                    // Must run after _categories is filled, because it walks the items through
                    // GetAllItems.
                    checkForDuplicateLayoutConfigurationItems();

                    //-------------------------------------------
                    //presetFonts
                    var fontsNode = variantsJson.SelectToken("$.fonts");

                    if (fontsNode != null)
                    {
                        foreach (var nodeToken in fontsNode)
                        {
                            // Each entry is cast to JValue and its value to string, so every
                            // element of the fonts array is expected to be a plain value.
                            var presetFont = (string)((JValue)nodeToken).Value;

                            // Raw list is kept alongside the expanded one; for fonts ["{Default}",
                            // "Roboto"] the raw list has two entries while the expanded list gets
                            // the seven defaults plus "Roboto".
                            _rawPresetFontNames.Add(presetFont);

                            switch (presetFont)
                            {
                                case "{AllInstalled}":
                                    _presetFontNames.AddRange(allInstalledFontFamilyNames);
                                    break;

                                case "{Default}":
                                    _presetFontNames.AddRange(defaultFontFamilyNames);
                                    break;

                                default:
                                    _presetFontNames.Add(presetFont);
                                    break;
                            }
                        }
                    }
                }

                // Applies both when variants.json is absent and when its fonts array is missing or
                // yields no names.
                if (_presetFontNames.Count <= 0)
                {
                    _presetFontNames.AddRange(defaultFontFamilyNames);
                }

                // Sizes are not read from any file; this list is not cleared above, so the
                // defaults are added once and later reloads leave it as it is.
                if (_presetFontSizes.Count <= 0)
                {
                    _presetFontSizes.AddRange(defaultFontSizes);
                }

                //-------------------------------------------
                //all values
                _variantValues.Clear();

                // A missing or non-array node reaches the loader as null because of the as cast.
                _variantValues.AddRange(VariantValuesLoader.LoadValues(rootObject["values"] as JArray));
                _assets.Clear();
                _attributes.Clear();

                //-------------------------------------------
                //all assets
                _assets.AddRange(AssetsLoader.LoadAssets(rootObject["assets"] as JArray, loadedFromJsonFolderPath));

                //-------------------------------------------
                //all attributes
                _attributes.AddRange(AttributesLoader.LoadAttributes(rootObject["attributes"] as JArray));
            });
        }

        /// <summary>
        /// Writes layout.json first, then variants.json.
        /// </summary>
        public void Store()
        {
            storeLayoutSettings();

            storeVariantSettings();
        }

        private void storeLayoutSettings()
        {
            var rootObject = new JObject();

            //-------------------------------------------
            var settings = new JObject();

            //-------------------------------------------
            if (_isProtected)
            {
                // Written only when true; on load an absent key reads as false, so the round trip
                // keeps the value.
                settings.Add("isProtected", _isProtected);
            }

            settings.Add("hasHeader", HasHeader);

            // The enum is converted through LayoutHelper.GetMinLic rather than written directly.
            settings.Add("minLic", LayoutHelper.GetMinLic(MinLic));
            // Always written; a default Version becomes "0.0", which parses back to a Version
            // equal to new Version() on the next load.
            settings.Add("version", Version.ToString());

            // Version overloads != to compare components, so an unset 0.0 value is skipped and on
            // load an absent key again yields 0.0.
            if (MinAppVersion != new Version())
            {
                settings.Add("minAppVersion", MinAppVersion.ToString());
            }

            if (MaxAppVersion != new Version())
            {
                settings.Add("maxAppVersion", MaxAppVersion.ToString());
            }

            settings.Add("wasDownloaded", WasDownloaded);

            // These capability flags default to false on load, so they are written only when set;
            // absent keys read back as false.
            if (CanContainer)
            {
                settings.Add("canContainer", CanContainer);
            }

            if (CanContainerCss)
            {
                settings.Add("canContainerCss", CanContainerCss);
            }

            if (CanParagraphCss)
            {
                settings.Add("canParagraphCss", CanParagraphCss);
            }

            if (CanParagraphColumnCss)
            {
                settings.Add("canParagraphColumnCss", CanParagraphColumnCss);
            }

            if (CanAreaCss)
            {
                settings.Add("canAreaCss", CanAreaCss);
            }

            if (CanWebFonts)
            {
                settings.Add("canWebFonts", CanWebFonts);
            }

            // Written only when false, the opposite of the flags above, since load defaults this
            // key to true.
            if (!AllowSvg)
            {
                settings.Add("allowSvg", AllowSvg);
            }

            if (!IsVisible)
            {
                settings.Add("isVisible", IsVisible);
            }
            // Empty or null folder names are omitted; on load an absent key yields null, so an
            // empty string comes back as null.
            if (!string.IsNullOrEmpty(InlineEditingSubFolderName))
            {
                settings.Add("inlineEditingSubFolderName", InlineEditingSubFolderName);
            }
            if (!string.IsNullOrEmpty(LayoutEditingSubFolderName))
            {
                settings.Add("layoutEditingSubFolderName", LayoutEditingSubFolderName);
            }

            rootObject.Add("settings", settings);
            //-------------------------------------------
            var allValues = VariantValuesWriter.WriteValuesToObject(_variantValues);
            var allAssets = AssetsWriter.WriteAssetsToObject(_assets);
            var allAttributes = AttributesWriter.WriteAttributesToObject(_attributes);

            // Sections with nothing in them are left out of the file; load then passes null for
            // the missing node.
            if (allValues.Count > 0)
            {
                rootObject.Add("values", new JArray(allValues));
            }

            if (allAssets.Count > 0)
            {
                rootObject.Add("assets", new JArray(allAssets));
            }

            if (allAttributes.Count > 0)
            {
                rootObject.Add("attributes", new JArray(allAttributes));
            }

            // Overwrites the whole file, so keys load does not read are not kept.
            ConfigurationFilePath.WriteAllText(rootObject.AsString(), Encoding.UTF8);
        }

        private void storeVariantSettings()
        {
            var variantsFileInfo = ConfigurationFilePath.Directory.CombineFile("variants\\variants.json");

            // Skips saving when the variants folder does not exist, but writes a new variants.json
            // if only the file itself is missing.
            if (!variantsFileInfo.Directory.Exists) return;
            var rootObject = new JObject();

            //-------------------------------------------
            var settings = new JObject
            {
                new JProperty("hasSimpleMode", HasSimpleMode)
            };

            rootObject.Add("settings", settings);

            var categories = new JArray();

            foreach (var category in _categories)
            {
                // Each category builds its own JSON object; order follows _categories, which is
                // the order read from the file.
                categories.Add(category.Store());
            }

            rootObject.Add("categories", categories);

            // The raw entries are saved, so a "{AllInstalled}" placeholder stays a placeholder
            // instead of being frozen to the fonts of this machine.
            if (_rawPresetFontNames.Count > 0)
            {
                rootObject.Add("fonts", new JArray(_rawPresetFontNames));
            }

            variantsFileInfo.WriteAllText(rootObject.AsString() ?? string.Empty, Encoding.UTF8);
        }

        /// <summary>
        /// Searches across all visibilities and matches UniqueID without regard to case; returns
        /// the first hit, or null when nothing matches, since List.Find returns default.
        /// </summary>
        public LayoutConfigurationItem GetItemByUniqueID(string uniqueID, bool resolveLinks = false)
        {
            var items = GetAllItems(LayoutElementVisibility.All, resolveLinks).ToList();

            return items.Find(i => i.UniqueID.EqualsNoCase(uniqueID));
        }

        public IEnumerable<LayoutConfigurationCategory> GetCategories(LayoutElementVisibility visibility, string? filter)
        {
            // Visibility is a flags value: a category is kept when it shares at least one flag
            // with the requested visibility.
            var items = _categories.Where(c => (c.Visibility & visibility) != LayoutElementVisibility.None).ToArray();

            if (string.IsNullOrEmpty(filter))
            {
                return items;
            }

            // With a filter, a category stays only if at least one of its items, links resolved,
            // passes DoesMatchFilter; the item filtering itself is not applied to the result.
            return items.Where(c => c.GetAllItems(visibility, true).Any(i => LayoutConfigurationCategoryDesignerGridProvider.DoesMatchFilter(i, filter))).ToArray();
        }

        public bool HasItemsWithVisibility(LayoutElementVisibility visibility)
        {
            // Passes a null filter, so only the visibility flags decide which categories are
            // asked.
            return GetCategories(visibility, null).Any(c => c.HasItemsWithVisibility(visibility));
        }

        /// <summary>
        /// Flattens the items of every matching category in category order; null or empty item
        /// arrays from a category are skipped.
        /// </summary>
        public IEnumerable<LayoutConfigurationItem> GetAllItems(LayoutElementVisibility visibility = LayoutElementVisibility.All, bool resolveLinks = false, IList<string>? ignoreLayoutItemUniqueIDs = null)
        {
            var items = new List<LayoutConfigurationItem>();

            foreach (var category in GetCategories(visibility, null))
            {
                var categoryItems = category.GetAllItems(visibility, resolveLinks, ignoreLayoutItemUniqueIDs);

                if ((categoryItems != null) && (categoryItems.Length > 0))
                {
                    items.AddRange(categoryItems);
                }
            }

            return items.ToArray();
        }

        public IList<LayoutConfigurationItem> GetAllRootItems(LayoutElementVisibility visibility, bool resolveLinks)
        {
            // Requests that include the Simple flag yield an empty list when the layout has no
            // simple mode, whatever the categories contain.
            if (visibility.HasFlag(LayoutElementVisibility.Simple) && !HasSimpleMode)
            {
                return new List<LayoutConfigurationItem>();
            }

            // Root items are those without a parent, taken from the flattened list.
            return GetAllItems(visibility, resolveLinks).Where(item => !item.HasParent).ToArray();
        }

        internal List<LayoutConfigurationItem> GetAllItemsWithLogicalGroup(string? logicalGroup, LayoutElementVisibility visibility, bool resolveLinks)
        {
            // Matching uses EqualsNoCase on each item's LogicalGroup against the given group,
            // which may be null.
            var items = GetAllItems(visibility, resolveLinks).Where(i => i.LogicalGroup.EqualsNoCase(logicalGroup));

            return items.ToList();
        }

        /// <summary>
        /// Throws on the first UniqueID already seen, compared after ToLowerInvariant, so "Color1"
        /// and "color1" count as duplicates. Settings and categories have already been replaced
        /// when this throws from load.
        /// </summary>
        private void checkForDuplicateLayoutConfigurationItems()
        {
            var items = GetAllItems(LayoutElementVisibility.All, false);

            // Never taken in practice, since GetAllItems always returns an array.
            if (items == null) return;

            var colors = new List<string>();

            foreach (var item in items)
            {
                if (colors.Contains(item.UniqueID.ToLowerInvariant()))
                {
                    throw new ZpRuntimeBusinessLogicException(string.Format(Resources.DuplicateLayoutConfigurationItem, item.UniqueID));
                }
                colors.Add(item.UniqueID.ToLowerInvariant());
            }
        }

        #endregion
    }
}
