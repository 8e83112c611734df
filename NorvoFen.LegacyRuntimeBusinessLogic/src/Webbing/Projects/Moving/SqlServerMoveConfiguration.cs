/*
 * Supplies the SQL Server side of a project move. It provides the scripts that build tables,
 * views, foreign keys and identities, a querier bound to a connection string, and the steps that
 * point the project settings at the server and retire the local database files. Initialize must be
 * called before DataQuerier or ConnectionString is used, because both stay null until then.
 * SetLegacyConverterMode chooses between two script sets, and the choice is applied each time a
 * script property is read.
 */
#region Using directives
using System;
using System.Data;
using System.Data.Common;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Sql;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using Ralvenor.VoyagerLibrary.Data.Caching;
#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving
{
	/// <summary>
	/// Represents a concrete move configuration for SQL Server.
	/// </summary>
	public class SqlServerMoveConfiguration : IMoveConfiguration
	{
	    /// <summary>
	    /// Read on every script property access, so changing it affects only later reads.
	    /// </summary>
	    private bool _isLegacyConverterMode;

	    /// <summary>
		/// Gets the database updater information.
		/// </summary>
		public AdoNetUpdaterInformation DataUpdaterInfo { get; private set; }

	    public string Sql1Tables
	    {
	        get
	        {
	            return _isLegacyConverterMode ? Properties.Resources.Str_ProjectMover_SqlServerLegacyConverter_1_Tables : Properties.Resources.Str_ProjectMover_SqlServer_1_Tables;
	        }
	    }

	    public string Sql2Views
	    {
	        get
	        {
	            return _isLegacyConverterMode ? Properties.Resources.Str_ProjectMover_SqlServerLegacyConverter_2_Views : Properties.Resources.Str_ProjectMover_SqlServer_2_Views;
	        }
	    }

	    public string Sql3ForeignKeys
	    {
	        get
	        {
	            return _isLegacyConverterMode ? Properties.Resources.Str_ProjectMover_SqlServerLegacyConverter_3_ForeignKeys : Properties.Resources.Str_ProjectMover_SqlServer_3_ForeignKeys;
	        }
	    }

	    public string Sql4Identities
	    {
	        get
	        {
	            return _isLegacyConverterMode ? Properties.Resources.Str_ProjectMover_SqlServerLegacyConverter_4_Identities : Properties.Resources.Str_ProjectMover_SqlServer_4_Identities;
	        }
	    }

	    /// <summary>
	    /// Nothing is released here; the querier created in Initialize is not disposed.
	    /// </summary>
	    void IDisposable.Dispose()
		{
		}

		/// <summary>
		/// Gets the connection string of the database.
		/// </summary>
		public SmartConnectionString ConnectionString { get; private set; }

		/// <summary>
		/// Gets the data querier.
		/// </summary>
		public IAdoNetQuerier DataQuerier { get; private set; }

        public void SetLegacyConverterMode(bool isLegacyConverterMode)
        {
            _isLegacyConverterMode = isLegacyConverterMode;
        }

        public ForeignKeyInfos[] GetAllForeignKeys()
        {
            // The catalogue query returns one row for each column pair of each foreign key,
            // ordered by constraint name.
            DataTable table = DataQuerier.ExecuteTable(@"SELECT 
						o1.name AS Referencing_Object_name, 
						c1.name AS referencing_column_Name, 
						o2.name AS Referenced_Object_name, 
						c2.name AS Referenced_Column_Name,
						s.name AS Constraint_name
					FROM sys.sysforeignkeys AS fk INNER JOIN
						sys.sysobjects AS o1 ON fk.fkeyid = o1.id INNER JOIN
						sys.sysobjects AS o2 ON fk.rkeyid = o2.id INNER JOIN
						sys.syscolumns AS c1 ON c1.id = o1.id AND c1.colid = fk.fkey INNER JOIN
						sys.syscolumns AS c2 ON c2.id = o2.id AND c2.colid = fk.rkey INNER JOIN
						sys.sysobjects AS s ON fk.constid = s.id
					ORDER BY Constraint_name");

            System.Collections.Generic.List<ForeignKeyInfos> fkInfos = new System.Collections.Generic.List<ForeignKeyInfos>();

            if (table != null)
            {
                foreach (DataRow dataRow in table.Rows)
                {
                    ForeignKeyInfos fkInfo = new ForeignKeyInfos
                                                 {
                                                     TableName = DBHelper.ReadFieldString(dataRow["Referencing_Object_name"]),
                                                     ConstraintName = DBHelper.ReadFieldString(dataRow["Constraint_name"])
                                                 };

                    // Rows from multi-column keys are collapsed: a key on two columns yields two
                    // rows but one entry, matched on both table and constraint name.
                    if (!fkInfos.Exists(f => f.TableName == fkInfo.TableName && f.ConstraintName == fkInfo.ConstraintName))
                    {
                        fkInfos.Add(fkInfo);
                    }
                }
            }

            return fkInfos.ToArray();
        }

        public void AdjustProjectConfiguration(WebProjectSettingsConfigurationFile configSettings)
        {
            // A throwaway SQL Server database information object is built only to read its
            // provider name.
            configSettings.AlternativeConnectionStringProviderName = new ProjectDatabaseInformationSqlServer(null, null, null).ProviderName;

            configSettings.RawAlternativeConnectionString = DataQuerier.ConnectionString.ConnectionString;

            configSettings.UseConnectionPoolGuard = ConnectionPoolGuardUsage.Default;

            configSettings.Store();
        }

        public void RemoveOtherDatabases(string webProjectFolderPath)
        {
            // Open Access connections are closed first so the old .mdb file is not in use when it
            // is handed to MakeOldFile.
            ConnectionPoolGuardingAccessMdbConnection.CloseAll();

            // Both the VistaDB and the Access paths under the web subfolder are passed on, with no
            // existence check made here.
            string vdb4FilePath = ZlpPathHelper.Combine(webProjectFolderPath, "web\\web.vdb4");

	        ProducerFileHelper.MakeOldFile(vdb4FilePath);

            string mdbFilePath = ZlpPathHelper.Combine(webProjectFolderPath, "web\\web.mdb");

            ProducerFileHelper.MakeOldFile(mdbFilePath);
        }

        /// <summary>
        /// All three overloads end in the SmartConnectionString overload, which builds a new
        /// AdoNetSqlQuerier and returns this for chaining.
        /// </summary>
        public IMoveConfiguration Initialize(DbConnectionStringBuilder connectionStringBuilder)
        {
            string connectionString = connectionStringBuilder.ConnectionString;

            return Initialize(connectionString);
        }

	    public IMoveConfiguration Initialize(SmartConnectionString connectionString)
	    {
	        ConnectionString = connectionString;

	        DataQuerier = new AdoNetSqlQuerier();

	        DataQuerier.Initialize(null);

	        DataQuerier.ConnectionString = connectionString;

	        DataUpdaterInfo = new AdoNetUpdaterInformation(false);

	        return this;
	    }

	    public IMoveConfiguration Initialize(string connectionString)
	    {
	        SmartConnectionString csb = new SmartConnectionString(connectionString);

	        return Initialize(csb);
	    }
	}
}
