/*
 * Reads a layout's configuration.xml from its meta folder into memory when constructed, and writes
 * part of it back with Store. Load builds the categories first and rejects duplicate item unique
 * IDs across all of them. It then reads the layout attributes, the description element and the
 * preset font list. Property getters add fallbacks over the raw fields, such as the folder name
 * for an empty name or the default category, while Store writes the raw fields. Item lookups
 * flatten every category's items on each call, so nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using Zeta.EnterpriseLibrary;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using Zeta.EnterpriseLibrary.Tools;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Layouts
{
	public class LayoutConfiguration
	{
		#region Fields
		private readonly Layout _layout;
		private bool _isProtected;
		private int _id;
		private string _layoutName;
		private string _layoutCategory;
		private string _layoutGroup;
		private string _layoutUrl;
		private string _layoutDescription;
		private int _logoImageWidth;
		private int _logoImageHeight;
		/// <summary>
		/// Filled only by Load, in document order; Categories hands out a copy each time, so
		/// callers cannot change this list.
		/// </summary>
		private readonly List<LayoutConfigurationCategory> _categories = new List<LayoutConfigurationCategory>();
		/// <summary>
		/// Font names as expanded by Load; never empty after Load, since an empty result falls back
		/// to the default list, and duplicates are kept when presets overlap.
		/// </summary>
		private readonly List<string> _presetFontNames = new List<string>();
		#endregion

		public LayoutConfiguration(Layout layout)
		{
			this._layout = layout;
			// Loading runs in the constructor, so the instance reflects the file as it was then;
			// later edits to the file on disk are not seen.
			this.Load();
		}

		public void Store()
		{
			XmlDocument doc = XmlHelper.CreateDocument();
			// Whitespace is preserved and the existing file is reloaded rather than rebuilt, so
			// categories, presets and anything else not touched below are written back as they
			// were.
			doc.PreserveWhitespace = true;
			XmlHelper.LoadXmlDocumentFromFile(doc, this.ConfigurationFilePath.FullName);

			XmlElement layoutElement = (XmlElement)doc.SelectSingleNode("/layout");
			XmlAttribute attr;

			// name
			layoutElement.Attributes.RemoveNamedItem("name");
			// Each attribute is removed and appended again, so rewritten attributes end up after
			// untouched ones; the raw field is written, not LayoutName, so an unset name stays
			// unset instead of becoming the folder name.
			attr = doc.CreateAttribute("name");
			attr.Value = this._layoutName;
			layoutElement.Attributes.Append(attr);

			// id
			if (this._id <= 0)
			{
				// An ID of zero or less gets a fresh one here, which also changes ID on this
				// instance before it is written.
				this.GenerateNewID();
			}

			layoutElement.Attributes.RemoveNamedItem("id");
			attr = doc.CreateAttribute("id");
			attr.Value = this._id.ToString();
			layoutElement.Attributes.Append(attr);

			// category
			layoutElement.Attributes.RemoveNamedItem("category");
			attr = doc.CreateAttribute("category");
			attr.Value = this._layoutCategory;
			layoutElement.Attributes.Append(attr);

			// group
			layoutElement.Attributes.RemoveNamedItem("group");
			attr = doc.CreateAttribute("group");
			attr.Value = this._layoutGroup;
			layoutElement.Attributes.Append(attr);

			// url
			layoutElement.Attributes.RemoveNamedItem("url");
			attr = doc.CreateAttribute("url");
			attr.Value = this._layoutUrl;
			layoutElement.Attributes.Append(attr);

			// isProtected
			layoutElement.Attributes.RemoveNamedItem("isProtected");
			attr = doc.CreateAttribute("isProtected");
			attr.Value = this._isProtected.ToString();
			layoutElement.Attributes.Append(attr);

			// description
			XmlElement descriptionElement = (XmlElement)layoutElement.SelectSingleNode("description");
			if (descriptionElement != null)
			{
				// The description is recreated rather than edited, so it moves to the end of the
				// layout element's children.
				layoutElement.RemoveChild(descriptionElement);
			}
			descriptionElement = doc.CreateElement("description");
			layoutElement.AppendChild(descriptionElement);
			descriptionElement.InnerText = this._layoutDescription;

			// Done.
			doc.Save(this.ConfigurationFilePath.FullName);
		}

		public LayoutConfigurationItem GetItemByUniqueID(string uniqueID)
		{
			// Matches ignoring case, in line with the case-insensitive duplicate check in Load;
			// returns null when no item matches, and flattens all categories on every call.
			var allItems = new List<LayoutConfigurationItem>(this.AllItems);

			return allItems.Find(
				delegate(LayoutConfigurationItem i)
				{
					if (String.Compare(i.UniqueID, uniqueID, true) == 0)
					{
						return true;
					}

					return false;
				});
		}
		#region Properties
		public Layout Layout
		{
			get
			{ 
				return this._layout;
			}
		}

		public FileInfo ConfigurationFilePath
		{
			get
			{
				// A new FileInfo is built on each access, so its state reflects the disk at that
				// moment.
				string filePath = PathHelper.Combine(this._layout.MetaFolderPath.FullName, "configuration.xml");
				var file = new FileInfo(filePath);
				return file;
			}
		}

		public LayoutConfigurationCategory[] Categories
		{
			get
			{
				return this._categories.ToArray();
			}
		}

		public string LayoutName
		{
			get
			{
				if (String.IsNullOrEmpty(this._layoutName))
				{
					// Example: a null or empty stored name in a layout folder named 'Blue' yields
					// 'Blue'.
					return this.LayoutFolderName;
				}

				return this._layoutName;
			}
			set
			{
				this._layoutName = value;
			}
		}

		public string LayoutCategory
		{
			get
			{
				if (String.IsNullOrEmpty(this._layoutCategory))
				{
					return DefaultLayoutCategory;
				}

				return this._layoutCategory;
			}
			set
			{
				this._layoutCategory = value;
			}
		}

		public string LayoutGroup
		{
			get
			{
				return this._layoutGroup;
			}
			set
			{
				this._layoutGroup = value;
			}
		}

		public string LayoutUrl
		{
			get
			{
				return this._layoutUrl;
			}
			set
			{
				this._layoutUrl = value;
			}
		}

		public string LayoutUrlIntelli
		{
			get
			{
				// Null, empty or whitespace-only URLs yield null.
				if (String.IsNullOrEmpty(this._layoutUrl) || this._layoutUrl.Trim().Length <= 0)
				{
					return null;
				}

				string url = this._layoutUrl;
				// AdjustProtocol may rewrite the copy; the rewritten copy is used only when it
				// returns true, otherwise the stored text is returned unchanged.
				if (Webbing.WebHelper.AdjustProtocol(ref url))
				{
					return url;
				}

				return this._layoutUrl;
			}
		}

		public static string DefaultLayoutCategory
		{
			get
			{
				return Resources.SR_LayoutConfiguration_DefaultLayoutCategory_Layouts;
			}
		}

		public string LayoutFolderName
		{
			get
			{
				return this._layout.BaseFolderPath.Name;
			}
		}

		public string LayoutDescription
		{
			get
			{
				return this._layoutDescription;
			}
			set
			{
				this._layoutDescription = value;
			}
		}

		public bool IsProtected
		{
			get
			{
				// The stored flag is ignored on a manufacturer installation, where this returns
				// false.
				return this._isProtected && !RuntimeBase.Code.AppHost.Host.Current.IsManufacturerInstallation;
			}
			internal set
			{
				this._isProtected = value;
			}
		}

		public Image PreviewImage
		{
			get
			{
				FileInfo file = this.PreviewImageFilePath;
				if (file.Exists)
				{
					return ImageHelper.LoadImage(file);
				}

				// Without preview-image.png beside configuration.xml, a built-in placeholder image
				// is returned instead.
				return Resources.Img_NoLayoutPreviewImage;
			}
		}

		public FileInfo PreviewImageFilePath
		{
			get
			{
				// Same folder as configuration.xml, that is the layout's meta folder.
				var file = new FileInfo(PathHelper.Combine(this.ConfigurationFilePath.DirectoryName, "preview-image.png"));
				return file;
			}
		}

		public FileInfo PreviewRawFilePath
		{
			get
			{
				string filePath = PathHelper.Combine(this._layout.MetaFolderPath.FullName, "preview.html");
				var file = new FileInfo(filePath);
				return file;
			}
		}

		public int LogoImageWidth
		{
			get
			{
				return this._logoImageWidth;
			}
		}

		public int LogoImageHeight
		{
			get
			{
				return this._logoImageHeight;
			}
		}

		public LayoutConfigurationItem[] AllItems
		{
			get
			{
				// Get a list of all layout items.
				List<LayoutConfigurationItem> items = new List<LayoutConfigurationItem>();

				// Iterate the categories.
				foreach (LayoutConfigurationCategory category in this.Categories)
				{
					// Get all of the items in the category.
					var categoryItems = category.AllItems;
					// Categories with a null or empty item array are skipped; the items keep
					// category order.
					if (categoryItems != null && categoryItems.Length > 0)
					{
						// Add the items to the list of all items.
						items.AddRange(categoryItems);
					}
				}

				// Done.
				return items.ToArray();
			}
		}

		public string[] PresetFontNames
		{
			get
			{
				return this._presetFontNames.ToArray();
			}
		}
		#endregion

		#region Methods
		private void Load()
		{
			XmlDocument doc = XmlHelper.LoadXmlDocumentFromFile(this.ConfigurationFilePath.FullName);
			this._categories.Clear();

			// Load the layout configuration categories.
			XmlNodeList nodes = doc.SelectNodes("/layout/categories/category");
			if (nodes != null)
			{
				// Each category parses its own node; the duplicate check after this loop reads
				// them through AllItems, so it must come after all of them are added.
				foreach (XmlNode node in nodes)
				{
					// Create a new layout configuration category.
					var category = new LayoutConfigurationCategory(this);

					// Load the category.
					category.Load(node);

					// Add the category to the list of categories.
					this._categories.Add(category);
				}
			}

			// Check for duplicate layout configuration items.
			// UniqueIDs need to be always unique, else nobody knows what happens.
			this.CheckForDuplicateLayoutConfigurationItems();

			// Get the layout information.
			XmlNode layoutNode = doc.SelectSingleNode("/layout");
			// Layout attributes are read only after the duplicate check, so a duplicate ID aborts
			// construction before any of them are set.
			if (layoutNode != null)
			{
				XmlHelper.ReadAttribute(out this._isProtected, layoutNode.Attributes["isProtected"]);
				XmlHelper.ReadAttribute(out this._id, layoutNode.Attributes["id"]);
				XmlHelper.ReadAttribute(out this._layoutName, layoutNode.Attributes["name"]);
				XmlHelper.ReadAttribute(out this._layoutCategory, layoutNode.Attributes["category"]);
				XmlHelper.ReadAttribute(out this._layoutGroup, layoutNode.Attributes["group"]);
				XmlHelper.ReadAttribute(out this._layoutUrl, layoutNode.Attributes["url"]);
				XmlHelper.ReadAttribute(out this._logoImageWidth, layoutNode.Attributes["logoImageWidth"]);
				XmlHelper.ReadAttribute(out this._logoImageHeight, layoutNode.Attributes["logoImageHeight"]);

				XmlNode descriptionNode = layoutNode.SelectSingleNode("description");
				// Without a description element the field stays null.
				if (descriptionNode != null)
				{
					this._layoutDescription = descriptionNode.InnerText;
				}
			}

			// Get the layout presets.
			this._presetFontNames.Clear();
			XmlNode presetsNode = doc.SelectSingleNode("/layout/presets");
			if (presetsNode != null)
			{
				XmlNodeList fontNodes = presetsNode.SelectNodes("fonts/font");
				if (fontNodes != null)
				{
					foreach (XmlNode fontNode in fontNodes)
					{
						string name;
						XmlHelper.ReadAttribute(out name, fontNode.Attributes["name"]);

						// Example: presets listing '{Default}' and 'Foo' give the seven default
						// names followed by 'Foo'; '{AllInstalled}' expands to every installed
						// family that has a regular style.
						switch (name)
						{
							case FontPresetValues.AllInstalled:
								this._presetFontNames.AddRange(allInstalledFontFamilyNames);
								break;
							case FontPresetValues.Default:
								this._presetFontNames.AddRange(defaultFontFamilyNames);
								break;
							default:
								this._presetFontNames.Add(name);
								break;
						}
					}
				}
			}
			// No presets node, no font nodes, or font nodes yielding nothing all fall back to the
			// default list.
			if (this._presetFontNames.Count <= 0)
			{
				this._presetFontNames.AddRange(defaultFontFamilyNames);
			}
		}

		private void CheckForDuplicateLayoutConfigurationItems()
		{
			LayoutConfigurationItem[] allItems = this.AllItems;

			if (allItems != null)
			{
				List<string> uniqueIDs = new List<string>();

				foreach (LayoutConfigurationItem item in allItems)
				{
					// IDs are compared lowercased with the invariant culture, so 'Header' and
					// 'header' count as duplicates and throw, which aborts the constructor.
					if (uniqueIDs.Contains(item.UniqueID.ToLowerInvariant()))
					{
						throw new Exception(string.Format("Duplicate layout configuration item with unique ID '{0}'.", item.UniqueID));
					}

					uniqueIDs.Add(item.UniqueID.ToLowerInvariant());
				}
			}
		}

		internal void GenerateNewID()
		{
			// Produces a non-negative value from the hash of a new GUID; Store calls this when the
			// stored ID is zero or less.
			this._id = Math.Abs(Guid.NewGuid().GetHashCode());
		}
		#endregion

		#region Statics
		private static IEnumerable<string> allInstalledFontFamilyNames
		{
			get
			{
				// Create a result list.
				var result = new List<string>();

				// Load all fonts familys installed.
				using (var fonts = new InstalledFontCollection())
				{
					// Enumerated afresh on each access; families without a regular style are left
					// out and the rest are sorted.
					foreach (var fontFamily in fonts.Families)
					{
						// Include only usable fonts.
						if (fontFamily.IsStyleAvailable(FontStyle.Regular))
						{
							result.Add(fontFamily.Name);
						}
					}

					// Sort the font family names.
					result.Sort();

					// Return a result list containing all font family names installed.
					return result.ToArray();
				}
			}
		}
		private static IEnumerable<string> defaultFontFamilyNames
		{
			get
			{
				// Create a result list.
				var result = new List<string>() { "Arial", "Times", "Verdana", "Georgia", "Courier New", "Comics Sans MS", "Tahoma" };

				// Return a result list containing all font family names.
				return result.ToArray();
			}
		}
		#endregion
		#region Nested type: FontPresetValues
		/// <summary>
		/// Tokens recognised in a preset font's name attribute; any other value is taken as a
		/// literal family name.
		/// </summary>
		public static class FontPresetValues
		{
			public const string AllInstalled = "{AllInstalled}";
			public const string Default = "{Default}";
		}
		#endregion

		#region Properties
		public int ID
		{
			get
			{ 
				return this._id;
			}
		}
		#endregion
	}
}
