/*
 * Holds a template project's settings section: folder paths derived from the project folder, an
 * ID, a database version and a description. LoadFromXml reads the "general" and "databaseversion"
 * children of the settings node and raises a store flag when the stored ID differs from a hash of
 * the lower-cased base folder path. CheckNeedStore consumes that flag and resets the ID to 0, so
 * the next StoreToXml replaces it with the hash and rebuilds the whole settings element. Static
 * helpers find the configuration file in a folder, preferring a .zptpl file over template.xml.
 */
using System;
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities
{
    public class TemplateProjectSettings
    {
        public const string LegacyV11FixXmlFileName = "template.xml";

        public const string LegacyV11FixXmlFileExtension = ".xml";

        public const string FixXmlFileExtension = ".zptpl";

        /// <summary>
        /// Copied from the project at construction; later changes to the project's path do not
        /// reach this instance.
        /// </summary>
        private readonly string _baseFolderPath;

        /// <summary>
        ///     Path to the xml file with file name (not containing a longpath prefix)
        /// </summary>
        private readonly string _xmlFilePath;

        private string _databaseVersion;
        private string _description;
        private bool _needStore;

        internal TemplateProjectSettings(TemplateProject templateProject)
        {
            _baseFolderPath = templateProject.ProjectFolderPath.FullName;
            _xmlFilePath = templateProject.XmlFilePath;
        }

        public string Title
        {
            get
            {
                // The last path segment is the title, for example C:\proj\site gives "site";
                // TrimEnd removes only trailing whitespace.
                return ZlpPathHelper.GetFileNameFromFilePath(
                        BaseFolder.FullName.TrimEnd());
            }
        }

        public int ID { get; private set; }

        public ZlpDirectoryInfo BaseFolder
        {
            get { return new ZlpDirectoryInfo(_baseFolderPath); }
        }

        public ZlpDirectoryInfo MediaFolder
        {
            get
            {
                return new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolder.FullName, "_media"));
            }
        }

        public ZlpDirectoryInfo TemplatesFolder
        {
            get
            {
                return new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolder.FullName, "templates"));
            }
        }

        /// <summary>
        ///     Gets or sets the database version.
        /// </summary>
        /// <value>The database version.</value>
        public string DatabaseVersion
        {
            get { return _databaseVersion; }
            set { _databaseVersion = value; }
        }

        private int hash
        {
            // Lowercasing first means C:\Proj and c:\proj give the same value; Math.Abs makes the
            // result non-negative for use as a project ID.
            get { return Math.Abs(BaseFolder.FullName.ToLowerInvariant().GetHashCode()); }
        }

        public static string CalculateTemplateTitle(ZlpFileOrDirectoryInfo baseFolder)
        {
            return baseFolder.Directory.Name;
        }

        public static string GetFixConfigurationFileName(ZlpDirectoryInfo projectFolderPath)
        {
            // The first .zptpl file the folder listing returns is used; without one it falls back
            // to template.xml, and it returns an empty name when neither exists.
            var fis = projectFolderPath.GetFiles("*" + FixXmlFileExtension);
            return fis.Length > 0 ? fis[0].Name : GetFixLegacyConfigurationFileName(projectFolderPath);
        }

        public static string GetFixLegacyConfigurationFileName(ZlpDirectoryInfo projectFolderPath)
        {
            var fis = projectFolderPath.GetFiles(LegacyV11FixXmlFileName);
            return fis.Length > 0 ? fis[0].Name : string.Empty;
        }

        /// <summary>
        ///     Loads the project settings.
        /// </summary>
        internal void LoadFromXml(XmlNode doc)
        {
            // The node passed in is the settings element itself, so both children are looked up
            // relative to it.
            var node = doc.SelectSingleNode("general");

            var databaseVersionNode = doc.SelectSingleNode("databaseversion");
            if (databaseVersionNode != null)
            {
                _databaseVersion = databaseVersionNode.InnerText;
            }

            if (node != null)
            {
                string strID;
                if (node.Attributes != null)
                {
                    // A missing ID attribute reads as "0"; without an attributes collection the
                    // empty string fails the integer check and ID keeps its current value.
                    XmlHelper.ReadAttribute(out strID, node.Attributes["ID"], "0");
                }
                else
                {
                    strID = string.Empty;
                }

                if (ConvertHelper.IsInt32(strID))
                {
                    ID = ConvertHelper.ToInt32(strID);
                }

                var descriptionNode = node.SelectSingleNode("description");
                if (descriptionNode != null)
                {
                    _description = descriptionNode.InnerText;
                }

                // For example, a base folder hashing to 12345 with a stored ID of 0 sets the flag;
                // when "general" is missing the flag is left unchanged.
                if (ID != hash)
                {
                    _needStore = true;
                }
                else
                {
                    _needStore = false;
                }
            }
        }

        /// <summary>
        ///     Writes the project settings into the template XML document.
        /// </summary>
        internal void StoreToXml(XmlDocument doc)
        {
            // A new settings element is built from scratch and swapped in for the existing one, so
            // elements not written here do not survive.
            var templateNode = doc.SelectSingleNode("template/settings");

            var settingsNew = doc.CreateElement("settings");

            var databaseVersionNode = doc.CreateElement("databaseversion");
            databaseVersionNode.InnerText = _databaseVersion;
            settingsNew.AppendChild(databaseVersionNode);

            var generalNew = doc.CreateElement("general");
            settingsNew.AppendChild(generalNew);

            // After CheckNeedStore sets ID to 0, this is where the path hash becomes the stored
            // ID.
            if (ID <= 0)
            {
                ID = hash;
            }
            generalNew.SetAttribute("ID", ID.ToString(CultureInfo.InvariantCulture));

            var descriptionNew = doc.CreateElement("description");
            generalNew.AppendChild(descriptionNew);
            descriptionNew.InnerText = _description;

            // The base, media and templates folders are written as full paths.
            generalNew.SetAttribute("baseFolder", BaseFolder.FullName);
            generalNew.SetAttribute("mediaFolder", MediaFolder.FullName);
            generalNew.SetAttribute("templatesFolder", TemplatesFolder.FullName);

            // Without an existing template/settings node the new element is never attached, and
            // the document is left unchanged.
            if (templateNode != null)
            {
                if (doc.DocumentElement != null)
                {
                    doc.DocumentElement.ReplaceChild(settingsNew, templateNode);
                }
                else
                {
                    throw new System.Exception(string.Format(Properties.Resources.TemplateProjectSettings_storeToXml_Could_not_write_settings_to_template_xml_at___0____No_root_element_, _xmlFilePath));
                }
            }
        }

        public bool CheckNeedStore()
        {
            // Returns true at most once per load, because the flag is cleared here; ID is set to 0
            // so StoreToXml recomputes it.
            if (_needStore)
            {
                ID = 0;
                _needStore = false;
                return true;
            }
            return false;
        }
    }
}
