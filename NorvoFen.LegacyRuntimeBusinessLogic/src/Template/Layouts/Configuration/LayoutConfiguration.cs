/*
 * Reads a layout's settings from configuration.xml in its meta folder when constructed, exposes
 * them as properties, and writes them back through Store. Categories read from the file own groups
 * and items. GetAllItems, GetAllRootItems and GetItemByUniqueID walk the categories, filter them
 * by visibility flags and gather their items. Preset font names are kept twice: once as written,
 * placeholders included, which Store writes back, and once expanded for callers, where
 * {AllInstalled} and {Default} become real family names. Loading throws when two items share a
 * unique ID, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Tools;

using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration
{
	public class LayoutConfiguration
	{
		/// <summary>
		/// Owning layout; it supplies the meta and base folder paths and the host that IsProtected
		/// checks.
		/// </summary>
		private readonly Layout _layout;
		/// <summary>
		/// Filled in file order by load and written back in the same order by Store.
		/// </summary>
		private readonly List<LayoutConfigurationCategory> _categories = new List<LayoutConfigurationCategory>();
		private int _featurePriority;
		private string _guiColorRaw;
		private bool _hasSimpleMode;
		private bool _hasHeader;
		private int _id;
		private bool _isProtected;
		private string _layoutCategory;
		private string _layoutDescription;
		private string _layoutGroup;
		private string _layoutName;
		private string _layoutUrl;
		private MinimumLayoutLicense _minLic;
		private readonly List<string> _presetFontNames = new List<string>();
		/// <summary>
		/// Only load adds to this list, and it adds the defaultFontSizes entries when the list is
		/// empty.
		/// </summary>
		private readonly List<MyTuple<string, string>> _presetFontSizes = new List<MyTuple<string, string>>();

		/// <summary>
		/// Font names exactly as they appear in the file, including the {AllInstalled} and
		/// {Default} placeholders, so Store can write the placeholders back instead of the expanded
		/// names.
		/// </summary>
		private readonly List<string> _rawPresetFontNames = new List<string>();

		/// <summary>
		/// Reading happens inside the constructor, so a duplicate item unique ID makes construction
		/// throw.
		/// </summary>
		public LayoutConfiguration(Layout layout)
		{
			_layout = layout;
			load();
		}

		public Layout Layout
		{
			get { return _layout; }
		}

		/// <summary>
		/// A new ZlpFileInfo is built on every access, so the Exists check in Store reflects the
		/// disk at that moment.
		/// </summary>
		private ZlpFileInfo configurationFilePath
		{
			get { return new ZlpFileInfo(ZlpPathHelper.Combine(_layout.MetaFolderPath.FullName, "configuration.xml")); }
		}

		public string LayoutName
		{
			// Falls back to the base folder's name when the file gives no name; Store still writes
			// only the raw field.
			get { return !string.IsNullOrEmpty(_layoutName) ? _layoutName : LayoutFolderName; }
			set { _layoutName = value; }
		}

		public int FeaturePriority
		{
			get { return _featurePriority; }
		}

		public string LayoutCategory
		{
			// Falls back to the localized default category when none was read; Store writes the
			// raw field, not this fallback.
			get { return string.IsNullOrEmpty(_layoutCategory) ? DefaultLayoutCategory : _layoutCategory; }
			set { _layoutCategory = value; }
		}

		public string LayoutGroup
		{
			get { return _layoutGroup; }
		}

		public string LayoutUrl
		{
			get { return _layoutUrl; }
		}

		public Color GuiColor
		{
			get
			{
				// ColorTools parses the stored text; a null result means no colour, and
				// Color.Empty is returned.
				RgbColor color = ColorTools.ToColor(_guiColorRaw);
				// Only red, green and blue are used, so the returned colour is always opaque.
				return color != null ? Color.FromArgb((int)color.R, (int)color.G, (int)color.B) : Color.Empty;
			}
			// Color.Empty clears the stored text to null; any other colour is stored as the text
			// form of its RgbColor.
			set { _guiColorRaw = value == Color.Empty ? null : ColorTools.ToColor(value).ToString(); }
		}

		public MinimumLayoutLicense MinLic
		{
			get { return _minLic; }
		}

		public bool HasSimpleMode
		{
			get { return _hasSimpleMode; }
			set { _hasSimpleMode = value; }
		}

		public bool HasHeader
		{
			get { return _hasHeader; }
			set { _hasHeader = value; }
		}

		private static string DefaultLayoutCategory
		{
			get { return Resources.SR_LayoutConfiguration_DefaultLayoutCategory_Layouts; }
		}

		public string LayoutFolderName
		{
			get { return _layout.BaseFolderPath.Name; }
		}

		public string LayoutDescription
		{
			get { return _layoutDescription; }
			set { _layoutDescription = value; }
		}

		public bool IsProtected
		{
			// On a manufacturer installation this reports false whatever the file says; Store
			// writes the raw flag, so the stored value is kept.
			get { return _isProtected && !_layout.Host.IsManufacturerInstallation; }
			internal set { _isProtected = value; }
		}

		public ZlpFileInfo PreviewSmallImageFilePath
		{
			get
			{
				// The preview images sit beside configuration.xml, in the meta folder.
				var ret = new ZlpFileInfo(ZlpPathHelper.Combine(configurationFilePath.DirectoryName, "preview-image.png"));
				return ret;
			}
		}

		public ZlpFileInfo PreviewLargeImageFilePath
		{
			get
			{
				var ret = new ZlpFileInfo(ZlpPathHelper.Combine(configurationFilePath.DirectoryName, "preview-large-image.png"));
				return ret;
			}
		}

		public ZlpFileInfo PreviewRawFilePath
		{
			get { return new ZlpFileInfo(ZlpPathHelper.Combine(_layout.MetaFolderPath.FullName, "preview.html")); }
		}

		public string[] PresetFontNames
		{
			// Returns a copy, so callers cannot change the list held here.
			get { return _presetFontNames.ToArray(); }
		}

		public IEnumerable<MyTuple<string, string>> PresetFontSizes
		{
			get { return _presetFontSizes.ToArray(); }
		}

		private static IEnumerable<string> allInstalledFontFamilyNames
		{
			get
			{
				var ret = new List<string>();
				// Keeps only families that have a Regular style and sorts them by name; the
				// collection is disposed after the names are copied.
				using(InstalledFontCollection installedFontCollection = new InstalledFontCollection())
				{
					foreach(FontFamily fontFamily in installedFontCollection.Families)
					{
						if(fontFamily.IsStyleAvailable(FontStyle.Regular))
							ret.Add(fontFamily.Name);
					}

					ret.Sort();

					return ret.ToArray();
				}
			}
		}

		private static IEnumerable<string> defaultFontFamilyNames
		{
			get
			{
				var fonts = new List<string> {
				                             	"Arial",
				                             	"Times",
				                             	"Verdana",
				                             	"Georgia",
				                             	"Courier New",
				                             	"Comics Sans MS",
				                             	"Tahoma"
				                             };
				return fonts.ToArray();
			}
		}

		private static IEnumerable<MyTuple<string, string>> defaultFontSizes
		{
			get
			{
				// Each pair holds a localized label and a CSS pixel size; the first entry pairs
				// the default-size label with an empty string.
				var sizes = new List<MyTuple<string, string>> {
				                                              	new MyTuple<string, string>(Resources.LayoutConfiguration_defaultFontSizes__Default_size_, string.Empty),
				                                              	new MyTuple<string, string>(Resources.LayoutConfiguration_defaultFontSizes_Very_small, "8px"),
				                                              	new MyTuple<string, string>(Resources.LayoutConfiguration_defaultFontSizes_Small, "10px"),
				                                              	new MyTuple<string, string>(Resources.LayoutConfiguration_defaultFontSizes_Normal, "12px"),
				                                              	new MyTuple<string, string>(Resources.LayoutConfiguration_defaultFontSizes_Medium, "14px"),
				                                              	new MyTuple<string, string>(Resources.LayoutConfiguration_defaultFontSizes_Large, "18px"),
				                                              	new MyTuple<string, string>(Resources.LayoutConfiguration_defaultFontSizes_Very_large, "22px")
				                                              };
				return sizes.ToArray();
			}
		}

		public int ID
		{
			get { return _id; }
		}

		/// <summary>
		/// Categories are loaded and checked for duplicate item IDs before the root attributes are
		/// read, so a duplicate aborts loading with those fields still unset. When there is no
		/// /layout or presets element, the matching fields stay unset, and the font-name and
		/// font-size lists then take the defaults.
		/// </summary>
		private void load()
		{
			XmlDocument doc = XmlHelper.LoadXmlDocumentFromFile(configurationFilePath.FullName);

			_categories.Clear();
			XmlNodeList categoriesXml = doc.SelectNodes("/layout/categories/category");

			if(categoriesXml != null)
			{
				foreach(XmlNode categoryNode in categoriesXml)
				{
					LayoutConfigurationCategory category = new LayoutConfigurationCategory(this);
					category.Load(categoryNode);
					_categories.Add(category);
				}
			}

			// Needs _categories filled first, because it collects the items from them.
			checkForDuplicateLayoutConfigurationItems();

			XmlNode layoutNode = doc.SelectSingleNode("/layout");
			if(layoutNode != null)
			{
				if(layoutNode.Attributes != null)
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
					XmlHelper.ReadAttribute(out _guiColorRaw, layoutNode.Attributes["guiColor"]);
					string minLicRaw;
					// minLic is read as text and turned into the license value by
					// LayoutHeaderInformation.
					XmlHelper.ReadAttribute(out minLicRaw, layoutNode.Attributes["minLic"]);
					_minLic = LayoutHeaderInformation.GetMinLic(minLicRaw);
				}

				XmlNode layoutDescriptionNode = layoutNode.SelectSingleNode("description");
				if(layoutDescriptionNode != null)
				{
					_layoutDescription = layoutDescriptionNode.InnerText;
				}
			}

			_presetFontNames.Clear();
			XmlNode presetsNode = doc.SelectSingleNode("/layout/presets");
			if(presetsNode != null)
			{
				XmlNodeList fontNodes = presetsNode.SelectNodes("fonts/font");
				if(fontNodes != null)
				{
					foreach(XmlNode node in fontNodes)
					{
						if(node.Attributes != null)
						{
							string name;
							XmlHelper.ReadAttribute(out name, node.Attributes["name"]);
							// The name is stored before expansion so that Store can write the
							// placeholder back unchanged.
							_rawPresetFontNames.Add(name);

							// Example: fonts {Default} and Consolas leave the seven default names
							// followed by Consolas in _presetFontNames, while _rawPresetFontNames
							// holds just the two entries.
							switch(name)
							{
								case "{AllInstalled}":
									_presetFontNames.AddRange(allInstalledFontFamilyNames);
									break;
								case "{Default}":
									_presetFontNames.AddRange(defaultFontFamilyNames);
									break;
								default:
									_presetFontNames.Add(name);
									break;
							}
						}
					}
				}
			}

			// A missing or empty font list falls back to the defaults; _rawPresetFontNames then
			// stays empty, so Store writes no presets element.
			if(_presetFontNames.Count <= 0)
				_presetFontNames.AddRange(defaultFontFamilyNames);
			if(_presetFontSizes.Count <= 0)
				_presetFontSizes.AddRange(defaultFontSizes);
		}

		/// <summary>
		/// Builds a new document from the fields instead of editing the loaded one, so XML the
		/// loader ignored is not kept. Raw fields are written rather than the fallbacks of
		/// LayoutName and LayoutCategory. isProtected is written only when true, and group, url and
		/// description only when non-empty.
		/// </summary>
		public void Store()
		{
			XmlDocument doc = XmlHelper.CreateDocument(Encoding.UTF8);

			XmlElement layoutNode = doc.CreateElement("layout");
			doc.AppendChild(layoutNode);

			XmlAttribute attribute;

			if(_isProtected)
			{
				attribute = doc.CreateAttribute("isProtected");
				attribute.InnerText = _isProtected.ToString(CultureInfo.InvariantCulture);
				layoutNode.Attributes.Append(attribute);
			}
			attribute = doc.CreateAttribute("id");
			attribute.InnerText = _id.ToString(CultureInfo.InvariantCulture);
			layoutNode.Attributes.Append(attribute);
			attribute = doc.CreateAttribute("featurePriority");
			attribute.InnerText = _featurePriority.ToString(CultureInfo.InvariantCulture);
			layoutNode.Attributes.Append(attribute);
			attribute = doc.CreateAttribute("name");
			attribute.InnerText = _layoutName;
			layoutNode.Attributes.Append(attribute);
			attribute = doc.CreateAttribute("category");
			attribute.InnerText = _layoutCategory;
			layoutNode.Attributes.Append(attribute);
			attribute = doc.CreateAttribute("hasSimpleMode");
			attribute.InnerText = _hasSimpleMode.ToString(CultureInfo.InvariantCulture);
			layoutNode.Attributes.Append(attribute);
			attribute = doc.CreateAttribute("hasHeader");
			attribute.InnerText = _hasHeader.ToString(CultureInfo.InvariantCulture);
			layoutNode.Attributes.Append(attribute);
			attribute = doc.CreateAttribute("guiColor");
			attribute.InnerText = _guiColorRaw;
			layoutNode.Attributes.Append(attribute);
			attribute = doc.CreateAttribute("guiColor");
			attribute.InnerText = _guiColorRaw;
			layoutNode.Attributes.Append(attribute);
			attribute = doc.CreateAttribute("minLic");
			// The license value is turned back into text by the same helper class that parsed it.
			attribute.InnerText = LayoutHeaderInformation.GetMinLic(_minLic);
			layoutNode.Attributes.Append(attribute);

			if(!string.IsNullOrEmpty(_layoutGroup))
			{
				attribute = doc.CreateAttribute("group");
				attribute.InnerText = _layoutGroup;
				layoutNode.Attributes.Append(attribute);
			}

			if(!string.IsNullOrEmpty(_layoutUrl))
			{
				attribute = doc.CreateAttribute("url");
				attribute.InnerText = _layoutUrl;
				layoutNode.Attributes.Append(attribute);
			}

			if(!string.IsNullOrEmpty(_layoutDescription))
			{
				XmlElement layoutDescriptionNode = doc.CreateElement("description");
				layoutNode.AppendChild(layoutDescriptionNode);
				layoutDescriptionNode.InnerText = _layoutDescription;
			}

			XmlElement categoriesXml = doc.CreateElement("categories");
			layoutNode.AppendChild(categoriesXml);

			// Each category fills its own element, so the categories keep their file order.
			foreach(LayoutConfigurationCategory category in _categories)
			{
				XmlElement categoryNode = doc.CreateElement("category");
				categoriesXml.AppendChild(categoryNode);
				category.Store(categoryNode);
			}

			// The raw names are written, so an {AllInstalled} entry is expanded again against the
			// fonts of whichever machine loads the file.
			if(_rawPresetFontNames.Count > 0)
			{
				XmlElement presets = doc.CreateElement("presets");
				layoutNode.AppendChild(presets);
				XmlElement fonts = doc.CreateElement("fonts");
				presets.AppendChild(fonts);
				foreach(string fontName in _rawPresetFontNames)
				{
					XmlElement font = doc.CreateElement("font");
					fonts.AppendChild(font);
					attribute = doc.CreateAttribute("name");
					attribute.InnerText = fontName;
					font.Attributes.Append(attribute);
				}
			}

			// The document is saved to a temporary file first, and the old file is replaced only
			// after that save has succeeded.
			string tempFilePath = configurationFilePath.FullName + ".tmp";
			doc.Save(tempFilePath);
			// The check uses a fresh ZlpFileInfo, so on a first save, with no file yet, the delete
			// is skipped.
			if(configurationFilePath.Exists)
				ZlpSafeFileOperations.SafeDeleteFile(configurationFilePath.FullName);
			ZlpIOHelper.MoveFile(tempFilePath, configurationFilePath.FullName);
		}

		/// <summary>
		/// Searches every visibility and returns the first item whose unique ID matches ignoring
		/// case, or null when none does; resolveLinks is passed on to the item collection.
		/// </summary>
		public LayoutConfigurationItem GetItemByUniqueID(string uniqueID, bool resolveLinks = false)
		{
			var items = GetAllItems(LayoutElementVisibility.All, resolveLinks).ToList();
			return items.Find(i => string.Compare(i.UniqueID, uniqueID, StringComparison.OrdinalIgnoreCase) == 0);
		}

		/// <summary>
		/// Visibility is a set of flags: a category is included when it shares at least one flag
		/// with the request. The result is a copy in file order.
		/// </summary>
		public IEnumerable<LayoutConfigurationCategory> GetCategories(LayoutElementVisibility visibility)
		{
			List<LayoutConfigurationCategory> categories = new List<LayoutConfigurationCategory>();
			foreach(LayoutConfigurationCategory category in _categories)
			{
				if((category.Visibility & visibility) != 0)
					categories.Add(category);
			}
			return categories.ToArray();
		}

		/// <summary>
		/// Stops at the first category whose groups report an item with a matching visibility.
		/// </summary>
		public bool HasItemsWithVisibility(LayoutElementVisibility visibility)
		{
			foreach(LayoutConfigurationCategory category in GetCategories(visibility))
			{
				if(category.HasItemsWithVisibility(visibility))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Categories are filtered first, then each category filters its own items by the same
		/// visibility; the result keeps category and group order.
		/// </summary>
		public IEnumerable<LayoutConfigurationItem> GetAllItems(LayoutElementVisibility visibility, bool resolveLinks)
		{
			List<LayoutConfigurationItem> ret = new List<LayoutConfigurationItem>();

			foreach(LayoutConfigurationCategory category in GetCategories(visibility))
			{
				LayoutConfigurationItem[] items = category.GetAllItems(visibility, resolveLinks);
				if(items != null && items.Length > 0)
					ret.AddRange(items);
			}
			return ret.ToArray();
		}

		public IList<LayoutConfigurationItem> GetAllRootItems(LayoutElementVisibility visibility, bool resolveLinks)
		{
			// A request that includes the Simple flag returns an empty list when the layout has no
			// simple mode, even if other flags are requested as well.
			if((visibility & LayoutElementVisibility.Simple) != 0 && !HasSimpleMode)
				return new List<LayoutConfigurationItem>();

			IEnumerable<LayoutConfigurationItem> allItems = GetAllItems(visibility, resolveLinks);
			List<LayoutConfigurationItem> rootItems = new List<LayoutConfigurationItem>();
			foreach(LayoutConfigurationItem item in allItems)
			{
				// Only items without a parent are kept.
				if(!item.HasParent)
					rootItems.Add(item);
			}

			return rootItems.ToArray();
		}

		/// <summary>
		/// Logical group names are compared ignoring case; items with no logical group never match,
		/// even when the requested group is empty.
		/// </summary>
		internal List<LayoutConfigurationItem> GetAllItemsWithLogicalGroup(string logicalGroup, LayoutElementVisibility visibility, bool resolveLinks)
		{
			IEnumerable<LayoutConfigurationItem> allItems = GetAllItems(visibility, resolveLinks);

			List<LayoutConfigurationItem> ret = new List<LayoutConfigurationItem>();
			foreach(LayoutConfigurationItem item in allItems)
			{
				if(!string.IsNullOrEmpty(item.LogicalGroup) && String.Compare(item.LogicalGroup, logicalGroup, StringComparison.OrdinalIgnoreCase) == 0)
					ret.Add(item);
			}
			return ret;
		}

		/// <summary>
		/// Compares lowercased unique IDs across all categories, without resolving links, and
		/// throws on the first repeat; for example, items 'Title' and 'title' in different
		/// categories make loading fail.
		/// </summary>
		private void checkForDuplicateLayoutConfigurationItems()
		{
			IEnumerable<LayoutConfigurationItem> items = GetAllItems(LayoutElementVisibility.All, false);
			if(items != null)
			{
				var allIds = new List<string>();
				foreach(LayoutConfigurationItem item in items)
				{
					if(allIds.Contains(item.UniqueID.ToLowerInvariant()))
						throw new Exception(string.Format(Resources.DuplicateLayoutElement, item.UniqueID));
					allIds.Add(item.UniqueID.ToLowerInvariant());
				}
			}
		}

		/// <summary>
		/// Takes the absolute value of a new GUID's hash code, giving a non-negative ID unrelated
		/// to the file content; Store writes it out.
		/// </summary>
		internal void GenerateNewID()
		{
			_id = Math.Abs(Guid.NewGuid().GetHashCode());
		}
	}
}
