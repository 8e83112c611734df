/*
 * Loads a layout's configuration.xml from its meta folder into memory, exposes its header values
 * and categorized configuration items, and writes them back. The constructor calls load, which
 * builds one category object per category node, rejects repeated item IDs, then reads the root
 * attributes, the description and the preset font list. Item queries go through GetCategories,
 * which filters categories by visibility flags, and then through each category's GetAllItems,
 * which filters again per group. Store rebuilds the whole document from the fields and categories,
 * saves it to a ".tmp" sibling and moves that over the original.
 */
namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Windows.Forms;
	using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Xml;
    using ZetaLongPaths;
    using Ralvenor.VoyagerLibrary.Common;
    using Ralvenor.VoyagerLibrary.Common.Collections;
    using NorvoFen.RuntimeBusinessLogic.Properties;
    using RuntimeBase.AppHost;
    using System.Globalization;

    /// <summary>
    /// Represents an editable/configurable layout
    /// .
    /// </summary>
    public class LayoutConfiguration
    {
        /// <summary>
        /// The owning layout supplies MetaFolderPath and BaseFolderPath for every file path here,
        /// and its Host decides whether IsProtected can be true.
        /// </summary>
        private readonly Layout _layout;
        /// <summary>
        /// Categories in document order; load clears and refills this list, and Store writes the
        /// categories back in the same order.
        /// </summary>
        private readonly List<LayoutConfigurationCategory> _categories = new List<LayoutConfigurationCategory>();
        /// <summary>
        /// Expanded font names: the placeholders "{AllInstalled}" and "{Default}" are replaced by
        /// real family names here, and load falls back to the default list when nothing was read.
        /// </summary>
        private readonly List<string> _presetFontNames = new List<string>();
        /// <summary>
        /// Pairs of display label and CSS size value; load only ever fills this with
        /// defaultFontSizes, and Store does not write it.
        /// </summary>
        private readonly List<MyTuple<string, string>> _presetFontSizes = new List<MyTuple<string, string>>();
        /// <summary>
        /// Font names exactly as read from the XML, placeholders included, so Store writes
        /// "{AllInstalled}" back instead of the machine-specific expanded list.
        /// </summary>
        private readonly List<string> _rawPresetFontNames = new List<string>(); 
        private int _featurePriority;
        /// <summary>
        /// Color kept as text and parsed by ColorTools on every GuiColor read; null means no
        /// highlight color.
        /// </summary>
        private string _guiColorRaw;
        private bool _hasSimpleMode;
        private bool _hasHeader;
        private bool _supportsTheming;
        private int _id;
        /// <summary>
        /// Raw flag as read and stored; the public IsProtected also depends on the host
        /// installation type.
        /// </summary>
        private bool _isProtected;
        /// <summary> backing field .</summary>
        private string _layoutCategory;
        /// <summary> backing field .</summary>
        private string _layoutDescription;
        /// <summary> backing field .</summary>
        private string _layoutGroup;
        /// <summary> backing field .</summary>
        private string _layoutName;
        /// <summary> backing field .</summary>
        private string _layoutUrl;
        /// <summary>
        /// Read as a string attribute and converted through LayoutHeaderInformation.GetMinLic,
        /// which Store also uses to turn it back into text.
        /// </summary>
        private Template.Layouts.HeaderInformation.MinimumLayoutLicense _minLic;

        /// <summary> Initializes a new instance of the <see cref="LayoutConfiguration"/> class. </summary>
        /// <param name="layout"> The layout. </param>
        public LayoutConfiguration(Layout layout)
        {
            // The layout must be assigned before load runs, because configurationFilePath reads
            // _layout.MetaFolderPath.
            _layout = layout;
            // Loading happens inside the constructor, so a repeated item unique ID makes
            // construction throw.
            load();
        }

        /// <summary>
        /// gets the layout object to which this configuration belongs .
        /// </summary>
        public Layout Layout
        {
            get { return _layout; }
        }

        /// <summary>
        /// Rebuilt on every access from MetaFolderPath, so it always follows the layout's current
        /// meta folder.
        /// </summary>
        private ZlpFileInfo configurationFilePath
        {
            get
            {
                return
                    new ZlpFileInfo(ZlpPathHelper.Combine(_layout.MetaFolderPath.FullName, "configuration.xml"));
            }
        }

        /// <summary> Gets or sets the name of the layout .</summary>
        public string LayoutName
        {
            get
            {
                // Falls back to the folder name when no name was read or set; assigning null or
                // empty restores that fallback.
                if (!string.IsNullOrEmpty(_layoutName))
                {
                    return _layoutName;
                }

                // Store writes _layoutName rather than this property, so the folder-name fallback
                // is never persisted.
                return LayoutFolderName;
            }
            set { _layoutName = value; }
        }

        /// <summary> gets the feature priority of this layout .</summary>
        public int FeaturePriority
        {
            get { return _featurePriority; }
        }

        /// <summary> gets or sets the category of the layout .</summary>
        public string LayoutCategory
        {
            get
            {
                // Same fallback pattern as LayoutName: an empty category yields the localized
                // default resource text, which Store does not write out.
                if (string.IsNullOrEmpty(_layoutCategory))
                {
                    return DefaultLayoutCategory;
                }

                return _layoutCategory;
            }
            set { _layoutCategory = value; }
        }

        /// <summary> gets the group of the layout .</summary>
        public string LayoutGroup
        {
            get { return _layoutGroup; }
        }

        /// <summary> gets the url of the layout .</summary>
        public string LayoutUrl
        {
            get { return _layoutUrl; }
        }

        /// <summary> gets or sets the color to highlight a layout .</summary>
        public Color GuiColor
        {
            get
            {
                // ColorTools.ToColor returns null for text it cannot parse, which leads to
                // Color.Empty below.
                RgbColor color = ColorTools.ToColor(_guiColorRaw);
                if (color != null)
                {
                    // FromArgb with three components gives a fully opaque color, so any alpha in
                    // the stored text is not carried over.
                    return Color.FromArgb((int)color.R, (int)color.G, (int)color.B);
                }

                return Color.Empty;
            }
            set
            {
                // Assigning Color.Empty clears the raw text, so the getter returns Color.Empty
                // again; any other color is stored in ColorTools' text form.
                _guiColorRaw = value == Color.Empty ? null : ColorTools.ToColor(value).ToString();
            }
        }

        /// <summary> gets the minimum license to be able to use this layout .</summary>
        public Template.Layouts.HeaderInformation.MinimumLayoutLicense MinLic
        {
            get { return _minLic; }
        }

        /// <summary> Gets or sets a value indicating whether the layout has simple mode (detail settings invisible) .</summary>
        public bool HasSimpleMode
        {
            get { return _hasSimpleMode; }
            set { _hasSimpleMode = value; }
        }

        /// <summary> Gets or sets a value indicating whether the layout has header (logo etc .) .</summary>
        public bool HasHeader
        {
            get { return _hasHeader; }
            set { _hasHeader = value; }
        }

        /// <summary> Gets or sets a value indicating whether the layout's colours come from themes.</summary>
        public bool SupportsTheming
        {
            get { return _supportsTheming; }
            set { _supportsTheming = value; }
        }

        /// <summary> All items of all categories, links not resolved.</summary>
        public IEnumerable<LayoutConfigurationItem> AllItems
        {
            // Uses All and no link resolution, so every item of every category whose visibility
            // flags overlap All is returned.
            get { return GetAllItems(LayoutElementVisibility.All, false); }
        }

        private static string DefaultLayoutCategory
        {
            get { return Resources.SR_LayoutConfiguration_DefaultLayoutCategory_Layouts; }
        }

        /// <summary> gets the name of the layout folder on disk .</summary>
        public string LayoutFolderName
        {
            get { return _layout.BaseFolderPath.Name; }
        }

        /// <summary> gets the layout description .</summary>
        public string LayoutDescription
        {
            get { return _layoutDescription; }
            set { _layoutDescription = value; }
        }

        /// <summary>
        /// gets or sets a value indicating whether this layout is protected (never
        /// on a manufacturer installation)
        /// </summary>
        public bool IsProtected
        {
            // On a manufacturer installation this always reports false, while Store still persists
            // the unmodified _isProtected flag.
            get { return _isProtected && !_layout.Host.IsManufacturerInstallation; }
            internal set { _isProtected = value; }
        }

        /// <summary> gets the small preview image file path .</summary>
        public ZlpFileInfo PreviewSmallImageFilePath
        {
            get
            {
                // Both preview images sit next to configuration.xml, that is, in the layout's meta
                // folder.
                ZlpFileInfo fiImage = new ZlpFileInfo(ZlpPathHelper.Combine(configurationFilePath.DirectoryName, "preview-image.png"));
                return fiImage;
            }
        }

        /// <summary> gets the large preview image file path .</summary>
        public ZlpFileInfo PreviewLargeImageFilePath
        {
            get
            {
                ZlpFileInfo fiImage = new ZlpFileInfo(ZlpPathHelper.Combine(configurationFilePath.DirectoryName, "preview-large-image.png"));
                return fiImage;
            }
        }

        /// <summary> gets the clean/raw preview file path .</summary>
        public ZlpFileInfo PreviewRawFilePath
        {
            get { return new ZlpFileInfo(ZlpPathHelper.Combine(_layout.MetaFolderPath.FullName, "preview.html")); }
        }

        /// <summary> gets the preset preferred font names .</summary>
        public string[] PresetFontNames
        {
            // Returns a copy, so callers cannot change the loaded preset list.
            get { return _presetFontNames.ToArray(); }
        }

        /// <summary> gets the preset font sizes .</summary>
        public IEnumerable<MyTuple<string, string>> PresetFontSizes
        {
            get { return _presetFontSizes.ToArray(); }
        }

        /// <summary>
        /// Enumerates the installed fonts on every access and keeps only families offering a
        /// regular style, sorted with the default string comparer; the font collection is disposed
        /// before returning.
        /// </summary>
        private static IEnumerable<string> allInstalledFontFamilyNames
        {
            get
            {
                List<string> list = new List<string>();
                using (var installedFontsCollection = new InstalledFontCollection())
                {
                    foreach (FontFamily fontFamily in installedFontsCollection.Families)
                    {
                        if (fontFamily.IsStyleAvailable(FontStyle.Regular)) //looks for the regular style
                        {
                            list.Add(fontFamily.Name);
                        }
                    }

                    list.Sort();
                    return list.ToArray();
                }
            }
        }

        private static IEnumerable<string> defaultFontFamilyNames
        {
            get
            {
                // Fixed fallback list used for the "{Default}" placeholder and whenever no preset
                // font names were read.
                List<string> list = new List<string>
                    {
                        "Arial",
                        "Times",
                        "Verdana",
                        "Georgia",
                        "Courier New",
                        "Comics Sans MS",
                        "Tahoma",
                    };

                return list.ToArray();
            }
        }

        private static IEnumerable<MyTuple<string, string>> defaultFontSizes
        {
            get
            {
                // The first label is paired with an empty value; the remaining labels map to pixel
                // sizes rising from 8px to 22px.
                List<MyTuple<string, string>> list = new List<MyTuple<string, string>>
                    {
                        new MyTuple<string, string>(Resources.LayoutConfiguration_defaultFontSizes__Default_size_, string.Empty),
                        new MyTuple<string, string>(Resources.LayoutConfiguration_defaultFontSizes_Very_small, "8px"),
                        new MyTuple<string, string>(Resources.LayoutConfiguration_defaultFontSizes_Small, "10px"),
                        new MyTuple<string, string>(Resources.LayoutConfiguration_defaultFontSizes_Normal, "12px"),
                        new MyTuple<string, string>(Resources.LayoutConfiguration_defaultFontSizes_Medium, "14px"),
                        new MyTuple<string, string>(Resources.LayoutConfiguration_defaultFontSizes_Large, "18px"),
                        new MyTuple<string, string>(Resources.LayoutConfiguration_defaultFontSizes_Very_large, "22px"),
                    };

                return list.ToArray();
            }
        }


        /// <summary> gets the id .</summary>
        public int ID
        {
            get { return _id; }
        }

        private void load()
        {
            // The XML file is read before any state is reset, so an unreadable file leaves the
            // categories untouched.
            XmlDocument doc = XmlHelper.LoadXmlDocumentFromFile(configurationFilePath.FullName);

            _categories.Clear();

            {
                XmlNodeList categoriesNodeList = doc.SelectNodes("/layout/categories/category");
                if (categoriesNodeList != null)
                {
                    foreach (XmlNode categoryNode in categoriesNodeList)
                    {
                        // Each category keeps a back-reference to this configuration and builds
                        // its own groups from the node.
                        LayoutConfigurationCategory category = new LayoutConfigurationCategory(this);
                        category.Load(categoryNode);

                        _categories.Add(category);
                    }
                }

                // Runs after all categories are built, so IDs are compared across categories; the
                // comparison is case-insensitive, so "Title" and "title" collide.
                checkForDuplicateLayoutConfigurationItems();

                {
                    XmlNode layoutNode = doc.SelectSingleNode("/layout");
                    if (layoutNode != null)
                    {
                        if (layoutNode.Attributes != null)
                        {
                            XmlHelper.ReadAttribute(out _isProtected, layoutNode.Attributes["isProtected"]);
                            XmlHelper.ReadAttribute(out _id, layoutNode.Attributes["id"]);
                            XmlHelper.ReadAttribute(out _featurePriority, layoutNode.Attributes["featurePriority"]);
                            XmlHelper.ReadAttribute(out _layoutName, layoutNode.Attributes["name"]);
                            XmlHelper.ReadAttribute(out _layoutCategory, layoutNode.Attributes["category"]);
                            XmlHelper.ReadAttribute(out _layoutGroup, layoutNode.Attributes["group"]);
                            XmlHelper.ReadAttribute(out _layoutUrl, layoutNode.Attributes["url"]);
                            XmlHelper.ReadAttribute(out _hasSimpleMode, layoutNode.Attributes["hasSimpleMode"]);
                            XmlHelper.ReadAttribute(out _hasHeader, layoutNode.Attributes["hasHeader"]);
                            XmlHelper.ReadAttribute(out _supportsTheming, layoutNode.Attributes["supportsTheming"]);
                            XmlHelper.ReadAttribute(out _guiColorRaw, layoutNode.Attributes["guiColor"]);
                            string minLic;
                            XmlHelper.ReadAttribute(out minLic, layoutNode.Attributes["minLic"]);
                            // The raw text is converted once here; Store converts the enum back
                            // with the overload of the same method.
                            _minLic = Template.Layouts.HeaderInformation.LayoutHeaderInformation.GetMinLic(minLic);
                        }

                        {
                            // The description is a child element rather than an attribute, and
                            // only its inner text is kept.
                            XmlNode rootNode = layoutNode.SelectSingleNode("description");
                            if (rootNode != null)
                            {
                                _layoutDescription = rootNode.InnerText;
                            }
                        }
                    }

                    // Only the expanded list is cleared; the raw list keeps whatever it already
                    // held.
                    _presetFontNames.Clear();

                    string presetName;
                    {
                        XmlNode presetsNode = doc.SelectSingleNode("/layout/presets");
                        {
                            if (presetsNode != null)
                            {
                                XmlNodeList fontsNodeList = presetsNode.SelectNodes("fonts/font");
                                if (fontsNodeList != null)
                                {
                                    foreach (XmlNode nodeFont in fontsNodeList)
                                    {
                                        if (nodeFont.Attributes != null)
                                        {
                                            XmlHelper.ReadAttribute(out presetName, nodeFont.Attributes["name"]);
                                            _rawPresetFontNames.Add(presetName);

                                            // Each name either expands or is copied as is; for
                                            // example, fonts "{Default}" then "Consolas" give the
                                            // seven default names followed by "Consolas".
                                            switch (presetName)
                                            {
                                                case "{AllInstalled}":
                                                    {
                                                        _presetFontNames.AddRange(allInstalledFontFamilyNames);
                                                    }
                                                    break;

                                                case "{Default}":
                                                    {
                                                        _presetFontNames.AddRange(defaultFontFamilyNames);
                                                    }
                                                    break;

                                                default:
                                                    {
                                                        _presetFontNames.Add(presetName);
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }

                            // Reached also when there is no presets node, so PresetFontNames is
                            // never empty after loading.
                            if (_presetFontNames.Count <= 0)
                            {
                                _presetFontNames.AddRange(defaultFontFamilyNames);
                            }

                            // Nothing in load adds sizes from the XML, so this always installs the
                            // default sizes on the first load.
                            if (_presetFontSizes.Count <= 0)
                            {
                                _presetFontSizes.AddRange(defaultFontSizes);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Persists the changes .
        /// </summary>
        public void Store()
        {
            // Builds a fresh document from the fields; XML elements or attributes this class does
            // not model are not carried over from the existing file.
            XmlDocument xmlDoc = XmlHelper.CreateDocument(Encoding.UTF8);

            XmlElement rootNode = xmlDoc.CreateElement("layout");
            xmlDoc.AppendChild(rootNode);

            XmlAttribute attribute;
            // The isProtected attribute is emitted only when the flag is set; boolean values are
            // written as "True" or "False".
            if (_isProtected)
            {
                attribute = xmlDoc.CreateAttribute("isProtected");
                attribute.InnerText = _isProtected.ToString(CultureInfo.InvariantCulture);
                rootNode.Attributes.Append(attribute);
            }

            attribute = xmlDoc.CreateAttribute("id");
            attribute.InnerText = _id.ToString(CultureInfo.InvariantCulture);
            rootNode.Attributes.Append(attribute);

            attribute = xmlDoc.CreateAttribute("featurePriority");
            attribute.InnerText = _featurePriority.ToString(CultureInfo.InvariantCulture);
            rootNode.Attributes.Append(attribute);

            attribute = xmlDoc.CreateAttribute("name");
            // Raw field values are written, so a name or category that was never set is not
            // replaced by its fallback.
            attribute.InnerText = _layoutName;
            rootNode.Attributes.Append(attribute);

            attribute = xmlDoc.CreateAttribute("category");
            attribute.InnerText = _layoutCategory;
            rootNode.Attributes.Append(attribute);

            attribute = xmlDoc.CreateAttribute("hasSimpleMode");
            attribute.InnerText = _hasSimpleMode.ToString(CultureInfo.InvariantCulture);
            rootNode.Attributes.Append(attribute);

            attribute = xmlDoc.CreateAttribute("hasHeader");
            attribute.InnerText = _hasHeader.ToString(CultureInfo.InvariantCulture);
            rootNode.Attributes.Append(attribute);

            attribute = xmlDoc.CreateAttribute("supportsTheming");
            attribute.InnerText = _supportsTheming.ToString(CultureInfo.InvariantCulture);
            rootNode.Attributes.Append(attribute);

            attribute = xmlDoc.CreateAttribute("guiColor");
            attribute.InnerText = _guiColorRaw;
            rootNode.Attributes.Append(attribute);

            attribute = xmlDoc.CreateAttribute("guiColor");
            attribute.InnerText = _guiColorRaw;
            rootNode.Attributes.Append(attribute);

            attribute = xmlDoc.CreateAttribute("minLic");
            // The license enum is turned back into the text form that load parses with GetMinLic.
            attribute.InnerText = Template.Layouts.HeaderInformation.LayoutHeaderInformation.GetMinLic(_minLic);
            rootNode.Attributes.Append(attribute);

            // Group, url and description are emitted only when non-empty, unlike name and
            // category.
            if (!string.IsNullOrEmpty(_layoutGroup))
            {
                attribute = xmlDoc.CreateAttribute("group");
                attribute.InnerText = _layoutGroup;
                rootNode.Attributes.Append(attribute);
            }

            if (!string.IsNullOrEmpty(this._layoutUrl))
            {
                attribute = xmlDoc.CreateAttribute("url");
                attribute.InnerText = _layoutUrl;
                rootNode.Attributes.Append(attribute);
            }

            if (!string.IsNullOrEmpty(_layoutDescription))
            {
                XmlElement xmlElement = xmlDoc.CreateElement("description");
                rootNode.AppendChild(xmlElement);
                xmlElement.InnerText = _layoutDescription;
            }

            // The categories element is always written, even when the list is empty.
            XmlElement categoriesNode = xmlDoc.CreateElement("categories");
            rootNode.AppendChild(categoriesNode);

            foreach (LayoutConfigurationCategory category in _categories)
            {
                XmlElement categoryNode = xmlDoc.CreateElement("category");
                categoriesNode.AppendChild(categoryNode);

                // Each category writes its own attributes and groups into the element already
                // attached to the tree.
                category.Store(categoryNode);
            }

            {
                // Presets are written only from the raw names, so placeholders round-trip
                // unexpanded and sizes are never stored.
                if (_rawPresetFontNames.Count > 0)
                {
                    XmlElement presetsNode = xmlDoc.CreateElement("presets");
                    rootNode.AppendChild(presetsNode);

                    {
                        XmlElement fontsNode = xmlDoc.CreateElement("fonts");
                        presetsNode.AppendChild(fontsNode);

                        foreach (string presetFontName in _rawPresetFontNames)
                        {
                            XmlElement nodeFont = xmlDoc.CreateElement("font");
                            fontsNode.AppendChild(nodeFont);

                            attribute = xmlDoc.CreateAttribute("name");
                            attribute.InnerText = presetFontName;
                            nodeFont.Attributes.Append(attribute);
                        }
                    }
                }

                // The document is saved to a temporary file first, and the existing file is
                // replaced only after that save has succeeded.
                string tempFilePath = configurationFilePath.FullName + ".tmp";
                // Saving to the temporary path first means a failed save leaves the existing
                // configuration.xml as it was.
                xmlDoc.Save(tempFilePath);

                if (configurationFilePath.Exists)
                {
                    // The old file is removed before the move, since the temporary file must take
                    // over the exact same path.
                    ZlpSafeFileOperations.SafeDeleteFile(configurationFilePath.FullName);
                }

                ZlpIOHelper.MoveFile(tempFilePath, configurationFilePath.FullName);
            }
        }

        /// <summary>
        /// Gets the item by unique id .
        /// </summary>
        /// <param name="uniqueID">
        /// The unique id .
        /// </param>
        /// <param name="resolveLinks">
        /// The resolve links .
        /// </param>
        /// <returns></returns>
        public LayoutConfigurationItem GetItemByUniqueID(string uniqueID, bool resolveLinks = false)
        {
            // Collects every item of every category, optionally resolving links, then returns the
            // first case-insensitive match or null when none matches.
            var items = new List<LayoutConfigurationItem>(GetAllItems(LayoutElementVisibility.All, resolveLinks));

            {
                return items.Find(i => string.Compare(i.UniqueID, uniqueID, StringComparison.OrdinalIgnoreCase) == 0);
            }
        }

        /// <summary> gets the categories which contains items with the specified visibility</summary>
        /// <param name="visibility"> The visibility .</param>
        /// <returns> </returns>
        public IEnumerable<LayoutConfigurationCategory> GetCategories(LayoutElementVisibility visibility)
        {
            var list = new List<LayoutConfigurationCategory>();

            foreach (LayoutConfigurationCategory category in _categories)
            {
                // răsfoieşte toate categoriile şi caută pe cele cu vizibilitatea cerută
                if ((category.Visibility & visibility) != 0)
                {
                    list.Add(category);
                }
            }

            return list.ToArray();
        }

        /// <summary> Determines whether this layout has any items visible in simple mode .</summary>
        /// <param name="visibility"> The visibility .</param>
        /// <returns> The has items with visibility.</returns>
        public bool HasItemsWithVisibility(LayoutElementVisibility visibility)
        {
            // Only categories that already overlap the requested flags are asked whether they hold
            // matching items.
            foreach (LayoutConfigurationCategory category in GetCategories(visibility))
            {
                if (category.HasItemsWithVisibility(visibility))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary> gets the allItems property</summary>
        /// <param name="visibility"> The visibility .</param>
        /// <param name="resolveLinks"> The resolve links .</param>
        /// <returns> </returns>
        public IEnumerable<LayoutConfigurationItem> GetAllItems(LayoutElementVisibility visibility, bool resolveLinks = false)
        {
            // Items keep category order and, within a category, group order, because each category
            // concatenates its groups' items.
            var list = new List<LayoutConfigurationItem>();

            // filtrează toate categoriile după vizibilitate
            foreach (LayoutConfigurationCategory category in GetCategories(visibility))
            {
                LayoutConfigurationItem[] configurationItems = category.GetAllItems(visibility, resolveLinks);
                if (configurationItems != null && configurationItems.Length > 0)
                {
                    list.AddRange(configurationItems);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Gets all root items (items not having a parent) .
        /// </summary>
        /// <param name="visibility">
        /// The visibility .
        /// </param>
        /// <param name="resolveLinks">
        /// The resolve links .
        /// </param>
        /// <returns></returns>
        public IList<LayoutConfigurationItem> GetAllRootItems(LayoutElementVisibility visibility, bool resolveLinks)
        {
            // A request containing the Simple flag yields an empty list when the layout has no
            // simple mode, even if Full is also requested.
            if ((visibility & LayoutElementVisibility.Simple) != 0 && !HasSimpleMode)
            {
                // urmărește dacă layoutul suportă simple mode sau nu
                return new List<LayoutConfigurationItem>();
            }

                IEnumerable<LayoutConfigurationItem> configurationItems = GetAllItems(visibility, resolveLinks);
                var list = new List<LayoutConfigurationItem>();

            // rămân doar primele items (nu au părinte)
            foreach (LayoutConfigurationItem configurationItem in configurationItems)
            {
                // Only items without a parent are kept, so nested items are reached through their
                // parents rather than listed twice.
                if (!configurationItem.HasParent)
                {
                    list.Add(configurationItem);
                }
            }

            return list.ToArray();
        }

        internal List<LayoutConfigurationItem> GetAllItemsWithLogicalGroup(
            string logicalGroup,
            LayoutElementVisibility visibility,
            bool resolveLinks)
        {
            IEnumerable<LayoutConfigurationItem> configurationItems = GetAllItems(visibility, resolveLinks);
            var list = new List<LayoutConfigurationItem>();

            foreach (LayoutConfigurationItem configurationItem in configurationItems)
            {
                // Items with no logical group never match, and the group names are compared
                // case-insensitively.
                if (!string.IsNullOrEmpty(configurationItem.LogicalGroup) && string.Compare(configurationItem.LogicalGroup, logicalGroup, StringComparison.OrdinalIgnoreCase)==0)
                {
                    list.Add(configurationItem);
                }
            }

            return list;
        }

        private void checkForDuplicateLayoutConfigurationItems()
        {
            // Walks every item of every category so that IDs are checked across category
            // boundaries.
            IEnumerable<LayoutConfigurationItem> items = GetAllItems(LayoutElementVisibility.All, false);

            if (items != null)
            {
                var list = new List<string>();
                
                foreach (LayoutConfigurationItem item in items)
                {
                    // IDs are lowercased with the invariant culture before storing and comparing,
                    // so the first repeat in any letter case throws with that item's ID in the
                    // message.
                    if (list.Contains(item.UniqueID.ToLowerInvariant()))
                    {
                        throw new Exception(
                            string.Format(
                                Resources.LayoutConfiguration_CheckForDuplicateLayoutConfigurationItems_Duplicate_layout_configuration_item_with_unique_ID___0___,
                                item.UniqueID));
                    }

                    list.Add(item.UniqueID.ToLowerInvariant());
                }
            }
        }

        internal void GenerateNewID()
        {
            // The ID comes from the hash code of a fresh GUID made non-negative; nothing here
            // compares it with other layouts' IDs, and it is persisted only when Store runs.
            _id = Math.Abs(Guid.NewGuid().GetHashCode());
        }
    }
}
