/*
 * Holds a template project's settings as read from and written to its template XML: the database
 * version, a description and a numeric ID, plus folder paths derived from the project folder.
 * LoadFromXml reads the version and general nodes and flags a store when the ID differs from a
 * hash of the lowercased base folder path. CheckNeedStore consumes that flag by zeroing ID, so the
 * next StoreToXml writes the hash. StoreToXml rebuilds the settings element and replaces or
 * appends it in the document.
 */
#region Using directives

using System.IO;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.EnterpriseLibrary.Common;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Template.Entities
{
	public class TemplateProjectSettings
	{
		public const string FixXmlFileName = "template.xml";
		public const string FixXmlFileExtension = ".xml";

		#region Private fields

		private string _description;
		private string _databaseVersion;
	    /// <summary>
	    /// Set by LoadFromXml when the stored ID differs from the folder-path hash, and cleared by
	    /// CheckNeedStore.
	    /// </summary>
	    private bool _needStore;

	    private readonly string _baseFolderPath;
	    private readonly string _xmlFilePath;
		
		#endregion

		#region Constructors & Initializers

		/// <summary>
		/// Only the paths are copied here; the settings themselves come from LoadFromXml.
		/// </summary>
		internal TemplateProjectSettings(TemplateProject templateProject)
		{
			_baseFolderPath = templateProject.ProjectFolderPath.FullName;
			_xmlFilePath = templateProject.XmlFilePath;
		}

		#endregion

        public static string CalculateTemplateTitle(FileOrDirectoryInfo baseFolder)
        {
            return baseFolder.Directory.Name;
        }

		#region Public properties

		public string Title
		{
			get 
			{ 
				// The title is the last segment of the base folder path, taken after trailing
				// whitespace is trimmed.
				return Path.GetFileName(BaseFolder.FullName.TrimEnd());
			}
		}

		public int ID { get; private set; }

		/// <summary>
		/// Each access builds a new DirectoryInfo from the stored path; MediaFolder and
		/// TemplatesFolder derive _media and templates below it.
		/// </summary>
		public DirectoryInfo BaseFolder
		{
			get
			{
				return new DirectoryInfo(_baseFolderPath);
			}
		}


		public DirectoryInfo MediaFolder
		{
			get
			{
				return new DirectoryInfo(PathHelper.Combine(BaseFolder.FullName, "_media"));
			}
		}


		public DirectoryInfo TemplatesFolder
		{
			get
			{
				return new DirectoryInfo(PathHelper.Combine(BaseFolder.FullName, "templates"));
			}
		}

		public string DatabaseVersion
		{
			get { return _databaseVersion; }
			set { _databaseVersion = value; }
		}

		#endregion

		#region Xml de-/serialisation

		internal void LoadFromXml(XmlNode doc)
		{
			// Both child names are resolved relative to the given node, so it must be the settings
			// node itself, not the document.
			XmlNode node = doc.SelectSingleNode("general");

			XmlNode dbVersionNode = doc.SelectSingleNode("databaseversion");
			if(dbVersionNode != null)
                _databaseVersion = dbVersionNode.InnerText;

			if (node != null)
			{
			    string id;
			    // Without attributes the ID text is empty, fails the Int32 check and leaves ID
			    // unchanged.
			    if (node.Attributes == null)
			        id = string.Empty;
			    else
			        XmlHelper.ReadAttribute(out id, node.Attributes["ID"], "0");
                if(Ralvenor.EnterpriseLibrary.Common.ConvertHelper.IsInt32(id))
					ID = ConvertHelper.ToInt32(id);

				XmlNode descriptionNode = node.SelectSingleNode("description");
                if (descriptionNode != null) 
				    _description = descriptionNode.InnerText;
                
			    // Example: a stored ID of 17 against a hash of 90210 sets _needStore, so the ID is
			    // replaced on the next store.
			    _needStore = (ID != hash);
			}
		}

		private int hash
		{
			// Lowercasing gives the same ID to paths that differ only in case; Abs turns a
			// negative hash code into its positive counterpart.
			get { return System.Math.Abs(BaseFolder.FullName.ToLowerInvariant().GetHashCode()); }
		}

		internal void StoreToXml(XmlDocument doc)
		{
			// The old node is found by an absolute path from the document root, while the new one
			// is built from scratch, so any other children of the old node are dropped when it is
			// replaced.
			XmlNode oldSettingsNode = doc.SelectSingleNode("template/settings");
			XmlElement settingsNode = doc.CreateElement("settings");

			#region Version

			XmlElement dbVersionNode = doc.CreateElement("databaseversion");
			dbVersionNode.InnerText = _databaseVersion;

			settingsNode.AppendChild(dbVersionNode);

			#endregion

			XmlElement generalSettingsNode = doc.CreateElement("general");
			settingsNode.AppendChild(generalSettingsNode);

			// An ID of zero or less, including the zero set by CheckNeedStore, is replaced by the
			// path hash.
			if (ID <= 0)
			{
                ID = hash;
			}
			generalSettingsNode.SetAttribute("ID", ID.ToString());

			XmlElement descriptionNode = doc.CreateElement("description");
			generalSettingsNode.AppendChild(descriptionNode);
			descriptionNode.InnerText = _description;


            // The folder paths are written as attributes on every store, although LoadFromXml does
            // not read them back.
            generalSettingsNode.SetAttribute("baseFolder", BaseFolder.FullName);
            generalSettingsNode.SetAttribute("mediaFolder", MediaFolder.FullName);
            generalSettingsNode.SetAttribute("templatesFolder", TemplatesFolder.FullName);

			// Without an existing settings node, the newly built node is appended to the root
			// element.
			if (oldSettingsNode != null)
			{
				if (doc.DocumentElement != null)
				{
					doc.DocumentElement.ReplaceChild(settingsNode, oldSettingsNode);
				}
				else
					throw new System.Exception(string.Format(Properties.Resources.TemplateProjectSettings_storeToXml_Could_not_write_settings_to_template_xml_at___0____No_root_element_, _xmlFilePath));
			}
			else if (doc.DocumentElement != null)
			{
				doc.DocumentElement.AppendChild(settingsNode);
			}
		}

		#endregion

        /// <summary>
        /// Returns true at most once per load: it clears the flag and zeroes ID so that the next
        /// StoreToXml writes the hash.
        /// </summary>
        public bool CheckNeedStore()
        {
            // previously, ID was created by an incremental counter and could exist twice with different paths, but same name
            if(_needStore)
            {
                ID = 0;
                _needStore = false;
                return true;
            }
            return false;
        }
	}
}
