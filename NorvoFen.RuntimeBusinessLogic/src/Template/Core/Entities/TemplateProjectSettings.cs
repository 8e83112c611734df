/*
 * Holds the settings section of a template project file: a numeric ID, a database version and a
 * description, plus folder paths derived from the project's base folder. The constructor captures
 * the base folder and file path from the TemplateProject once, so it must run after the project's
 * XmlFilePath is set. LoadFromXml reads the section and marks the settings for storing when the ID
 * does not match a hash of the base folder path. CheckNeedStore reports that once, and StoreToXml
 * then writes a freshly hashed ID and the folder paths back into the document.
 */
using System;
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Entities
{
	public class TemplateProjectSettings
	{
		#region Constants

		public const string LegacyV11FixXmlFileName = @"template.xml";

		/// <summary>
		/// This extension is also used to build the *.zptpl search pattern in
		/// GetFixConfigurationFileName.
		/// </summary>
		public const string FixXmlFileExtension = ".zptpl";

		#endregion

		#region Fields

		private readonly string _baseFolderPath;
		private readonly string _xmlFilePath;
		private string _databaseVersion;
		private string _description;
		private bool _needStore;

		#endregion

		#region Constructors

		internal TemplateProjectSettings(TemplateProject templateProject)
		{
			// Both paths are read once here, so later changes to the project's path do not reach
			// this object.
			_baseFolderPath = templateProject.ProjectFolderPath.FullName;
			_xmlFilePath = templateProject.XmlFilePath;
		}

		#endregion

		#region Properties

		public string Title
		{
			// TrimEnd strips only whitespace, so C:\Sites\Shop gives the title Shop.
			get { return ZlpPathHelper.GetFileNameFromFilePath(BaseFolder.FullName.TrimEnd()); }
		}

		public int ID { get; private set; }

		public ZlpDirectoryInfo BaseFolder
		{
			get { return new ZlpDirectoryInfo(_baseFolderPath); }
		}

		public ZlpDirectoryInfo MediaFolder
		{
			get { return new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolder.FullName, "_media")); }
		}

		public ZlpDirectoryInfo TemplatesFolder
		{
			get { return new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolder.FullName, "templates")); }
		}

		public string DatabaseVersion
		{
			get { return _databaseVersion; }
			set { _databaseVersion = value; }
		}

		/// <summary>
		/// Just normalize case
		/// </summary>
		private int hash
		{
			// Lower-casing gives folder paths that differ only in letter case the same ID, and
			// Math.Abs turns a negative hash code positive.
			get { return Math.Abs(BaseFolder.FullName.ToLowerInvariant().GetHashCode()); }
		}

		#endregion

		public static string CalculateTemplateTitle(ZlpFileOrDirectoryInfo baseFolder)
		{
			// This method uses the directory's own name, not the Title property of a settings
			// instance.
			return baseFolder.Directory.Name;
		}

		public static string GetFixConfigurationFileName(ZlpDirectoryInfo projectFolderPath)
		{
			// The first *.zptpl file the folder lists is taken, and when there is none the legacy
			// template.xml lookup runs instead.
			ZlpFileInfo[] projectFiles = projectFolderPath.GetFiles("*" + FixXmlFileExtension);
			if (projectFiles.Length > 0)
			{
				return projectFiles[0].Name;
			}
			return GetFixLegacyConfigurationFileName(projectFolderPath);
		}

		public static string GetFixLegacyConfigurationFileName(ZlpDirectoryInfo projectFolderPath)
		{
			ZlpFileInfo[] projectFiles = projectFolderPath.GetFiles(LegacyV11FixXmlFileName);
			if (projectFiles.Length > 0)
			{
				return projectFiles[0].Name;
			}
			return string.Empty;
		}

		internal void LoadFromXml(XmlNode doc)
		{
			// The doc parameter is the settings node itself, and general and databaseversion are
			// its children.
			XmlNode node = doc.SelectSingleNode("general");
			XmlNode databaseversionNode;

			databaseversionNode = doc.SelectSingleNode("databaseversion");
			if (databaseversionNode != null)
			{
				_databaseVersion = databaseversionNode.InnerText;
			}

			// Without a general node _needStore stays false, so no store is triggered. An ID of 0
			// differs from any nonzero hash and so marks the settings for storing.
			if (node != null)
			{
				string id;
				if (node.Attributes == null)
				{
					id = string.Empty;
				}
				else
				{
					// A missing ID attribute reads as "0".
					XmlHelper.ReadAttribute(out id,
						node.Attributes["ID"],
						"0" //new project throw error if this is not there
						);
				}

				// ID changes only when the text parses as an integer, and otherwise it keeps its
				// current value.
				if (ConvertHelper.IsInt32(id))
				{
					ID = ConvertHelper.ToInt32(id);
				}

				XmlNode descriptionNode = node.SelectSingleNode("description");
				if (descriptionNode != null)
				{
					_description = descriptionNode.InnerText;
				}

				// check whether we have the wrong id or description - calculate the correct value to store in the template.xml
				// should only used while importing whole projects - normal saving does not change the id!
				_needStore = (ID != hash);
			}
		}

		internal void StoreToXml(XmlDocument doc)
		{
			// The existing settings node is looked up so that a newly built one can be swapped in,
			// instead of the old one being edited.
			XmlNode node = doc.SelectSingleNode("template/settings");
			XmlElement settingsNode = doc.CreateElement("settings");

			XmlElement dbversionElement = doc.CreateElement("databaseversion");
			dbversionElement.InnerText = _databaseVersion;
			settingsNode.AppendChild(dbversionElement);

			XmlElement generalNode = doc.CreateElement("general");
			settingsNode.AppendChild(generalNode);

			if (ID <= 0)
			{
				// After CheckNeedStore has reset ID to 0, this assigns the folder hash, so the
				// next Load finds ID equal to the hash and no longer asks for a store.
				ID = hash;
			}
			generalNode.SetAttribute("ID", ID.ToString(CultureInfo.InvariantCulture));

			XmlElement descriptionNode = doc.CreateElement("description");
			generalNode.AppendChild(descriptionNode);
			descriptionNode.InnerText = _description;

			// The three folder paths are written as full paths derived from the base folder.
			generalNode.SetAttribute("baseFolder", BaseFolder.FullName);
			generalNode.SetAttribute("mediaFolder", MediaFolder.FullName);
			generalNode.SetAttribute("templatesFolder", TemplatesFolder.FullName);

			// Without an existing template/settings node, the built element is never attached to
			// the document.
			if (node != null)
			{
				if (doc.DocumentElement != null)
				{
					doc.DocumentElement.ReplaceChild(settingsNode, node);
				}
				else
				{
					throw new Exception(string.Format(Resources.TemplateProjectSettings_storeToXml_Could_not_write_settings_to_template_xml_at___0____No_root_element_, _xmlFilePath));
				}
			}
		}

		public bool CheckNeedStore()
		{
			// no reset the need to store to false forever...
			// we store it only once, so after saving, ensure all is fine...
			if (_needStore)
			{
				// ID is set to zero so that StoreToXml recalculates it from the hash.
				ID = 0;
				_needStore = false;
				return true;
			}

			return false;
		}
	}
}
