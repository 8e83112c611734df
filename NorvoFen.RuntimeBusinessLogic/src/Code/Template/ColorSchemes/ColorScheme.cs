/*
 * Models a color scheme stored as a folder holding a color-scheme.xml file, with a configuration
 * element for name, category, protection flag and description, and a colors element read and
 * written by ColorSchemeColorCollection. The constructor loads that file at once when the folder
 * and file exist, so a scheme built with a null folder starts empty and lives in memory only.
 * Store writes the file back, first choosing and creating a folder if none is set. Delete and the
 * named Clone change the disk and then clear the shared ColorSchemeManager cache. Both clone paths
 * copy colors with Clone, so a copy's colors are separate objects.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Ralvenor.EnterpriseLibrary;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.EnterpriseLibrary.Common.Data.XmlCellQuerier;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.ColorSchemes
{
	public class ColorScheme : ICloneable
	{
		#region [ Fields ]

		private DirectoryInfo _baseFolderPath;
		private bool _isProtected;
		private string _name;
		private string _description;
		private string _categoryName;
		private readonly ColorSchemeColorCollection _colors;

		#endregion

		#region [ Construction ]

		/// <summary>
		/// The collection must exist before Load, because Load fills it from the colors node.
		/// </summary>
		public ColorScheme(DirectoryInfo baseFolderPath)
		{
			_baseFolderPath = baseFolderPath;

			_colors = new ColorSchemeColorCollection(this);
			Load();
		}

		#endregion

		#region [ Public Methods ]

		/// <summary>
		/// Deletes the color scheme.
		/// </summary>
		public void Delete()
		{
			if (_baseFolderPath != null)
			{
				// Removes the folder recursively with everything in it; a scheme without a folder
				// only clears the cache.
				_baseFolderPath.Delete(true);
			}

			Host.Current.ColorSchemeManager.ClearCache();
		}

		/// <summary>
		/// Takes over the source's folder reference, texts and protection flag; the existing colors
		/// are dropped and replaced by clones of the source's colors.
		/// </summary>
		public void CopyFrom(ColorScheme source)
		{
			_baseFolderPath = source._baseFolderPath;
			_categoryName = source._categoryName;
			_description = source._description;
			_name = source._name;
			_isProtected = source._isProtected;

			_colors.Clear();
			foreach (ColorSchemeColor color in source._colors)
			{
				_colors.Add((ColorSchemeColor)color.Clone());
			}
		}

		/// <summary>
		/// Clones the specified new name.
		/// </summary>
		/// <param name="newName">The new name.</param>
		/// <param name="newCategory">The new category.</param>
		/// <param name="newDescription">The new description.</param>
		public ColorScheme Clone(string newName, string newCategory, string newDescription)
		{
			// The copy gets a new folder named by a GUID in 32-digit "N" form under the color
			// schemes folder, so it does not reuse the source folder name.
			DirectoryInfo newFolderPath = new DirectoryInfo(PathHelper.Combine(Host.Current.ColorSchemesFolder.FullName, Guid.NewGuid().ToString("N")));
			Layout.CopyFolderContent(this.BaseFolderPath, newFolderPath);

			// The constructor loads the copied XML, so the protection flag comes from the source
			// file; only name, category and description are set afterwards, and the in-memory
			// colors replace the loaded ones, carrying unsaved color edits into the copy.
			ColorScheme newColorScheme = new ColorScheme(newFolderPath)
				{
					Name = newName,
					CategoryName = newCategory,
					Description = newDescription,
				};
			newColorScheme._colors.Clear();
			foreach (ColorSchemeColor color in this._colors)
			{
				newColorScheme._colors.Add((ColorSchemeColor)color.Clone());
			}

			// Overwrites the copied color-scheme.xml with the new texts and colors.
			newColorScheme.Store();
			Host.Current.ColorSchemeManager.ClearCache();
			return newColorScheme;
		}

		#endregion

		#region [ Properties ]

		public DirectoryInfo BaseFolderPath
		{
			get
			{
				return _baseFolderPath;
			}
			set
			{
				_baseFolderPath = value;
			}
		}

		public FileInfo ConfigurationFilePath
		{
			get
			{
				// Dereferences the folder, so it fails when none is set; Load and Store only reach
				// it once the folder is known to be set.
				return new FileInfo(PathHelper.Combine(_baseFolderPath.FullName, "color-scheme.xml"));
			}
		}

		public string FolderName
		{
			get
			{
				if (_baseFolderPath == null)
				{
					return null;
				}
				else
				{
					return _baseFolderPath.Name;
				}
			}
		}

		public bool IsProtected
		{
			get
			{
				return _isProtected;
			}
			internal set
			{
				_isProtected = value;
			}
		}

		public string Name
		{
			get
			{
				// Falls back to the folder name, so an unnamed scheme in folder "abc" reports
				// "abc"; with no folder either, the result is null.
				if (String.IsNullOrEmpty(_name))
				{
					return this.FolderName;
				}
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public string Description
		{
			get
			{
				// Null or empty is returned unchanged; otherwise surrounding whitespace from the
				// XML inner text is trimmed on read, while the field keeps it.
				if (String.IsNullOrEmpty(_description))
				{
					return _description;
				}
				return _description.Trim();
			}
			set
			{
				_description = value;
			}
		}

		public string CategoryName
		{
			get
			{
				// The fallback applies only on read; Store writes the raw field, not this default.
				if (String.IsNullOrEmpty(_categoryName))
				{
					return DefaultCategoryName;
				}
				return _categoryName;
			}
			set
			{
				_categoryName = value;
			}
		}

		/// <summary>
		/// Gets the default name of the category.
		/// </summary>
		/// <value>The default name of the category.</value>
		public static string DefaultCategoryName
		{
			get
			{
				return Resources.SR_ColorScheme_DefaultCategoryName;
			}
		}

		public ColorSchemeColorCollection Colors
		{
			get
			{
				return _colors;
			}
		}

		#endregion

		#region [ Private ]

		private void Load()
		{
			// Without a folder or configuration file the scheme keeps its initial field values and
			// an empty color collection.
			if (_baseFolderPath != null && ConfigurationFilePath.Exists)
			{
				XmlDocument doc = XmlHelper.LoadXmlDocumentFromFile(ConfigurationFilePath.FullName);
				XmlNode configNode = doc.SelectSingleNode("/scheme/configuration");
				// A missing configuration element leaves texts and protection flag unset, but the
				// colors are still read.
				if (configNode != null)
				{
					XmlHelper.ReadAttribute(out _isProtected, configNode.Attributes["isProtected"]);
					XmlHelper.ReadAttribute(out _name, configNode.Attributes["name"]);
					XmlHelper.ReadAttribute(out _categoryName, configNode.Attributes["categoryName"]);
					XmlNode descNode = configNode.SelectSingleNode("description");
					if (descNode != null)
					{
						_description = descNode.InnerText;
					}
				}

				XmlNode colorsNode = doc.SelectSingleNode("/scheme/colors");
				_colors.Load(colorsNode);
			}
		}

		public void Store()
		{
			XmlDocument doc = XmlHelper.CreateDocument(Encoding.UTF8);

			XmlElement schemeElem = doc.CreateElement("scheme");
			doc.AppendChild(schemeElem);

			XmlElement configurationElem = doc.CreateElement("configuration");
			schemeElem.AppendChild(configurationElem);

			XmlAttribute attribute = doc.CreateAttribute("name");
			attribute.Value = _name;
			configurationElem.Attributes.Append(attribute);

			attribute = doc.CreateAttribute("categoryName");
			attribute.Value = _categoryName;
			configurationElem.Attributes.Append(attribute);

			attribute = doc.CreateAttribute("isProtected");
			attribute.Value = _isProtected.ToString();
			configurationElem.Attributes.Append(attribute);

			XmlElement descriptionElem = doc.CreateElement("description");
			configurationElem.AppendChild(descriptionElem);
			descriptionElem.InnerText = _description;

			XmlElement colorsElem = doc.CreateElement("colors");
			schemeElem.AppendChild(colorsElem);
			_colors.Store(colorsElem);

			// The folder is resolved and created just before saving, so a scheme made with a null
			// folder gets one on its first Store.
			EnsureBaseFolderPathPresent();
			doc.Save(this.ConfigurationFilePath.FullName);
		}

		private void EnsureBaseFolderPathPresent()
		{
			if (_baseFolderPath == null)
			{
				string folderName;
				// An unnamed scheme gets a GUID folder name; a named one gets a name derived by
				// MakeValidObjectID.
				if (String.IsNullOrEmpty(_name))
				{
					folderName = Guid.NewGuid().ToString("N");
				}
				else
				{
					folderName = ProducerStringHelper.MakeValidObjectID(_name);
				}

				string folderPath = PathHelper.Combine(Host.Current.ColorSchemesFolder.FullName, folderName);
				// If that folder already exists, a GUID name is used instead, so the new scheme
				// does not write into another scheme's folder.
				if (Directory.Exists(folderPath))
				{
					folderPath = PathHelper.Combine(Host.Current.ColorSchemesFolder.FullName, Guid.NewGuid().ToString("N"));
				}

				_baseFolderPath = new DirectoryInfo(folderPath);
			}

			if (!_baseFolderPath.Exists)
			{
				_baseFolderPath.Create();
			}
		}

		#endregion

		#region [ ICloneable Members ]

		/// <summary>
		/// Loads from the current folder first and then overwrites everything with this instance's
		/// in-memory state, so the copy reflects unsaved edits and shares this scheme's folder.
		/// </summary>
		public object Clone()
		{
			ColorScheme copy = new ColorScheme(_baseFolderPath);
			copy.CopyFrom(this);
			return copy;
		}

		#endregion
	}
}
