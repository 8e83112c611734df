/*
 * Converts a legacy template database in the .mdb format, read through the Jet OLE DB provider,
 * into an XML template file with the .zptpl extension. The constructor scans the top level of a
 * folder for .mdb files and picks one by reading each file's Settings table. Callers then ask
 * CheckThrowConversionPossible whether there is work to do and call Convert. Convert checks the
 * file again, writes the XML, marks the database as deprecated and renames it with an .old suffix.
 * The conversion steps share one lazily created OLE DB connection, and each step disposes it, so
 * the next access builds a new one. Dispose releases whatever connection is left.
 */
#region Using Directives

using System;
using System.IO;
using Ralvenor.VoyagerLibrary.Common.IO;
using System.Data.OleDb;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV10 {
    public class TemplateMdb2XmlConverter : IDisposable {
        #region Public Methods

        /// <summary>
        /// Throws when the folder is missing. Every .mdb file is opened to be checked, so a file
        /// the provider cannot open makes construction fail.
        /// </summary>
        public TemplateMdb2XmlConverter(ZlpDirectoryInfo templateFolder) {
            if (templateFolder.Exists) {
                ZlpFileInfo[] templateMdbFiles = templateFolder.GetFiles("*.mdb", SearchOption.TopDirectoryOnly);

                // Every convertible file is visited, so when several qualify the last one found in
                // enumeration order is the one converted. The version kept is that of the chosen
                // file; without a convertible one, a too old file is kept for the upgrade error.
                int foundVersion = minimumAllowedDatabaseVersion;
                foreach (ZlpFileInfo fileInfo in templateMdbFiles) {
                    // This is reset before each check because checkIfIsConvertableTemplateMdb only
                    // overwrites the version when the file has a TemplateSettingsXml row. A file
                    // without that row keeps 13, so neither branch records it.
                    _currentDatabaseVersion = minimumAllowedDatabaseVersion;
                    if (checkIfIsConvertableTemplateMdb(fileInfo.FullName)) {
                        _somethingToConvert = true;
                        _mdbFilePathCurrent = fileInfo.FullName;
                        foundVersion = _currentDatabaseVersion;
                    } else if (!_somethingToConvert && _currentDatabaseVersion < minimumAllowedDatabaseVersion) {
                        // Example: with files at version 11 and then 12 and none convertible, 11
                        // is kept first and 12 then replaces it, because every too-old file
                        // overwrites the previous one.
                        _mdbFilePathCurrent = fileInfo.FullName;
                        foundVersion = _currentDatabaseVersion;
                    }
                }
                // Restores the chosen file's version, since the checks in the loop leave behind
                // the version of the last file visited.
                _currentDatabaseVersion = foundVersion;
            } else {
                throw new Exception(string.Format(TemplateUpgradingResources.DirectoryDoesNotExist, templateFolder));
            }
        }

        public bool HasMdbFile {
            get {
                // True while a file was chosen and still exists on disk. After Convert moves it to
                // its .old name this turns false, and CheckThrowConversionPossible then returns
                // false.
                return _mdbFilePathCurrent != null && ZlpIOHelper.FileExists(_mdbFilePathCurrent);
            }
        }

        #endregion

        #region Public & Private Properties

        private OleDbConnection dbConnectionCurrent {
            get {
                // Each using block below disposes this shared instance. A disposed OleDbConnection
                // reports an empty connection string, so this check makes the next access build a
                // fresh connection rather than reuse the disposed one.
                if (_dbConnectionCurrent == null || _dbConnectionCurrent.ConnectionString == string.Empty) {
                    createDbConnection(_mdbFilePathCurrent);
                }

                return _dbConnectionCurrent;
            }
            set { _dbConnectionCurrent = value; }
        }

        private static int minimumAllowedDatabaseVersion {
            get { return 13; }
        }

        #endregion

        #region Public Methods

        #region IDisposable Members

        /// <summary>
        /// This is an explicit interface implementation, so it is reached through an IDisposable
        /// reference or a using block. A second call does nothing.
        /// </summary>
        void IDisposable.Dispose() {
            if (!_disposed) {
                if (_dbConnectionCurrent != null) {
                    _dbConnectionCurrent.Dispose();
                }

                _disposed = true;
            }
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Expects that the constructor chose a convertible file; otherwise the check in
        /// convertMdb2Xml throws. Example: Template.mdb is converted to Template.zptpl and then
        /// moved to Template.mdb.old. If that name is taken, it goes to
        /// Template.mdb.&lt;guid&gt;.old, so an earlier backup is not overwritten.
        /// </summary>
        public void Convert(Cancelable progress) {
            convertMdb2Xml(_mdbFilePathCurrent, progress);

            ZlpFileInfo fileInfoCurrent = new ZlpFileInfo(_mdbFilePathCurrent);
            string backupFilePath = ZlpPathHelper.Combine(fileInfoCurrent.DirectoryName,
                string.Format("{0}.old", fileInfoCurrent.Name));

            if (ZlpIOHelper.FileExists(backupFilePath)) {
                backupFilePath = ZlpPathHelper.Combine(fileInfoCurrent.DirectoryName,
                    string.Format("{0}.{1}.old", fileInfoCurrent.Name, Guid.NewGuid()));
            }

            // The move comes only after the XML is saved and the database is marked, so an
            // exception during conversion leaves the .mdb file where it was.
            ZlpIOHelper.MoveFile(fileInfoCurrent.FullName, backupFilePath);
        }

        #endregion

        #region Private Methods

        private void convertMdb2Xml(string mdbFilePath, Cancelable progress) {
            // The destination keeps the folder and base name of the .mdb file with .zptpl as
            // extension. XmlDocument.Save overwrites an existing file at that path.
            convertMdb2Xml(mdbFilePath, ZlpPathHelper.ChangeExtension(mdbFilePath, ".zptpl"), progress);
        }

        private void convertMdb2Xml(string mdbFilePath, string xmlDestinationFilePath, Cancelable progress) {
            // Checked again with a fresh connection, which also overwrites _currentDatabaseVersion
            // with this file's version.
            if (checkIfIsConvertableTemplateMdb(mdbFilePath)) {
                _mdbFilePathCurrent = mdbFilePath;

                XmlDocument xmlDocument = createTemplateXmlBasis();

                CancelHelper.CheckThrowCancel(progress, null);
                // The settings element is appended first, then grids, items, tags and texts in
                // this call order. Cancellation is checked before each of these steps.
                convertAppendSettingsTable2Xml(xmlDocument);
                convertAppendTable2Xml("GridTemplate", "grids", "grid", xmlDocument, progress);
                convertAppendTable2Xml("ItemTemplate", "items", "item", xmlDocument, progress);
                convertAppendTable2Xml("TagTemplate", "tags", "tag", xmlDocument, progress);
                convertAppendTable2Xml("TextTemplate", "texts", "text", xmlDocument, progress);

                xmlDocument.Save(xmlDestinationFilePath);

                // Writes the DatabaseDeprecated row so later checks reject this file as already
                // converted; only after the XML is saved, so a failed save leaves it convertible.
                markDatabaseAsDeprecated();

                // The marking step already disposed this connection. Clearing the field makes the
                // next access build a new one.
                _dbConnectionCurrent.Close();
                _dbConnectionCurrent = null;
            } else {
                throw new Exception(string.Format(TemplateUpgradingResources.NoTemplateMdbFile,
                    mdbFilePath));
            }
        }

        /// <summary>
        /// Returns false when there is no file or nothing convertible, and throws when the stored
        /// version is too old; the version comes from the file the constructor chose.
        /// </summary>
        public bool CheckThrowConversionPossible() {
            if (HasMdbFile) {
                // Example: a chosen file at version 12 throws an ApplicationException formatted
                // with 12 and 13. At 13 or above, the result is whether the constructor found a
                // convertible file.
                if (_currentDatabaseVersion >= minimumAllowedDatabaseVersion) {
                    return _somethingToConvert;
                } else {
                    ApplicationException ex = new ApplicationException(string.Format(
                        TemplateUpgradingResources.OpenInPreviousVersion, _currentDatabaseVersion,
                        minimumAllowedDatabaseVersion));

                    // The exception carries the database path under the Path key of its Data
                    // dictionary.
                    ex.Data["Path"] = _mdbFilePathCurrent;

                    throw ex;
                }
            } else {
                return false;
            }
        }

        /// <summary>
        /// Builds the empty skeleton that every conversion fills: a UTF-8 declaration and a
        /// template root with templateXmlVersion 1.0 and the name Undefined.
        /// </summary>
        private static XmlDocument createTemplateXmlBasis() {
            XmlDocument xmlDocument = new XmlDocument();
            XmlDeclaration xmlDeclaration = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDocument.AppendChild(xmlDeclaration);

            XmlElement templateNode = xmlDocument.CreateElement("template");
            templateNode.SetAttribute("templateXmlVersion", "1.0");
            templateNode.SetAttribute("name", "Undefined");
            xmlDocument.AppendChild(templateNode);
            return xmlDocument;
        }

        private void convertAppendSettingsTable2Xml(XmlDocument xmlDocument) {
            // The getter returns this same instance on each access here, so Open acts on the
            // connection the reader uses, and the using block disposes it at the end.
            using (OleDbConnection connection = dbConnectionCurrent) {
                dbConnectionCurrent.Open();

                // Descending order by name puts TemplateSettingsXml before DatabaseVersion, so
                // template/settings exists when the version element is added. In ascending order
                // the version would find no settings node and be dropped.
                using (OleDbDataReader reader = createDataReader("SELECT * from Settings ORDER BY NAME DESC",
                    dbConnectionCurrent)) {
                    while (reader.Read()) {
                        // Rows with any other name, such as DatabaseDeprecated, match no case and
                        // are ignored.
                        switch (reader["Name"].ToString()) {
                            case "TemplateSettingsXml":
                                XmlDocument settingsDocument = new XmlDocument();
                                // LoadXml throws on a value that is not well-formed XML, which
                                // aborts the conversion.
                                settingsDocument.LoadXml(reader["Value"].ToString());
                                XmlNode source = settingsDocument.SelectSingleNode("settings");

                                // If the stored XML has no settings root, the row is skipped, and
                                // the DatabaseVersion row that follows is then not written either.
                                if (source == null) {
                                    continue;
                                }

                                XmlNode root = xmlDocument.ImportNode(source, true);

                                if (xmlDocument.DocumentElement == null) {
                                    throw new Exception(TemplateUpgradingResources.NoRootXmlElement);
                                }

                                xmlDocument.DocumentElement.AppendChild(root);

                                break;
                            case "DatabaseVersion":
                                XmlElement databaseVersionElement = xmlDocument.CreateElement("databaseversion");
                                databaseVersionElement.InnerText = reader["Value"].ToString();

                                XmlNode settingsNode = xmlDocument.SelectSingleNode("template/settings");

                                if (settingsNode != null) {
                                    settingsNode.AppendChild(databaseVersionElement);
                                }

                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns every row of tableName into one sub-element under a new master element, which is
        /// appended to the root. Columns named type, name or articlestyle, compared
        /// case-insensitively, become attributes. Every other column becomes a child element named
        /// after the lowercased column, holding its value as CDATA. Example: a GridTemplate row
        /// with Name 'Main' and Html '&lt;div/&gt;' yields &lt;grid
        /// name="Main"&gt;&lt;html&gt;&lt;![CDATA[&lt;div/&gt;]]&gt;&lt;/html&gt;&lt;/grid&gt;
        /// inside &lt;grids&gt;.
        /// </summary>
        private void convertAppendTable2Xml(
            string tableName,
            string designatedMasterElementName,
            string designatedSubElementName,
            XmlDocument xmlDocument,
            Cancelable progress) {
            CancelHelper.CheckThrowCancel(progress, null);

            XmlNode rootNode = xmlDocument.CreateElement(designatedMasterElementName);

            using (OleDbConnection connection = dbConnectionCurrent) {
                dbConnectionCurrent.Open();

                using (OleDbDataReader reader = createDataReader(string.Format("SELECT * FROM {0}", tableName),
                    dbConnectionCurrent)) {
                    while (reader.Read()) {
                        XmlElement templateNode = xmlDocument.CreateElement(designatedSubElementName);

                        for (int i = 0; i < reader.FieldCount; i++) {
                            string name = reader.GetName(i).ToLowerInvariant();
                            // ToString turns a database null into an empty string, so null columns
                            // appear as empty attributes or empty CDATA sections.
                            string value = reader[i].ToString();

                            if (name == "type" || name == "name" || name == "articlestyle") {
                                templateNode.SetAttribute(name, value);
                            } else {
                                XmlElement valueNode = xmlDocument.CreateElement(name);
                                valueNode.AppendChild(xmlDocument.CreateCDataSection(value));
                                templateNode.AppendChild(valueNode);
                            }
                        }

                        rootNode.AppendChild(templateNode);
                    }
                }
            }

            // The master element is attached after all rows are read, so an empty table still adds
            // an empty element such as <texts/>.
            if (xmlDocument.DocumentElement == null) {
                throw new Exception(TemplateUpgradingResources.NoRootXmlElement);
            }

            xmlDocument.DocumentElement.AppendChild(rootNode);
        }

        private void markDatabaseAsDeprecated() {
            using (OleDbConnection connection = dbConnectionCurrent) {
                dbConnectionCurrent.Open();
                // The values are positional, so the later Name='DatabaseDeprecated' lookup finds
                // this row only if Name is the second column of Settings.
                const string sqlInsert = "INSERT INTO Settings VALUES ('', 'DatabaseDeprecated', '1');";
                OleDbCommand commandInsert = new OleDbCommand(sqlInsert, dbConnectionCurrent);
                commandInsert.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Opens its own connection, separate from the shared one. It returns true only when the
        /// file has a TemplateSettingsXml row, a DatabaseVersion of at least 13 and no
        /// DatabaseDeprecated row. As a side effect it stores the version it read in
        /// _currentDatabaseVersion, which the constructor relies on. Example: version 14 with a
        /// DatabaseDeprecated row returns false but leaves 14 stored.
        /// </summary>
        private bool checkIfIsConvertableTemplateMdb(string mdbFilePath) {
            bool result = false;
            string connectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}", mdbFilePath);

            using (OleDbConnection connection = new OleDbConnection(connectionString)) {
                connection.Open();

                bool hasTemplateXmlSetting;

                using (OleDbDataReader reader = createDataReader("SELECT * FROM Settings WHERE Name='TemplateSettingsXml'",
                    connection)) {
                    reader.Read();
                    hasTemplateXmlSetting = reader.HasRows;
                }

                if (hasTemplateXmlSetting) {
                    using (OleDbDataReader reader = createDataReader("SELECT * FROM Settings WHERE Name='DatabaseVersion'",
                        connection)) {
                        reader.Read();

                        int version = ConvertHelper.ToInt32(reader["Value"]);
                        _currentDatabaseVersion = version;

                        if (version >= minimumAllowedDatabaseVersion) {
                            using (OleDbDataReader deprecatedReader = createDataReader("SELECT * FROM Settings WHERE Name='DatabaseDeprecated'",
                                connection)) {
                                deprecatedReader.Read();

                                if (!deprecatedReader.HasRows) {
                                    result = true;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The caller owns and disposes the returned reader, and the connection must already be
        /// open.
        /// </summary>
        private static OleDbDataReader createDataReader(string sql, OleDbConnection connection) {
            OleDbCommand command = new OleDbCommand(sql, connection);
            OleDbDataReader reader = command.ExecuteReader();

            return reader;
        }

        /// <summary>
        /// Only creates the connection; the callers open it themselves.
        /// </summary>
        private void createDbConnection(string mdbFilePath) {
            string connectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}", mdbFilePath);
            OleDbConnection connection = new OleDbConnection(connectionString);
            dbConnectionCurrent = connection;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Set only in the constructor, when at least one convertible file was found.
        /// </summary>
        private readonly bool _somethingToConvert;
        /// <summary>
        /// Besides the constructor, every convertibility check overwrites this, including the one
        /// Convert runs.
        /// </summary>
        private int _currentDatabaseVersion;
        private OleDbConnection _dbConnectionCurrent;
        private bool _disposed;
        /// <summary>
        /// Null when the folder had no .mdb file that the constructor chose.
        /// </summary>
        private string _mdbFilePathCurrent;

        #endregion
    }
}
