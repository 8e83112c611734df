/*
 * Holds a template project's settings (its ID, description and database version) and reads and
 * writes them in one of two stores chosen by TemplateDataContainer. For an Access database, the
 * settings are an XML string in the Settings row named TemplateSettingsXml, with the database
 * version in its own row; for an XML file, they are the template/settings element of the template
 * XML. Load reads them through loadFromXml. When the stored ID differs from the one derived from
 * the base folder path, Load clears the ID and stores at once, so storeToXml writes the derived
 * ID. Store raises ItemStored after writing.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Entities
{
    using System;
    using System.Data;
    using System.IO;
    using System.Text;
    using System.Xml;
    using NorvoFen.RuntimeBase.Code.Model;
    using Zeta.EnterpriseLibrary.Common;
    using Zeta.EnterpriseLibrary.Common.IO;
    using Zeta.EnterpriseLibrary.Data;
    using Zeta.EnterpriseLibrary.Data.Base;
    using Zeta.EnterpriseLibrary.Data.Caching;
    using Zeta.EnterpriseLibrary.Logging;

    public class TemplateProjectSettings : TemplateEntityBase
    {
        public static readonly string FixDatabaseFileName = "template.mdb";
        public static readonly string FixXmlFileName = "template.xml";

        public static readonly string FixDatabaseFileExtension = ".mdb";
        public static readonly string FixXmlFileExtension = ".xml";

        public static readonly string FixConfigurationFileName = "template.zps";

        #region constructors
        #region TemplateProjectSettings(templateProject)

        /// <summary>
        /// Loads in the constructor, and Load may store right away, so constructing an instance can
        /// write to the template's store.
        /// </summary>
        public TemplateProjectSettings(TemplateProject templateProject)
            : base(templateProject)
        {
            Load();
        }

        #endregion
        #endregion

        #region events

        public event EventHandler ItemStored;

        #endregion

        #region Load()

        public void Load()
        {
            // Any container type other than the two handled here throws
            // ArgumentOutOfRangeException; Store and loadFromXml switch the same way.
            switch (TemplateProject.TemplateDataContainer)
            {
                case TemplateProject.TemplateDataContainerType.MicrosoftAccessDatabase:
                    DataTable table = TemplateProject.DataQuerier.ExecuteTable(
                        string.Format(@"SELECT * FROM [Settings]"),
                        new DataCacheInformation(new string[] { "Settings" }));

                    if (table != null)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            string name;
                            string value;

                            DBHelper.ReadField(out name, row["Name"]);
                            DBHelper.ReadField(out value, row["Value"]);

                            // Row names are compared lowercased, so TemplateSettingsXml matches in
                            // any casing; rows with other names are skipped.
                            if (name.ToLowerInvariant() == "templatesettingsxml")
                            {
                                var readValue = value;

                                if (readValue != null)
                                {
                                    var xmlDocument = new XmlDocument();
                                    // The value passes through
                                    // NorvoFenXmlHelper.CleanInvalidXmlCharacters before LoadXml,
                                    // which throws on XML it cannot parse.
                                    xmlDocument.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(readValue));

                                    loadFromXml(xmlDocument);
                                }
                            }
                            else if (name.ToLowerInvariant() == "databaseversion")
                            {
                                // In Access mode the database version comes from this row, not
                                // from the settings XML.
                                _databaseVersion = value;
                            }
                        }
                    }

                    break;
                case TemplateProject.TemplateDataContainerType.XmlFile:
                    // In XML mode loadFromXml gets the settings element itself, so its paths are
                    // relative to it.
                    loadFromXml(TemplateProject.TemplateXml.SelectSingleNode("template/settings"));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // _needStore is set only by loadFromXml, and only when a general element was found.
            // Example: a stored ID of 1234 while the path gives 5678 makes it true; the ID is
            // reset to 0 so storeToXml writes 5678, and the next Load finds the two equal.
            if (_needStore)
            {
                _id = 0;
                Store();
            }
        }

        #endregion

        #region Store()

        public override void Store()
        {
            // The base class's Store runs before the settings are written.
            base.Store();

            switch (TemplateProject.TemplateDataContainer)
            {
                case TemplateProject.TemplateDataContainerType.MicrosoftAccessDatabase:
                    {
                        var doc = new XmlDocument();
                        // storeToXml appends the settings element as the root of this new
                        // document, which is then serialized to a string.
                        storeToXml(doc);
                        var sb = new StringBuilder();
                        using (TextWriter textWriter = new StringWriter(sb))
                        {
                            doc.Save(textWriter);
                        }

                        using (IAdoNetUpdater updater = TemplateProject.DataQuerier.CreateUpdater())
                        {
                            updater.Open(new DataCacheInformation(new string[] { "Settings" }), string.Format(@"SELECT TOP 1 * 
						        FROM [Settings] 
						        WHERE [Name]='{0}'", "TemplateSettingsXml"));
                            // The first row with that name is updated, or a new row is added when
                            // none exists.
                            DataRow row = updater.Row ?? updater.AddNewRow();

                            row["Value"] = sb.ToString();

                            updater.Update();

                            // The same updater is reopened for the DatabaseVersion row after the
                            // first update.
                            updater.Open(new DataCacheInformation(new string[] { "Settings" }), string.Format(@"SELECT TOP 1 * 
						        FROM [Settings] 
						        WHERE [Name]='{0}'", "DatabaseVersion"));

                            row = updater.Row ?? updater.AddNewRow();
                            row["Value"] = _databaseVersion;

                            updater.Update();
                        }
                    }
                    break;
                case TemplateProject.TemplateDataContainerType.XmlFile:
                    // In XML mode storeToXml edits the project's template XML in place, and
                    // SaveXML then writes it.
                    storeToXml(TemplateProject.TemplateXml);

                    TemplateProject.SaveXML();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Notify!
            if (ItemStored != null)
            {
                // Raised only after the write above finished without throwing; handlers get
                // EventArgs.Empty and no details.
                ItemStored(this, EventArgs.Empty);
            }
        }

        #endregion

        public void RegenerateID()
        {
            // Replaces the ID with a random number; Store keeps it because it derives an ID only
            // when none is set, but the next Load sees it differ from the path-derived ID and
            // resets it.
            _id = DBObjectBase.GetNextRandomNumber();
        }

        public static string CalculateTemplateTitle(FileOrDirectoryInfo baseFolder)
        {
            return baseFolder.Directory.Name;
        }

        #region Properties
        #region Title

        public string Title
        {
            // Last segment of the base folder path, e.g. C:\templates\Blue gives Blue; TrimEnd
            // removes only whitespace, so a path ending in a separator gives an empty title.
            get { return Path.GetFileName(BaseFolder.FullName.TrimEnd()); }
        }

        #endregion

        #region Description

        public string Description
        {
            get { return _description; }
        }

        #endregion

        #region IsEmpty

        public override bool IsEmpty
        {
            // True until an ID has been read or derived, that is, while it is 0 or negative.
            get { return (_id <= 0); }
        }

        #endregion

        #region ID

        public int ID
        {
            get { return _id; }
        }

        #endregion

        #region BaseFolder

        public DirectoryInfo BaseFolder
        {
            get { return TemplateProject.ProjectFolderPath; }
        }

        #endregion

        #region MediaFolder

        public DirectoryInfo MediaFolder
        {
            get { return new DirectoryInfo(PathHelper.Combine(BaseFolder.FullName, "_media")); }
        }

        #endregion

        #region TemplatesFolder

        public DirectoryInfo TemplatesFolder
        {
            get { return new DirectoryInfo(PathHelper.Combine(BaseFolder.FullName, "templates")); }
        }

        #endregion

        #region DatabaseVersion

        public string DatabaseVersion
        {
            get { return _databaseVersion; }

            set { _databaseVersion = value; }
        }

        #endregion

        #region UniqueKey

        public override string UniqueKey
        {
            get { return _id.ToString(); }
        }

        #endregion
        #endregion

        #region other stuff
        #region loadFromXml(doc)

        /// <summary>
        /// Access mode reads /settings/general from the standalone settings document and leaves the
        /// database version to its own row; XML mode reads general and databaseversion relative to
        /// the settings element.
        /// </summary>
        private void loadFromXml(XmlNode doc)
        {
            XmlNode settingsNode;

            XmlNode databaseVersionNode = null;

            switch (TemplateProject.TemplateDataContainer)
            {
                case TemplateProject.TemplateDataContainerType.MicrosoftAccessDatabase:
                    settingsNode = doc.SelectSingleNode("/settings/general");
                    break;
                case TemplateProject.TemplateDataContainerType.XmlFile:
                    settingsNode = doc.SelectSingleNode("general");
                    databaseVersionNode = doc.SelectSingleNode("databaseversion");

                    if (databaseVersionNode != null)
                    {
                        _databaseVersion = databaseVersionNode.InnerText;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (settingsNode != null)
            {
                // A missing ID attribute yields 0.
                XmlHelper.ReadAttribute(out _id, settingsNode.Attributes["ID"], 0);

                var descrNode = settingsNode.SelectSingleNode("description");
                _description = descrNode.InnerText;


                // The ID is derived from the base folder's path string, so it is the same for every
                // instance and session that uses the same folder.
                int newID = Math.Abs(BaseFolder.FullName.ToLowerInvariant().GetHashCode());

                // The stored ID must equal the one derived from the lowercased base folder path;
                // any mismatch, including a missing ID read as 0, makes Load store.
                _needStore = !(_id == newID);
            }
        }

        #endregion

        #region storeToXml(doc)

        private void storeToXml(XmlDocument doc)
        {
            // The existing settings element is looked up first, so it can be swapped for the new
            // one at the end.
            XmlNode settingsNode = null;
            if (TemplateProject.TemplateDataContainer == TemplateProject.TemplateDataContainerType.XmlFile)
            {
                settingsNode = TemplateProject.TemplateXml.SelectSingleNode("template/settings");
            }

            var rootNode = doc.CreateElement("settings");

            var databaseVersionNode = doc.CreateElement("databaseversion");
            databaseVersionNode.InnerText = _databaseVersion;
            rootNode.AppendChild(databaseVersionNode);

            var general = doc.CreateElement("general");
            rootNode.AppendChild(general);

            if (_id <= 0)
            {
                // Same formula as in loadFromXml, so an ID derived here passes that comparison on
                // the next Load.
                _id = Math.Abs(BaseFolder.FullName.ToLowerInvariant().GetHashCode());
            }

            general.SetAttribute("ID", _id.ToString());

            var descrNode = doc.CreateElement("description");
            general.AppendChild(descrNode);
            descrNode.InnerText = _description;

            // The folder paths are written for reference only; loadFromXml reads back only the ID,
            // description and database version.
            general.SetAttribute("baseFolder", BaseFolder.FullName);
            general.SetAttribute("mediaFolder", MediaFolder.FullName);
            general.SetAttribute("templatesFolder", TemplatesFolder.FullName);

            if (TemplateProject.TemplateDataContainer == TemplateProject.TemplateDataContainerType.XmlFile)
            {
                // If the template XML has no settings element, the new one is not inserted
                // anywhere.
                if (settingsNode != null)
                {
                    if (TemplateProject.TemplateXml.DocumentElement != null)
                    {
                        // ReplaceChild needs rootNode to belong to TemplateXml, which holds
                        // because Store passes that same document in XML mode.
                        TemplateProject.TemplateXml.DocumentElement.ReplaceChild(rootNode, settingsNode);
                    }
                    else
                    {
                        LogCentral.Current.LogError(
                            string.Format("Could not write settings to template.xml at '{0}'. No root element.",
                                          TemplateProject.XmlFilePath));
                    }
                }
            }
            else
            {
                // In Access mode the settings element becomes the document's root.
                doc.AppendChild(rootNode);
            }
        }

        #endregion
        #endregion

        #region fields

        private int _id;
        private string _description;
        private string _databaseVersion;
        /// <summary>
        /// Set by loadFromXml and read by Load to decide whether to store straight after loading.
        /// </summary>
        private bool _needStore;

        #endregion
    }
}
