/*
 * Fills a DataSet from a SQL Server Compact query or stored procedure through a SqlCeDataAdapter,
 * and attaches a SqlCeCommandBuilder so that changes to that DataSet can later be written back.
 * Constructors pass the querier, and optionally updater information, to the base class, may call
 * Initialize with cache settings, and then hand off to an Open overload. The overloads that build
 * a connection or take one from a transaction scope pass it on to one of the two DbConnection
 * overloads. Those record the connection string, rewrite boolean values in the SQL through
 * CSManager, build the adapter and command builder, forward row update events to the base handlers
 * and fill a new DataSet.
 */
namespace NorvoFen.RuntimeBase.Code.Data.SqlCE
{
    #region Using Directives

    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlServerCe;
    using System.Runtime.InteropServices;

    using Zeta.EnterpriseLibrary.Data;
    using Zeta.EnterpriseLibrary.Data.Base;
    using Zeta.EnterpriseLibrary.Data.Caching;
    using Zeta.EnterpriseLibrary.Data.Common;

    #endregion

    #region AdoNetSqlCEUpdater

    /// <summary>
    /// Excluded from COM visibility; the four generic arguments tie the base class to the SQL
    /// Server Compact command, connection, adapter and parameter types.
    /// </summary>
    [ComVisible(false)]
    public sealed class AdoNetSqlCEUpdater :
        AdoNetBaseUpdater<SqlCeCommand,
        SqlCeConnection,
        SqlCeDataAdapter,
        SqlCeParameter>
    {
        #region Construction

        /// <summary>
        /// In the cache-aware constructors, Initialize receives the cache manager and cache
        /// information before Open, so whatever it sets up is in place when the data is filled. The
        /// overloads differ only in which Open they call.
        /// </summary>
        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation) : base(associatedQuerier)
        {
            Initialize(cacheManager, cacheInformation);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, string query)
            : base(associatedQuerier)
        {
            Initialize(cacheManager, cacheInformation);
            // No Open(string) is declared in this class, so this single-argument call resolves to
            // the base class.
            Open(query);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, SmartConnectionString connectionString,
            string query)
            : base(associatedQuerier)
        {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, query);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, string spName,
            IAdoNetParameterCollection spParameters)
            : base(associatedQuerier)
        {
            Initialize(cacheManager, cacheInformation);
            Open(spName, spParameters);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, SmartConnectionString connectionString,
            string spName, IAdoNetParameterCollection spParameters)
            : base(associatedQuerier)
        {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, spName, spParameters);
        }

        /// <summary>
        /// The constructors without cache arguments skip Initialize and open immediately.
        /// </summary>
        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, string query) : base(associatedQuerier)
        {
            Open(query);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string query)
            : base(associatedQuerier)
        {
            Open(connectionString, query);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, string spName, IAdoNetParameterCollection spParameters)
            : base(associatedQuerier)
        {
            Open(spName, spParameters);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string spName,
            IAdoNetParameterCollection spParameters)
            : base(associatedQuerier)
        {
            Open(connectionString, spName, spParameters);
        }

        #region with AdoNetUpdaterInformation

        /// <summary>
        /// These follow the same patterns as the constructors above, except that the base class
        /// also receives the AdoNetUpdaterInformation.
        /// </summary>
        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, string query,AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
            Open(query);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, SmartConnectionString connectionString,
            string query, AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, query);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, string spName,
            IAdoNetParameterCollection spParameters, AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
            Open(spName, spParameters);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, SmartConnectionString connectionString,
            string spName, IAdoNetParameterCollection spParameters,
            AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, spName, spParameters);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, string query,
            AdoNetUpdaterInformation updaterInformation) : base(associatedQuerier, updaterInformation)
        {
            Open(query);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString,
            string query, AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Open(connectionString, query);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, string spName,
            IAdoNetParameterCollection spParameters, AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Open(spName, spParameters);
        }

        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string spName,
            IAdoNetParameterCollection spParameters, AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Open(connectionString, spName, spParameters);
        }
        #endregion With AdoNetUpdaterInformation

        /// <summary>
        /// Creates an updater with nothing loaded; an Open overload must be called before the
        /// DataSet, adapter and command builder exist.
        /// </summary>
        public AdoNetSqlCEUpdater(IAdoNetQuerier associatedQuerier) : base(associatedQuerier)
        {
        }

        #endregion

        #region IAdoNetUpdater Members

        public override void Open(DataCacheInformation cacheInformation, string sql)
        {
            // This Initialize overload takes the cache information and a transaction scope, which
            // is null when no scope is involved, and runs before the fill.
            Initialize(cacheInformation, null);
            Open(sql);
        }

        public override void Open(DataCacheInformation cacheInformation, string spName,
            IAdoNetParameterCollection spParameters)
        {
            Initialize(cacheInformation, null);
            Open(spName, spParameters);
        }

        public override void Open(DataCacheInformation cacheInformation, IAdoNetTransactionScope transactionScope,
            string spName, IAdoNetParameterCollection spParameters)
        {
            // The same scope goes to Initialize and to Open, so the cache setup and the fill both
            // refer to that scope.
            Initialize(cacheInformation, transactionScope);
            Open(transactionScope, spName, spParameters);
        }

        public override void Open(DataCacheInformation cacheInformation, IAdoNetTransactionScope transactionScope,
            string query)
        {
            Initialize(cacheInformation, transactionScope);
            Open(transactionScope, query);
        }

        public override void Open(IAdoNetTransactionScope transactionScope, string spName,
            IAdoNetParameterCollection spParameters)
        {
            // The updater is associated with the scope before its connection is taken, so the fill
            // runs on the connection the scope supplies rather than on a new one.
            AssociateWithTransactionScope(transactionScope);
            Open(transactionScope.GetConnection(), spName, spParameters);
        }

        public override void Open(IAdoNetTransactionScope transactionScope, string query)
        {
            AssociateWithTransactionScope(transactionScope);
            Open(transactionScope.GetConnection(), query);
        }

        public override void Open(SmartConnectionString connectionString, string query)
        {
            // Each call creates a new SqlCeConnection from the string, unopened; the query
            // overload leaves the opening and closing to Fill.
            Open(new SqlCeConnection(connectionString.ConnectionString), query);
        }

        /// <summary>
        /// Loads the rows of a SQL query. ConnectionString must be assigned first because the
        /// boolean rewrite looks it up through CSManager, and _query keeps the query as passed,
        /// before that rewrite. The opening trace runs before the try and uses the DataSet the
        /// updater held before this call. The error trace and the closing trace see the rewritten
        /// query.
        /// </summary>
        public void Open(DbConnection connection, string query)
        {
            // remember connectionString
            ConnectionString = new SmartConnectionString(connection.ConnectionString);

            // remember sql
            _query = query;

            // Trace SQL
            TraceSql(query, true, GetTableFromDataSet(DataSet));

            //////////////////////////////////////////////////////////////////////
            try
            {
                // Replace bool values in Query if needed
                query = CSManager.CheckGet(ConnectionString).ReplaceQueryBoolean(query);

                // The connection must be a SqlCeConnection, because the casts here and below throw
                // InvalidCastException for any other DbConnection.
                Connection = connection;
                // The adapter is built on the rewritten query and replaces any adapter from an
                // earlier Open. Its row update events are forwarded to the base handlers.
                DataAdapter = new SqlCeDataAdapter(query, (SqlCeConnection) Connection);
                ((SqlCeDataAdapter) DataAdapter).RowUpdating += dataAdapter_RowUpdating;
                ((SqlCeDataAdapter) DataAdapter).RowUpdated += dataAdapter_RowUpdated;
                // The command builder derives insert, update and delete commands from the
                // adapter's select when the DataSet is written back. This works only for a
                // single-table select whose result includes a primary or unique key.
                CommandBuilder = new SqlCeCommandBuilder((SqlCeDataAdapter) DataAdapter);

                // Apply settings to command builder
                ApplySettingsToCommandBuilder();

                // Execute Query
                DataSet = new DataSet();
                // Fill opens a closed connection and closes it again afterwards. If it fails, the
                // exception is traced with the rewritten query and then rethrown unchanged,
                // keeping its original stack trace.
                DataAdapter.Fill(DataSet);
            }
            catch (Exception exception)
            {
                // Trace Error
                TraceSqlError(query, exception);

                // rethrow
                throw;
            }

            // Trace SQL
            TraceSql(query, false, GetTableFromDataSet(DataSet));
        }

        public override void Open(SmartConnectionString connectionString, string spName,
            IAdoNetParameterCollection spParameters)
        {
            // This builds a new, unopened SqlCeConnection, which the DbConnection overload below
            // opens itself before filling.
            Open(new SqlCeConnection(connectionString.ConnectionString), spName, spParameters);
        }

        /// <summary>
        /// Loads rows from a stored procedure or command text. DetectCommandType picks the
        /// CommandType from the rewritten name. Unlike the query overload, only Fill sits inside
        /// the try, so failures in the boolean rewrite, the command setup or Connection.Open
        /// propagate without an error trace. _query is not updated here.
        /// </summary>
        public void Open(DbConnection connection, string spName, IAdoNetParameterCollection spParameters)
        {
            // remember connection string
            ConnectionString = new SmartConnectionString(connection.ConnectionString);

            Connection = connection;

            // Replace bool values in Query if needed
            spName = CSManager.CheckGet(ConnectionString).ReplaceQueryBoolean(spName);

            //////////////////////////////////////////////////////////////////////
            _command = new SqlCeCommand(spName, (SqlCeConnection) Connection)
            {
                CommandType = DetectCommandType(spName)
            };

            // A null collection means the command runs without parameters. The foreach casts each
            // element to SqlCeParameter, so a collection holding other parameter types throws
            // InvalidCastException.
            if (spParameters != null)
            {
                foreach (SqlCeParameter parameter in spParameters)
                {
                    _command.Parameters.Add(parameter);
                }
            }

            // Because the connection is opened here rather than by Fill, Fill leaves it open
            // afterwards.
            Connection.Open();

            // The adapter wraps the prepared command with its parameters. The event wiring,
            // command builder and settings then follow the same steps as the query overload.
            DataAdapter = new SqlCeDataAdapter(_command);
            ((SqlCeDataAdapter) DataAdapter).RowUpdating += dataAdapter_RowUpdating;
            ((SqlCeDataAdapter) DataAdapter).RowUpdated += dataAdapter_RowUpdated;

            CommandBuilder = new SqlCeCommandBuilder((SqlCeDataAdapter) DataAdapter);

            // Apply settings to command builder
            ApplySettingsToCommandBuilder();

            // Execute Query
            DataSet = new DataSet();

            // Trace SQL
            TraceSql(_command, true, GetTableFromDataSet(DataSet));

            try
            {
                DataAdapter.Fill(DataSet);
            }
            catch (Exception exception)
            {
                // Trace Error
                TraceSqlError(_command, exception);

                // rethrow
                throw;
            }

            // Trace SQL
            TraceSql(_command, false, GetTableFromDataSet(DataSet));
        }

        #endregion

        #region Command which returns the last inserted ID

        /// <summary>
        /// Returns the last identity value generated on the connection. The connection and table
        /// name arguments are not used.
        /// </summary>
        protected override string GetIdentitySelectSql(DbConnection connection, string tableName)
        {
            return "SELECT @@IDENTITY";
        }

        #endregion

        #region IAdoNetUpdater Members

        /// <summary>
        /// Both handlers only pass the SqlCe-specific event arguments on to the base class. Each
        /// Open overload attaches them to the adapter it creates.
        /// </summary>
        private void dataAdapter_RowUpdating(object sender, SqlCeRowUpdatingEventArgs e)
        {
            HandleRowUpdating(e);
        }

        private void dataAdapter_RowUpdated(object sender, SqlCeRowUpdatedEventArgs e)
        {
            HandleRowUpdated(e);
        }

        #endregion

        #region public Properties

        /// <summary>
        /// Identifiers are quoted in square brackets, so a table named Order Details is written as
        /// [Order Details].
        /// </summary>
        public override string QuotePrefix
        {
            get { return "["; }
        }

        public override string QuoteSuffix
        {
            get { return "]"; }
        }

        /// <summary>
        /// The getter always returns null and the setter ignores its value, so assigning a lock
        /// object here has no effect.
        /// </summary>
        public override object LockObject
        {
            get { return null; }
            set { }
        }

        #endregion
    }

    #endregion
}
