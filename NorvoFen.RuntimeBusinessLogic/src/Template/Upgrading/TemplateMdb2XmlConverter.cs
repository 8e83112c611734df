/*
 * Turns an Access template database (.mdb) in a template folder into an XML template file and then
 * retires the database. The constructor checks every top-level .mdb file with
 * CheckIfIsConvertableTemplateMdb, which also records the file's DatabaseVersion, and keeps the
 * chosen path and version in shared fields. CheckThrowConversionPossible reports on that choice
 * and throws for a database that is too old. Convert then writes the XML beside the database,
 * marks the database deprecated and renames it to .old. Each conversion step reaches the file
 * through DbConnectionCurrent, which builds a new connection whenever the previous one was
 * disposed.
 */
#region Using Directives

using System;
using System.Data.OleDb;
using System.IO;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Template.Upgrading
{

  public class TemplateMdb2XmlConverter : IDisposable
  {

    #region Private Fields

    /// <summary>
    /// Path of the chosen database: the last convertible file or, while none is convertible, the
    /// last file whose version is below the minimum; stays null when neither applies.
    /// </summary>
    private string _mdbFilePathCurrent;
    private OleDbConnection _dbConnectionCurrent;
    private readonly bool _somethingToConvert;
    /// <summary>
    /// Written as a side effect of CheckIfIsConvertableTemplateMdb; the constructor finally sets it
    /// to the chosen file's version.
    /// </summary>
    private int _currentDatabaseVersion;
    private bool _disposed;

    #endregion Private Fields

    #region Public Properties

    public bool HasMdbFile
    {
      get
      {
        // Turns false once Convert has renamed the file to .old.
        return _mdbFilePathCurrent != null && File.Exists(_mdbFilePathCurrent);
      }
    }

    #endregion Public Properties

    #region Public Constructors

    public TemplateMdb2XmlConverter(DirectoryInfo templateFolder)
    {
      if (templateFolder.Exists)
      {
        var foundMdbFiles = Directory.GetFiles(templateFolder.FullName, "*.mdb", SearchOption.TopDirectoryOnly);
        var foundVersion = MinimumAllowedDatabaseVersion;
        foreach (var mdbFile in foundMdbFiles)
        {
          // Reset for each file because CheckIfIsConvertableTemplateMdb writes the version only
          // when a TemplateSettingsXml row exists. A file without that row keeps 13, so it is
          // neither chosen nor treated as too old.
          _currentDatabaseVersion = MinimumAllowedDatabaseVersion;
          if (CheckIfIsConvertableTemplateMdb(mdbFile))
          {
            _somethingToConvert = true;
            _mdbFilePathCurrent = mdbFile;
            foundVersion = _currentDatabaseVersion;
          }
          else if (!_somethingToConvert && _currentDatabaseVersion < MinimumAllowedDatabaseVersion)
          {
            // A too-old file is remembered only while no convertible file has been seen. For
            // example, a.mdb at version 12 followed by b.mdb at version 14 ends with b.mdb,
            // version 14 and something to convert.
            _mdbFilePathCurrent = mdbFile;
            foundVersion = _currentDatabaseVersion;
          }
        }

        // Restores the chosen file's version, because checking later files overwrote the field.
        _currentDatabaseVersion = foundVersion;
      }
      else
      {
        throw new Exception(string.Format(Resources.TemplateMdb2XmlConverter_TemplateMdb2XmlConverter_The_given_directory___0___does_not_exist_, templateFolder));
      }
    }

    #endregion Public Constructors

    #region Public Methods

    public void Convert()
    {
      ConvertMdb2Xml(_mdbFilePathCurrent);

      var fileInfo = new FileInfo(_mdbFilePathCurrent);
      // Appends .old to the full file name, so template.mdb becomes template.mdb.old and the *.mdb
      // scan no longer finds it.
      File.Move(fileInfo.FullName, Path.Combine(fileInfo.DirectoryName, string.Format("{0}.old", fileInfo.Name)));
    }

    #endregion Public Methods

    #region Private Methods

    private void ConvertMdb2Xml(string mdbFilePath)
    {
      // The XML file takes the database's name with an .xml extension, so template.mdb gives
      // template.xml.
      ConvertMdb2Xml(mdbFilePath, Path.ChangeExtension(mdbFilePath, ".xml"));
    }

    private void ConvertMdb2Xml(string mdbFilePath, string xmlDestinationFilePath)
    {
      // Checked again here, so a file already marked deprecated or below the minimum version
      // raises the exception below instead of being converted.
      if (CheckIfIsConvertableTemplateMdb(mdbFilePath))
      {
        _mdbFilePathCurrent = mdbFilePath;

        // Create basis for template XML document
        var templateXmlDocument = CreateTemplateXmlBasis();

        // Add table rows to resulting XML from DB Template
        ConvertAppendSettingsTable2Xml(templateXmlDocument);
        ConvertAppendTable2Xml("GridTemplate", "grids", "grid", templateXmlDocument);
        ConvertAppendTable2Xml("ItemTemplate", "items", "item", templateXmlDocument);
        ConvertAppendTable2Xml("TagTemplate", "tags", "tag", templateXmlDocument);
        ConvertAppendTable2Xml("TextTemplate", "texts", "text", templateXmlDocument);

        templateXmlDocument.Save(xmlDestinationFilePath);

        // Marking the database as deprecated happens after the XML is saved, so a failed save
        // leaves the database convertible.
        MarkDatabaseAsDeprecated();

        // Clearing the field makes the next use of DbConnectionCurrent build a fresh connection.
        _dbConnectionCurrent.Close();
        _dbConnectionCurrent = null;
      }
      else
      {
        throw new Exception(string.Format(Resources.TemplateMdb2XmlConverter_ConvertMdb2Xml_The_file___0___is_not_a__template_mdb__file_, mdbFilePath));
      }
    }

    public bool CheckThrowConversionPossible()
    {
      if (HasMdbFile)
      {
        if (this._currentDatabaseVersion >= MinimumAllowedDatabaseVersion)
        {
          // The constructor only chooses a file at or above the minimum version when it is
          // convertible, so this returns true in that case.
          return _somethingToConvert;
        }

        // A database below the minimum cannot be converted here. The exception carries the version
        // found and the minimum, and Data["Path"] holds the file.
        var ex = new ApplicationException(string.Format(TemplateUpgradingResources.Str_TemplateProjectConverter_UpgradeThenOpenAgainInThisVersionOfNorvoFen, _currentDatabaseVersion, MinimumAllowedDatabaseVersion));
        ex.Data["Path"] = _mdbFilePathCurrent;
        throw ex;
      }

      // Reached when no file was chosen or the chosen file has already been renamed.
      return false;
    }

    private OleDbConnection DbConnectionCurrent
    {
      get
      {
        // A connection disposed by one of the using blocks below reports an empty connection
        // string, so the getter replaces it with a new, unopened connection to the same file.
        if (_dbConnectionCurrent == null || _dbConnectionCurrent.ConnectionString == string.Empty)
        {
          CreateDbConnection(_mdbFilePathCurrent);
        }

        return _dbConnectionCurrent;
      }
      set
      {
        _dbConnectionCurrent = value;
      }
    }

    private static int MinimumAllowedDatabaseVersion
    {
      get
      {
        // Databases whose DatabaseVersion is lower than this are rejected; files at or above it
        // are converted unless they are marked deprecated.
        return 13;
      }
    }

    private static XmlDocument CreateTemplateXmlBasis()
    {
      var doc = new XmlDocument();
      var decl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
      doc.AppendChild(decl);
      // Later steps append every section to this root element and throw when it is missing.
      var root = doc.CreateElement("template");
      root.SetAttribute("templateXmlVersion", "1.0");
      root.SetAttribute("name", "Undefined");
      doc.AppendChild(root);
      return doc;
    }

    private void ConvertAppendSettingsTable2Xml(XmlDocument xmlDocument)
    {
      // The using block disposes the shared connection at its end; the next step then gets a new
      // one from DbConnectionCurrent.
      using (var dbConnection = DbConnectionCurrent)
      {
        DbConnectionCurrent.Open();
        // Descending name order yields TemplateSettingsXml before DatabaseVersion, so
        // template/settings already exists when the version element is appended under it.
        using (var oleDbDataReader = CreateDataReader("SELECT * from Settings ORDER BY NAME DESC", DbConnectionCurrent))
        {
          while (oleDbDataReader.Read())
          {
            switch (oleDbDataReader["Name"].ToString())
            {
              case "TemplateSettingsXml":
                {
                  // Subsettings
                  var tempSettings = new XmlDocument();
                  tempSettings.LoadXml(oleDbDataReader["Value"].ToString());
                  var settingsTempSubBranch = tempSettings.SelectSingleNode("settings");
                  if (settingsTempSubBranch == null)
                  {
                    // This continue applies to the while loop, so a settings value without a
                    // settings root is skipped and nothing from it is imported.
                    continue;
                  }

                  var temp = xmlDocument.ImportNode(settingsTempSubBranch, true);
                  if (xmlDocument.DocumentElement == null)
                  {
                    throw new Exception("No root element found in given XML.");
                  }

                  xmlDocument.DocumentElement.AppendChild(temp);
                  break;
                }
              case "DatabaseVersion":
                {
                  var version = xmlDocument.CreateElement("databaseversion");
                  version.InnerText = oleDbDataReader["Value"].ToString();
                  xmlDocument.SelectSingleNode("template/settings").AppendChild(version);
                }
                break;
            }
          }
        }
      }
    }

    private void ConvertAppendTable2Xml(string tableName, string designatedMasterElementName, string designatedSubElementName, XmlDocument xmlDocument)
    {
      var tableRoot = xmlDocument.CreateElement(designatedMasterElementName);

      using (var dbConnection = DbConnectionCurrent)
      {
        DbConnectionCurrent.Open();
        using (var oleDbDataReader = CreateDataReader(string.Format("SELECT * FROM {0}", tableName), DbConnectionCurrent))
        {
          while (oleDbDataReader.Read())
          {
            var row = xmlDocument.CreateElement(designatedSubElementName);
            for (int cntFields = 0; cntFields < oleDbDataReader.FieldCount; cntFields++)
            {
              var fieldName = oleDbDataReader.GetName(cntFields).ToLowerInvariant();
              var fieldContent = oleDbDataReader[cntFields].ToString();
              // These three columns become attributes of the row element. Every other column
              // becomes a child element named after the lowercased column, holding the value's
              // text as CDATA. For example, a GridTemplate row with Name Header and Content
              // <b>x</b> yields a grid element with name="Header" and a content child whose CDATA
              // is <b>x</b>.
              if (fieldName == "type" || fieldName == "name" || fieldName == "articlestyle")
              {
                row.SetAttribute(fieldName, fieldContent);
              }
              else
              {
                var col = xmlDocument.CreateElement(fieldName);
                var cdata = xmlDocument.CreateCDataSection(fieldContent);
                col.AppendChild(cdata);
                row.AppendChild(col);
              }
            }

            tableRoot.AppendChild(row);
          }
        }
      }

      if (xmlDocument.DocumentElement == null)
      {
        throw new Exception(Resources.TemplateMdb2XmlConverter_ConvertAppendTable2Xml_No_root_element_found_in_the_given_XML_);
      }

      // The section is appended even when the table has no rows, which gives an empty element such
      // as grids.
      xmlDocument.DocumentElement.AppendChild(tableRoot);
    }

    private void MarkDatabaseAsDeprecated()
    {
      using (var dbConnection = DbConnectionCurrent)
      {
        DbConnectionCurrent.Open();
        // Inserts three positional values into Settings. The new DatabaseDeprecated row makes
        // CheckIfIsConvertableTemplateMdb return false for this file from then on.
        var command = new OleDbCommand("INSERT INTO Settings VALUES ('', 'DatabaseDeprecated', '1');",
                                        DbConnectionCurrent);
        command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Returns true only when Settings holds a TemplateSettingsXml row, a DatabaseVersion of at
    /// least the minimum and no DatabaseDeprecated row. It uses its own connection, not
    /// DbConnectionCurrent, and writes _currentDatabaseVersion whenever the first row exists.
    /// </summary>
    private bool CheckIfIsConvertableTemplateMdb(string mdbFilePath)
    {
      var result = false;
      var connectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}", mdbFilePath);
      using (var dbConnection = new OleDbConnection(connectionString))
      {
        dbConnection.Open();
        bool hasTemplateSettings;
        using (var oleDbDataReader = CreateDataReader("SELECT * FROM Settings WHERE Name='TemplateSettingsXml'", dbConnection))
        {
          oleDbDataReader.Read();
          // Only whether the query matched anything is used; the row's content is not read.
          hasTemplateSettings = oleDbDataReader.HasRows;
        }

        if (hasTemplateSettings)
        {
          using (var versionReader = CreateDataReader("SELECT * FROM Settings WHERE Name='DatabaseVersion'", dbConnection))
          {
            versionReader.Read();
            var versionDb = ConvertHelper.ToInt32(versionReader["Value"]);
            _currentDatabaseVersion = versionDb;
            if (versionDb >= MinimumAllowedDatabaseVersion)
            {
              using (var deprecatedReader = CreateDataReader("SELECT * FROM Settings WHERE Name='DatabaseDeprecated'", dbConnection))
              {
                deprecatedReader.Read();
                if (deprecatedReader.HasRows == false)
                {
                  result = true;
                }
              }
            }
          }
        }
      }

      return result;
    }

    private static OleDbDataReader CreateDataReader(string sql, OleDbConnection connection)
    {
      // Expects an open connection; the caller's using block disposes the returned reader.
      var command = new OleDbCommand(sql, connection);
      var oleDbDataReader = command.ExecuteReader();
      return oleDbDataReader;
    }

    private void CreateDbConnection(string mdbFilePath)
    {
      var connectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}", mdbFilePath);
      var dbConnection = new OleDbConnection(connectionString);

      // Only builds the connection, and each caller opens it itself.
      DbConnectionCurrent = dbConnection;
    }

    #endregion Private Methods

    #region Implementation of IDisposable

    public void Dispose()
    {
      // Calls after the first one do nothing.
      if (!_disposed)
      {
        // Cleanup
        if (_dbConnectionCurrent != null)
        {
          _dbConnectionCurrent.Dispose();
        }

        _disposed = true;
      }
    }

    #endregion
  }
}
