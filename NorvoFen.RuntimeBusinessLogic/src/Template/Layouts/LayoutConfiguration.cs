/*
 * Loads a layout's settings from the configuration.xml file in its meta folder, exposes them as
 * properties, and writes them back to the same file. The constructor reads the file at once.
 * Category elements are loaded first and checked for duplicate item IDs before the root
 * attributes, description and preset fonts are read. Preset font entries are kept twice: raw, so
 * Store can write the original tokens back, and expanded into concrete family names for callers.
 * Store rebuilds the whole document from the current field values and replaces the file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Text;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBase.AppHost;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
	public class LayoutConfiguration
	{
		#region Members
		private readonly Layout _layout;
		private readonly List<LayoutConfigurationCategory> _categories = new List<LayoutConfigurationCategory>();
		private readonly bool _isManufacturerInstallation;
		private bool _isProtected;
		private Int32 _id;
		private String _layoutName;
		private Int32 _featurePriority;
		private Boolean _supportsTheming;
		private String _defaultTheme;
		private String _layoutCategory;
		private String _layoutGroup;
		private String _layoutUrl;
		private String _layoutDescription;
		/// <summary>
		/// Preset font entries exactly as written in the file, placeholders included; Store writes
		/// these back, so a placeholder such as "{Default}" survives a save and reload instead of
		/// being frozen into a concrete list.
		/// </summary>
		private readonly List<String> _rawPresetFontNames = new List<String>();
		/// <summary>
		/// Expanded font list behind PresetFontNames: placeholders are replaced by real family
		/// names, and load leaves it with at least the default names.
		/// </summary>
		private readonly List<String> _presetFontNames = new List<String>();
		#endregion

		#region Constructor
		public LayoutConfiguration(Layout layout, Boolean isManufacturerInstallation)
		{
			_layout = layout;
			_isManufacturerInstallation = isManufacturerInstallation;
			// Reading happens inside the constructor, so a duplicate item ID, or any error raised
			// while loading the XML, surfaces from the constructor itself.
			load();
		}

		private void load()
		{
			XmlDocument layoutXmlDocument = XmlHelper.LoadXmlDocumentFromFile(configurationFilePath.FullName);

			#region Load categories
			// Emptied first so that repeated loads do not stack categories.
			_categories.Clear();
			XmlNodeList categoryNodes = layoutXmlDocument.SelectNodes("/layout/categories/category");
			LayoutConfigurationCategory layoutConfigurationCategory;
			if (categoryNodes != null)
				foreach (XmlNode categoryNode in categoryNodes)
				{
					// Each category gets this instance as its owner and the manufacturer flag,
					// then reads its own element.
					layoutConfigurationCategory = new LayoutConfigurationCategory(this, _isManufacturerInstallation);
					layoutConfigurationCategory.Load(categoryNode);
					_categories.Add(layoutConfigurationCategory);
				}

			// Has to run after the categories are filled, because it walks AllItems, which reads
			// _categories; it throws on the first repeated ID and stops the load.
			checkForDuplicateLayoutConfigurationItems();
			#endregion

			String rawPresetFontName;
			{// Load layout basic
				// Basic attributes sit on the root element; if that element is missing, the fields
				// keep their default values.
				XmlNode layoutNode = layoutXmlDocument.SelectSingleNode("/layout");
				if (layoutNode != null)
				{
					XmlHelper.ReadAttribute(out _isProtected, layoutNode.Attributes["isProtected"]);
					XmlHelper.ReadAttribute(out _id, layoutNode.Attributes["id"]);
					XmlHelper.ReadAttribute(out _featurePriority, layoutNode.Attributes["featurePriority"]);
					XmlHelper.ReadAttribute(out _supportsTheming, layoutNode.Attributes["supportsTheming"]);
					XmlHelper.ReadAttribute(out _defaultTheme, layoutNode.Attributes["defaultTheme"]);
					XmlHelper.ReadAttribute(out _layoutName, layoutNode.Attributes["name"]);
					XmlHelper.ReadAttribute(out _layoutCategory, layoutNode.Attributes["category"]);
					XmlHelper.ReadAttribute(out _layoutGroup, layoutNode.Attributes["group"]);
					XmlHelper.ReadAttribute(out _layoutUrl, layoutNode.Attributes["url"]);
					XmlNode descriptionNode = layoutNode.SelectSingleNode("description");
					// The description comes from the child element's text and is left unchanged
					// when that element is absent.
					if (descriptionNode != null) _layoutDescription = descriptionNode.InnerText;
				}

				_presetFontNames.Clear();
				XmlNode presetNode = layoutXmlDocument.SelectSingleNode("/layout/presets");
				if (presetNode != null)
				{
					XmlNodeList presetFonts = presetNode.SelectNodes("fonts/font");
					if (presetFonts != null)
					{
						foreach (XmlNode presetFont in presetFonts)
						{
							XmlHelper.ReadAttribute(out rawPresetFontName, presetFont.Attributes["name"]);
							_rawPresetFontNames.Add(rawPresetFontName);
							// Two tokens are expanded and any other name is taken literally. For
							// example, the entries "Arial" and "{Default}" give the raw list
							// [Arial, {Default}] and an expanded list of Arial followed by the
							// seven default names.
							switch (rawPresetFontName)
							{
								case "{AllInstalled}":
									_presetFontNames.AddRange(allInstalledFontFamilyNames);
									break;
								case "{Default}":
									_presetFontNames.AddRange(defaultFontFamilyNames);
									break;
								default:
									_presetFontNames.Add(rawPresetFontName);
									break;
							}
						}
					}
				}
				// When no presets are configured, or the tokens expanded to nothing, callers still
				// get the default fonts.
				if (_presetFontNames.Count <= 0)
					_presetFontNames.AddRange(defaultFontFamilyNames);
			}
		}

		public void Store()
		{
			XmlDocument doc = XmlHelper.CreateDocument(Encoding.UTF8);

			#region Store basic layout information
			XmlElement layoutNode = doc.CreateElement("layout");
			doc.AppendChild(layoutNode);

			XmlAttribute attribute = doc.CreateAttribute("isProtected");
			attribute.InnerText = _isProtected.ToString();
			layoutNode.Attributes.Append(attribute);

			attribute = doc.CreateAttribute("id");
			attribute.InnerText = _id.ToString();
			layoutNode.Attributes.Append(attribute);

			attribute = doc.CreateAttribute("featurePriority");
			attribute.InnerText = _featurePriority.ToString();
			layoutNode.Attributes.Append(attribute);

			attribute = doc.CreateAttribute("supportsTheming");
			attribute.InnerText = _supportsTheming.ToString();
			layoutNode.Attributes.Append(attribute);

			attribute = doc.CreateAttribute("defaultTheme");
			attribute.InnerText = _defaultTheme;
			layoutNode.Attributes.Append(attribute);

			attribute = doc.CreateAttribute("name");
			attribute.InnerText = _layoutName;
			layoutNode.Attributes.Append(attribute);

			attribute = doc.CreateAttribute("category");
			attribute.InnerText = _layoutCategory;
			layoutNode.Attributes.Append(attribute);

			attribute = doc.CreateAttribute("group");
			attribute.InnerText = _layoutGroup;
			layoutNode.Attributes.Append(attribute);

			attribute = doc.CreateAttribute("url");
			attribute.InnerText = _layoutUrl;
			layoutNode.Attributes.Append(attribute);

			// The description element is written only when it has text, so an empty description
			// and a missing one read back the same way.
			if (!String.IsNullOrEmpty(_layoutDescription))
			{
				XmlElement descriptionNode = doc.CreateElement("description");
				layoutNode.AppendChild(descriptionNode);
				descriptionNode.InnerText = _layoutDescription;
			}
			#endregion

			#region Store categories
			// The categories element is written even when there are no categories; each category
			// fills its own child element.
			XmlElement categoriesElement = doc.CreateElement("categories");
			layoutNode.AppendChild(categoriesElement);
			XmlElement categoryElement;
			foreach (LayoutConfigurationCategory category in _categories)
			{
				categoryElement = doc.CreateElement("category");
				categoriesElement.AppendChild(categoryElement);
				category.Store(categoryElement);
			}
			#endregion

			#region Store presets
			// Presets are written from the raw list, not the expanded one, so the file keeps its
			// placeholders; with no raw entries the presets element is left out.
			if (_rawPresetFontNames.Count > 0)
			{
				XmlElement presetElement = doc.CreateElement("presets");
				layoutNode.AppendChild(presetElement);
				XmlElement presetFonts = doc.CreateElement("fonts");
				presetElement.AppendChild(presetFonts);
				XmlElement presetFont;
				foreach (String rawPresetFontName in _rawPresetFontNames.ToArray())
				{
					presetFont = doc.CreateElement("font");
					presetFonts.AppendChild(presetFont);
					attribute = doc.CreateAttribute("name");
					attribute.InnerText = rawPresetFontName;
					presetFont.Attributes.Append(attribute);
				}
			}
			#endregion

			// Any existing file is removed before Save writes the new document to the same path.
			if (configurationFilePath.Exists)
				configurationFilePath.Delete();
			doc.Save(configurationFilePath.FullName);
		}

		public LayoutConfigurationItem GetItemByUniqueID(String uniqueID)
		{
			List<LayoutConfigurationItem> allItems = new List<LayoutConfigurationItem>(AllItems);
			// The match ignores case; List.Find returns null when no item has the ID.
			return allItems.Find(delegate(LayoutConfigurationItem i) { return String.Compare(i.UniqueID, uniqueID, true) == 0; });
		}
		#endregion

		#region Properties
		public Layout Layout
		{
			get { return _layout; }
		}

		private FileInfo configurationFilePath
		{
			// Built fresh on each access from the layout's meta folder.
			get { return new FileInfo(PathHelper.Combine(_layout.MetaFolderPath.FullName, "configuration.xml")); }
		}

		public IEnumerable<LayoutConfigurationCategory> Categories
		{
			// Returns a copy, so callers cannot change the internal list.
			get { return _categories.ToArray(); }
		}

		public String LayoutName
		{
			// An empty or missing name falls back to the layout's base folder name.
			get { return string.IsNullOrEmpty(_layoutName) ? LayoutFolderName : _layoutName; }
			set { _layoutName = value; }
		}

		public Int32 FeaturePriority
		{
			get { return _featurePriority; }
		}

		public Boolean SupportsTheming
		{
			get { return _supportsTheming; }
			internal set { _supportsTheming = value; }
		}

		public String DefaultThemeName
		{
			get { return _defaultTheme; }
			internal set { _defaultTheme = value; }
		}

		public String LayoutCategory
		{
			// An empty category falls back to the localized default category from the resources.
			get { return string.IsNullOrEmpty(_layoutCategory) ? DefaultLayoutCategory : _layoutCategory; }
			set { _layoutCategory = value; }
		}

		public String LayoutGroup
		{
			get { return _layoutGroup; }
			set { _layoutGroup = value; }
		}

		public String LayoutUrl
		{
			get { return _layoutUrl; }
			set { _layoutUrl = value; }
		}

		private static String DefaultLayoutCategory
		{
			get { return Resources.SR_LayoutConfiguration_DefaultLayoutCategory_Layouts; }
		}

		public String LayoutFolderName
		{
			get { return _layout.BaseFolderPath.Name; }
		}

		public String LayoutDescription
		{
			get { return _layoutDescription; }
			set { _layoutDescription = value; }
		}

		public Boolean IsProtected
		{
			// The stored flag only counts when the host is not a manufacturer installation; this
			// reads the host, not the flag passed to the constructor.
			get { return _isProtected && !_layout.Host.IsManufacturerInstallation; }
			internal set { _isProtected = value; }
		}

		public Image PreviewImage
		{
			get
			{
				FileInfo previewImageFilePath = PreviewImageFilePath;
				// A missing file yields the bundled placeholder image rather than null.
				if (previewImageFilePath.Exists)
					return ImageHelper.LoadImage(previewImageFilePath);
				return Resources.Img_NoLayoutPreviewImage;
			}
		}

		public FileInfo PreviewImageFilePath
		{
			get
			{
				// The preview image lies in the same directory as the configuration file
				FileInfo configurationFile = new FileInfo(PathHelper.Combine(configurationFilePath.DirectoryName, @"preview-image.png"));
				return configurationFile;
			}
		}

		public FileInfo PreviewRawFilePath
		{
			get { return new FileInfo(PathHelper.Combine(_layout.MetaFolderPath.FullName, "preview.html")); }
		}

		public IEnumerable<LayoutConfigurationItem> AllItems
		{
			get
			{
				List<LayoutConfigurationItem> result = new List<LayoutConfigurationItem>();
				LayoutConfigurationItem[] allItems;
				// Flattens items in category order; categories whose item array is null or empty
				// add nothing.
				foreach (LayoutConfigurationCategory category in Categories)
				{
					allItems = category.AllItems;
					if (allItems != null && allItems.Length > 0)
						result.AddRange(allItems);
				}
				return result.ToArray();
			}
		}

		public String[] PresetFontNames
		{
			get { return _presetFontNames.ToArray(); }
		}

		private void checkForDuplicateLayoutConfigurationItems()
		{
			IEnumerable<LayoutConfigurationItem> allItems = AllItems;
			if (allItems != null)
			{
				List<String> uniqueIDs = new List<string>();
				foreach (LayoutConfigurationItem configurationItem in allItems)
				{
					// IDs are compared in lowercase, so IDs that differ only by case count as
					// duplicates, in line with the case-insensitive lookup in GetItemByUniqueID.
					if (uniqueIDs.Contains(configurationItem.UniqueID.ToLowerInvariant()))
					{
						throw new Exception(String.Format(Resources.LayoutConfiguration_CheckForDuplicateLayoutConfigurationItems_Duplicate_layout_configuration_item_with_unique_ID___0___, configurationItem.UniqueID));
					}
					uniqueIDs.Add(configurationItem.UniqueID.ToLowerInvariant());
				}
			}
		}
		#endregion

		#region Internal implementations
		internal void GenerateNewID()
		{
			// The new ID is the absolute value of a fresh Guid's hash code.
			_id = Math.Abs(Guid.NewGuid().GetHashCode());
		}
		#endregion

		#region Helper properties
		private static IEnumerable<String> allInstalledFontFamilyNames
		{
			get
			{
				List<String> result = new List<String>();
				using (InstalledFontCollection fontCollection = new InstalledFontCollection())
				{
					foreach (FontFamily installedFontFamily in fontCollection.Families)
					{
						// Only families that offer a regular style are listed, and the names are
						// returned sorted alphabetically.
						if (installedFontFamily.IsStyleAvailable(FontStyle.Regular))
						{
							result.Add(installedFontFamily.Name);
						}
					}
					result.Sort();
					return result.ToArray();
				}
			}
		}

		private static IEnumerable<String> defaultFontFamilyNames
		{
			get
			{
				// A fixed list of seven family names, used for the "{Default}" token and as the
				// fallback.
				List<String> result = new List<string>(new [] { "Arial", "Times", "Verdana", "Georgia", "Courier New", "Comics Sans MS", "Tahoma" });
				return result.ToArray();
			}
		}

		public Int32 ID
		{
			get { return _id; }
		}
		#endregion
	}
}
