/*
 * Describes a VistaDB database as the target of a project move. It holds the connection string and
 * a querier for it, lists the foreign-key constraints, supplies the SQL scripts stored as
 * resources, resets the project configuration and passes the Access database file to MakeOldFile.
 * Every Initialize overload funnels into the SmartConnectionString one, which must run before
 * DataQuerier, DataUpdaterInfo or GetAllForeignKeys are used, since those stay null until then.
 */
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;
using Ralvenor.VoyagerLibrary.Data.Base;
using VistaDB.Diagnostic;
using Ralvenor.VoyagerLibrary.Logging;
using VistaDB.Provider;
using System.Data;
using NorvoFen.LegacyRuntimeBase.Data.VistaDB;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBase.Data;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using System;
using System.Collections.Generic;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving
{
    public class VistaDBMoveConfiguration : IMoveConfiguration, IDisposable
    {
        private bool _isLegacyConverterMode;

        /// <summary>
        /// Static accessor returning the bytes of an empty VistaDB database kept in the resources.
        /// </summary>
        public static byte[] EmptyVistaDB
        {
            get { return Properties.Resources.EmptyVistaDB; }
        }

        public AdoNetUpdaterInformation DataUpdaterInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// The four move scripts come from resources, numbered for tables, views, foreign keys and
        /// identities.
        /// </summary>
        public string Sql1Tables { get { return Properties.Resources.Str_ProjectMover_VistaDB_1_Tables; } }
        public string Sql2Views { get { return Properties.Resources.Str_ProjectMover_VistaDB_2_Views; } }
        public string Sql3ForeignKeys { get { return Properties.Resources.Str_ProjectMover_VistaDB_3_ForeignKeys; } }
        public string Sql4Identities { get { return Properties.Resources.Str_ProjectMover_VistaDB_4_Identities; } }

        void IDisposable.Dispose()
        {
            // nothtin' to do
        }

        public SmartConnectionString ConnectionString
        {
            get;
            private set;
        }

        public IAdoNetQuerier DataQuerier
        {
            get;
            private set;
        }

        public void SetLegacyConverterMode(bool isLegacyConverterMode)
        {
            this._isLegacyConverterMode = isLegacyConverterMode;
        }

        public ForeignKeyInfos[] GetAllForeignKeys()
        {
            List<ForeignKeyInfos> constraints = new List<ForeignKeyInfos>();

            // Rows of the VistaDB schema view with typeid 7 are taken as foreign-key constraints;
            // each row's reference value is then matched against the objectId of a typeid 1 row to
            // get a table name, one extra query per constraint.
            DataTable table = DataQuerier.ExecuteTable("select * from [database schema] where typeid = 7");

            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    // see: http://help.vistadb.net/default.aspx?ReadFile=helpnet_database_schema_view.html

                    string name;
                    DBHelper.ReadField(out name, row["name"]);

                    string tableName = DBHelper.ReadFieldString(DataQuerier.ExecuteValue(string.Format(@"select name from [database schema] 
									where typeid = 1 AND objectId= {0}", row["reference"])));

                    // Names are trimmed before storing, so callers get them without surrounding
                    // whitespace.
                    constraints.Add(new ForeignKeyInfos { ConstraintName = name.Trim(), TableName = tableName.Trim() });
                }
            }

            return constraints.ToArray();
        }

        /// <summary>
        /// Clears any alternative provider and connection string and resets pool guarding to
        /// Default, then persists the file with Store; the clearing must come before Store or the
        /// old values would be saved.
        /// </summary>
        public void AdjustProjectConfiguration(WebProjectSettingsConfigurationFile configSettings)
        {
            configSettings.AlternativeConnectionStringProviderName = null;
            configSettings.RawAlternativeConnectionString = null;
            configSettings.UseConnectionPoolGuard = ConnectionPoolGuardUsage.Default;
            configSettings.Store();
        }

        public void RemoveOtherDatabases(string webProjectFolderPath)
        {
            // All connections will be closed now, but to make sure 
            // we do this to be sure.
            // else mobile access database will be corrupted on next use
            ConnectionPoolGuardingAccessMdbConnection.CloseAll();

            var pathAccessMdb = ZlpPathHelper.Combine(webProjectFolderPath, "web\\web.mdb");

            ProducerFileHelper.MakeOldFile(pathAccessMdb);
        }

        public IMoveConfiguration Initialize(System.Data.Common.DbConnectionStringBuilder connectionStringBuilder)
        {
            // The builder is reduced to its string form and parsed again into a
            // SmartConnectionString through the string overload.
            var conStr = connectionStringBuilder.ConnectionString;
            return Initialize(conStr);
        }

        public IMoveConfiguration Initialize(SmartConnectionString connectionString)
        {
            // The caller's value is kept as ConnectionString, while the querier gets a new
            // SmartConnectionString constructed from it.
            this.ConnectionString = connectionString;
            var adjustedConnectionString = new SmartConnectionString(connectionString);


            this.DataQuerier = new AdoNetVistaDBQuerier();
            this.DataQuerier.Initialize(null);
            this.DataQuerier.ConnectionString = adjustedConnectionString;

            this.DataUpdaterInfo = new AdoNetUpdaterInformation(false);

            return this;
        }

        #region IMoveConfiguration Members

        public IMoveConfiguration Initialize(string connectionString)
        {
            var adjustedConnectionString = new SmartConnectionString(connectionString);

            return Initialize(adjustedConnectionString);
        }

        #endregion
    }
}
