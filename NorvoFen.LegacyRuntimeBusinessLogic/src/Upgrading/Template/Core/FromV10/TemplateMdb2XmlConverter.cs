/*
 * Converts a template stored as an Access database (.mdb, opened through the Jet OLE DB provider)
 * into the XML template format. The constructor picks one .mdb from the folder and records its
 * database version. CheckThrowConversionPossible then reports whether that file can be converted,
 * or throws if it is too old. Convert writes the XML beside it and renames the database.
 * Conversion copies the Settings table and four template tables into one XmlDocument, then inserts
 * a DatabaseDeprecated marker so the file no longer passes the convertibility check.
 */
using System;
using System.Data.OleDb;
using System.IO;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV10
{
	public class TemplateMdb2XmlConverter : IDisposable
	{
		private readonly bool _somethingToConvert;
		/// <summary>
		/// Written as a side effect of checkIfIsConvertableTemplateMdb; after construction it holds
		/// the version of the chosen file, e.g. 12 for a too old one, which
		/// CheckThrowConversionPossible compares with 13.
		/// </summary>
		private int _currentDatabaseVersion;
		private OleDbConnection _dbConnectionCurrent;
		private bool _disposed;
		private string _mdbFilePathCurrent;

		public TemplateMdb2XmlConverter(ZlpDirectoryInfo templateFolder)
		{
			if (templateFolder.Exists)
			{
				var fis = templateFolder.GetFiles("*.mdb", SearchOption.TopDirectoryOnly);
				var foundVersion = minimumAllowedDatabaseVersion;
				foreach (var fi in fis)
				{
					// Reset before each check, because checkIfIsConvertableTemplateMdb only
					// overwrites the version when the file has a TemplateSettingsXml row; a file
					// without one keeps 13, so it is neither chosen nor kept as too old.
					this._currentDatabaseVersion = minimumAllowedDatabaseVersion;
					// When several mdb files qualify, the last one enumerated wins, because each
					// match overwrites the stored path. Without one, a too old file is kept so
					// CheckThrowConversionPossible can report it.
					if (this.checkIfIsConvertableTemplateMdb(fi.FullName))
					{
						this._somethingToConvert = true;
						this._mdbFilePathCurrent = fi.FullName;
						foundVersion = this._currentDatabaseVersion;
					}
					else if (!this._somethingToConvert && this._currentDatabaseVersion < minimumAllowedDatabaseVersion)
					{
						this._mdbFilePathCurrent = fi.FullName;
						foundVersion = this._currentDatabaseVersion;
					}
				}

				this._currentDatabaseVersion = foundVersion;
			}
			else
			{
				throw new Exception(
					String.Format(
						TemplateUpgradingResources.DirectoryDoesNotExist,
						templateFolder));
			}
		}

		public bool HasMdbFile => this._mdbFilePathCurrent != null && ZlpIOHelper.FileExists(this._mdbFilePathCurrent);

		private OleDbConnection dbConnectionCurrent
		{
			get
			{
				// Each using block below disposes this shared connection, which leaves its
				// connection string empty, so the next access builds a new connection instead of
				// reusing the disposed one.
				if (this._dbConnectionCurrent == null || this._dbConnectionCurrent.ConnectionString == string.Empty)
				{
					this.createDbConnection(this._mdbFilePathCurrent);
				}

				return this._dbConnectionCurrent;
			}
			set => this._dbConnectionCurrent = value;
		}

		private static int minimumAllowedDatabaseVersion => 13;

		#region IDisposable Members

		/// <summary>
		/// Explicit implementation, so callers must dispose through IDisposable, for example with a
		/// using statement; calls after the first do nothing.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (!this._disposed)
			{
				this._dbConnectionCurrent?.Dispose();

				this._disposed = true;
			}
		}

		#endregion

		#region ITemplateMdb2XmlConverter

		/// <summary>
		/// Expects CheckThrowConversionPossible to have returned true; otherwise the check inside
		/// convertMdb2Xml throws. For a.mdb the XML goes to a.zptpl and the database moves to
		/// a.mdb.old, or to a.mdb.&lt;guid&gt;.old when that name is taken, so an earlier backup is
		/// not overwritten.
		/// </summary>
		public void Convert(Cancelable progress)
		{
			this.convertMdb2Xml(this._mdbFilePathCurrent, progress);
			var fiMdb = new ZlpFileInfo(this._mdbFilePathCurrent);
			var tmdbPathTargetOld = ZlpPathHelper.Combine(fiMdb.DirectoryName, $"{fiMdb.Name}.old");
			if (ZlpIOHelper.FileExists(tmdbPathTargetOld))
			{
				tmdbPathTargetOld = ZlpPathHelper.Combine(
					fiMdb.DirectoryName,
					$"{fiMdb.Name}.{Guid.NewGuid()}.old");
			}

			ZlpIOHelper.MoveFile(fiMdb.FullName, tmdbPathTargetOld);
		}

		#region methods

		private void convertMdb2Xml(string mdbFilePath, Cancelable progress)
		{
			this.convertMdb2Xml(mdbFilePath, ZlpPathHelper.ChangeExtension(mdbFilePath, ".zptpl"), progress);
		}

		private void convertMdb2Xml(string mdbFilePath, string xmlDestinationFilePath, Cancelable progress)
		{
			// Repeats the convertibility check, so a file already marked deprecated is rejected
			// here rather than converted twice.
			if (this.checkIfIsConvertableTemplateMdb(mdbFilePath))
			{
				this._mdbFilePathCurrent = mdbFilePath;
				var xmlDocument = createTemplateXmlBasis();

				// Cancellation is checked here and before each table; a cancel throws before the
				// XML is saved, so no partial template file is written.
				CancelHelper.CheckThrowCancel(progress);

				this.convertAppendSettingsTable2Xml(xmlDocument);

				this.convertAppendTable2Xml("GridTemplate", "grids", "grid", xmlDocument, progress);
				this.convertAppendTable2Xml("ItemTemplate", "items", "item", xmlDocument, progress);
				this.convertAppendTable2Xml("TagTemplate", "tags", "tag", xmlDocument, progress);
				this.convertAppendTable2Xml("TextTemplate", "texts", "text", xmlDocument, progress);

				// The XML is saved before the database is marked deprecated, so a failure while
				// saving leaves the database convertible.
				xmlDocument.Save(xmlDestinationFilePath);

				this.markDatabaseAsDeprecated();

				// The using blocks have already disposed the connection; clearing the field makes
				// the next access build a new one.
				this._dbConnectionCurrent.Close();
				this._dbConnectionCurrent = null;
			}
			else
			{
				throw new Exception(string.Format(TemplateUpgradingResources.NoTemplateMdbFile, mdbFilePath));
			}
		}

		/// <summary>
		/// Returns false when no .mdb was kept and true when the chosen file is convertible; a file
		/// kept only because its version is below 13 makes it throw an ApplicationException
		/// carrying the file path in Data["Path"].
		/// </summary>
		public bool CheckThrowConversionPossible()
		{
			if (this.HasMdbFile)
			{
				if (this._currentDatabaseVersion < minimumAllowedDatabaseVersion)
				{
					var appEx =
						new ApplicationException(string.Format(
												TemplateUpgradingResources.OpenInPreviousVersion,
												_currentDatabaseVersion, minimumAllowedDatabaseVersion));
					appEx.Data["Path"] = this._mdbFilePathCurrent;
					throw appEx;
				}

				return this._somethingToConvert;
			}

			return false;
		}

		private static XmlDocument createTemplateXmlBasis()
		{
			var doc = new XmlDocument();

			// adding declaration
			XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0", "utf-8", null);
			doc.AppendChild(declaration);

			// adding template root node
			XmlElement element = doc.CreateElement("template");
			element.SetAttribute("templateXmlVersion", "1.0");
			element.SetAttribute("name", "Undefined");
			doc.AppendChild(element);

			return doc;
		}

		private void convertAppendSettingsTable2Xml(XmlDocument xmlDocument)
		{
			using (var connection = this.dbConnectionCurrent)
			{
				this.dbConnectionCurrent.Open();

				// Descending name order returns TemplateSettingsXml before DatabaseVersion, so the
				// settings element exists when the version is appended to template/settings;
				// without it the version is silently dropped.
				var dr = createDataReader("SELECT * from Settings ORDER BY NAME DESC", this.dbConnectionCurrent);
				using (dr)
				{
					while (dr.Read())
					{
						switch (dr["Name"].ToString())
						{
							case "TemplateSettingsXml":
								{
									// templatesettings aus dem Text stammen aus dem Projekt-wizard
									var settingsDocument = new XmlDocument();
									settingsDocument.LoadXml(dr["Value"].ToString());
									// Settings XML without a top-level settings element is
									// skipped; malformed XML makes LoadXml throw.
									var settingsNodeParent = settingsDocument.SelectSingleNode("settings");
									if (settingsNodeParent == null)
									{
										continue;
									}

									XmlNode settingsImportedNode =
										xmlDocument.ImportNode(settingsNodeParent, true);

									if (xmlDocument.DocumentElement == null)
									{
										throw new Exception(TemplateUpgradingResources.NoRootXmlElement);
									}

									xmlDocument.DocumentElement.AppendChild(settingsImportedNode);
									break;
								}
							case "DatabaseVersion":
								{
									XmlElement node = xmlDocument.CreateElement("databaseversion");
									node.InnerText = dr["Value"].ToString();
									XmlNode settingsNode = xmlDocument.SelectSingleNode("template/settings");
									settingsNode?.AppendChild(node);

									break;
								}
						}
					}
				}
			}
		}

		/// <summary>
		/// Appends one master element per table with one sub element per row, even for an empty
		/// table. Columns named type, name or articlestyle become attributes, all others child
		/// elements holding CDATA, so a row Name=Header, Width=10 becomes &lt;grid
		/// name="Header"&gt;&lt;width&gt;&lt;![CDATA[10]]&gt;&lt;/width&gt;&lt;/grid&gt;.
		/// </summary>
		private void convertAppendTable2Xml(
			string tableName,
			string designatedMasterElementName,
			string designatedSubElementName,
			XmlDocument xmlDocument, Cancelable progress)
		{
			CancelHelper.CheckThrowCancel(progress);

			var ndGrids = xmlDocument.CreateElement(designatedMasterElementName);
			using (var connection = this.dbConnectionCurrent)
			{
				this.dbConnectionCurrent.Open();
				var dr =
					createDataReader(
						$"SELECT * FROM {tableName}",
						this.dbConnectionCurrent);

				using (dr)
				{
					// Iterate over all rows
					while (dr.Read())
					{
						var ndGrid = xmlDocument.CreateElement(designatedSubElementName);

						// Iterate over all fields to save all properties of the item/grid/tag...
						for (var iCell = 0; iCell < dr.FieldCount; iCell++)
						{
							// lowercase names, also new gridobject fields in the future will get a new field in the db in V10 and this field will be saved then too
							var fieldName = dr.GetName(iCell).ToLowerInvariant();
							var fieldValue = dr[iCell].ToString();

							if ((fieldName == "type") || (fieldName == "name")
								|| (fieldName == "articlestyle"))
							{
								ndGrid.SetAttribute(fieldName, fieldValue);
							}
							else
							{
								var nd = xmlDocument.CreateElement(fieldName);
								nd.AppendChild(xmlDocument.CreateCDataSection(fieldValue));
								ndGrid.AppendChild(nd);
							}
						}

						ndGrids.AppendChild(ndGrid);
					}
				}
			}
			if (xmlDocument.DocumentElement == null)
			{
				throw new Exception(TemplateUpgradingResources.NoRootXmlElement);
			}

			xmlDocument.DocumentElement.AppendChild(ndGrids);
		}

		/// <summary>
		/// Adds a Settings row named DatabaseDeprecated with value 1;
		/// checkIfIsConvertableTemplateMdb rejects any file holding such a row, so a converted
		/// database is not picked up again.
		/// </summary>
		private void markDatabaseAsDeprecated()
		{
			using (var connection = this.dbConnectionCurrent)
			{
				this.dbConnectionCurrent.Open();

				var cmd = new OleDbCommand(
					"INSERT INTO Settings VALUES ('', 'DatabaseDeprecated', '1');",
					this.dbConnectionCurrent);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Uses its own short-lived connection. A file passes only if Settings has a
		/// TemplateSettingsXml row, a DatabaseVersion of at least 13 and no DatabaseDeprecated row;
		/// the version is stored whenever TemplateSettingsXml exists, so version 12 returns false
		/// but leaves 12 for the constructor.
		/// </summary>
		private bool checkIfIsConvertableTemplateMdb(string mdbFilePath)
		{
			var createTemplateXml = false;

			var connString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}", mdbFilePath);
			using (var conn = new OleDbConnection(connString))
			{
				conn.Open();

				OleDbDataReader dr;
				bool hasTemplateSettings;
				using (dr = createDataReader("SELECT * FROM Settings WHERE Name='TemplateSettingsXml'", conn))
				{
					dr.Read();
					hasTemplateSettings = dr.HasRows;
				}

				if (hasTemplateSettings)
				{
					using (dr = createDataReader("SELECT * FROM Settings WHERE Name='DatabaseVersion'", conn))
					{
						dr.Read();
						int dbVersion = ConvertHelper.ToInt32(dr["Value"]);
						this._currentDatabaseVersion = dbVersion;
						if (dbVersion >= minimumAllowedDatabaseVersion)
						{
							using (dr = createDataReader("SELECT * FROM Settings WHERE Name='DatabaseDeprecated'", conn))
							{
								dr.Read();
								if (!dr.HasRows)
								{
									createTemplateXml = true;
								}
							}
						}
					}
				}
			}

			return createTemplateXml;
		}

		/// <summary>
		/// The caller owns the returned reader and disposes it; the connection must already be
		/// open.
		/// </summary>
		private static OleDbDataReader createDataReader(string sql, OleDbConnection connection)
		{
			var command = new OleDbCommand(sql, connection);
			OleDbDataReader dr = command.ExecuteReader();
			return dr;
		}

		private void createDbConnection(string mdbFilePath)
		{
			var connString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}", mdbFilePath);
			this.dbConnectionCurrent = new OleDbConnection(connString);
		}

		#endregion

		#endregion
	}
}
