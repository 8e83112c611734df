using System;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using VistaDB.Provider;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Common;

namespace NorvoFen.RuntimeBase.Code.Data.VistaDB {
    /// <summary>
    /// Exposes functionality to update a data source in a disconnected fashion.
    /// </summary>
    /// <remarks>
    /// This object can be used to <see cref="Open(SmartConnectionString,string)" /> data and
    /// to save changes to it using <see cref="AdoNetBaseUpdater{TCommand,TConnection,TDataAdapter,TAdoNetParameter}.Update()" />.
    /// </remarks>
    [ComVisible(false)]
    public sealed class AdoNetVistaDBUpdater : AdoNetBaseUpdater<VistaDBCommand, VistaDBConnection, VistaDBDataAdapter,
        VistaDBParameter> {
        /// <summary>
        /// Each instance gets its own lock by default; assigning LockObject lets several updaters
        /// share one lock.
        /// </summary>
        private object _lockObject = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater" /> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="cacheManager">The cache manager.</param>
        /// <param name="cacheInformation">The cache information.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation) : base(associatedQuerier) {
            // Only the cache is set up here; no data is loaded until one of the Open methods is
            // called.
            Initialize(cacheManager, cacheInformation);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater" /> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="cacheManager">The cache manager.</param>
        /// <param name="cacheInformation">The cache information.</param>
        /// <param name="query">The query.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, string query) : base(associatedQuerier) {
            Initialize(cacheManager, cacheInformation);
            // Caching is initialized before Open so the cache settings are in place when the data
            // is first loaded.
            Open(query);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater" /> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="cacheManager">The cache manager.</param>
        /// <param name="cacheInformation">The cache information.</param>
        /// <param name="connectionString">A smart connection string to use to open the connection to a database server.</param>
        /// <param name="query">The query.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, SmartConnectionString connectionString, string query)
            : base(associatedQuerier) {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, query);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater" /> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="cacheManager">The cache manager.</param>
        /// <param name="cacheInformation">The cache information.</param>
        /// <param name="spName">The name of the stored procedure or command (in case of user defined functions).</param>
        /// <param name="spParameters">The collection of generic parameters used in the <paramref name="spName" />.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters)
            : base(associatedQuerier) {
            Initialize(cacheManager, cacheInformation);
            Open(spName, spParameters);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater" /> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="cacheManager">The cache manager.</param>
        /// <param name="cacheInformation">The cache information.</param>
        /// <param name="connectionString">A smart connection string to use to open the connection to a database server.</param>
        /// <param name="spName">The name of the stored procedure or command (in case of user defined functions).</param>
        /// <param name="spParameters">The collection of generic parameters used in the <paramref name="spName" />.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, SmartConnectionString connectionString, string spName,
            IAdoNetParameterCollection spParameters) : base(associatedQuerier) {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, spName, spParameters);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater" /> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="query">The query.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, string query) : base(associatedQuerier) {
            // Without cache arguments the data is loaded straight from the database.
            Open(query);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater" /> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="connectionString">A smart connection string to use to open the connection to a database server.</param>
        /// <param name="query">The query.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string query)
            : base(associatedQuerier) {
            Open(connectionString, query);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater" /> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="spName">The name of the stored procedure or command (in case of user defined functions).</param>
        /// <param name="spParameters">The collection of generic parameters used in the <paramref name="spName" />.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, string spName, IAdoNetParameterCollection spParameters)
            : base(associatedQuerier) {
            Open(spName, spParameters);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater" /> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="connectionString">A smart connection string to use to open the connection to a database server.</param>
        /// <param name="spName">The name of the stored procedure or command (in case of user defined functions).</param>
        /// <param name="spParameters">The collection of generic parameters used in the <paramref name="spName" />.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string spName,
            IAdoNetParameterCollection spParameters) : base(associatedQuerier) {
            Open(connectionString, spName, spParameters);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater"/> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="cacheManager">The cache manager.</param>
        /// <param name="cacheInformation">The cache information.</param>
        /// <param name="updaterInformation">The data updater options.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, AdoNetUpdaterInformation updaterInformation) :
            base(associatedQuerier, updaterInformation) {
            // The updater options go to the base constructor, and cache setup follows once the
            // base has been built.
            Initialize(cacheManager, cacheInformation);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater"/> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="cacheManager">The cache manager.</param>
        /// <param name="cacheInformation">The cache information.</param>
        /// <param name="query">The query.</param>
        /// <param name="updaterInformation">The data updater options.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, string query, AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation) {
            Initialize(cacheManager, cacheInformation);
            Open(query);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater"/> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="cacheManager">The cache manager.</param>
        /// <param name="cacheInformation">The cache information.</param>
        /// <param name="connectionString">A smart connection string to use to open the connection to a database server.</param>
        /// <param name="query">The query.</param>
        /// <param name="updaterInformation">The data updater options.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, SmartConnectionString connectionString,
            string query, AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation) {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, query);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater"/> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="cacheManager">The cache manager.</param>
        /// <param name="cacheInformation">The cache information.</param>
        /// <param name="spName">The name of the stored procedure or command (in case of user defined functions).</param>
        /// <param name="spParameters">The collection of generic parameters used in the <paramref name="spName" />.</param>
        /// <param name="updaterInformation">The data updater options.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters,
            AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation) {
            Initialize(cacheManager, cacheInformation);
            Open(spName, spParameters);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater"/> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="cacheManager">The cache manager.</param>
        /// <param name="cacheInformation">The cache information.</param>
        /// <param name="connectionString">A smart connection string to use to open the connection to a database server.</param>
        /// <param name="spName">The name of the stored procedure or command (in case of user defined functions).</param>
        /// <param name="spParameters">The collection of generic parameters used in the <paramref name="spName" />.</param>
        /// <param name="updaterInformation">The data updater options.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
            DataCacheInformation cacheInformation, SmartConnectionString connectionString, string spName,
            IAdoNetParameterCollection spParameters, AdoNetUpdaterInformation updaterInformation) :
                base(associatedQuerier, updaterInformation) {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, spName, spParameters);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater"/> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="query">The query.</param>
        /// <param name="updaterInformation">The data updater options.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, string query, AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation) {
            Open(query);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater"/> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="connectionString">A smart connection string to use to open the connection to a database server.</param>
        /// <param name="query">The query.</param>
        /// <param name="updaterInformation">The data updater options.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString,
            string query, AdoNetUpdaterInformation updaterInformation) : base(associatedQuerier, updaterInformation) {
            Open(connectionString, query);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater"/> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="spName">The name of the stored procedure or command (in case of user defined functions).</param>
        /// <param name="spParameters">The collection of generic parameters used in the <paramref name="spName" />.</param>
        /// <param name="updaterInformation">The data updater options.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, string spName,
            IAdoNetParameterCollection spParameters, AdoNetUpdaterInformation updaterInformation) :
            base(associatedQuerier, updaterInformation) {
            Open(spName, spParameters);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater"/> class.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        /// <param name="connectionString">A smart connection string to use to open the connection to a database server.</param>
        /// <param name="spName">The name of the stored procedure or command (in case of user defined functions).</param>
        /// <param name="spParameters">The collection of generic parameters used in the <paramref name="spName" />.</param>
        /// <param name="updaterInformation">The data updater options.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString,
            string spName, IAdoNetParameterCollection spParameters, AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation) {
            Open(connectionString, spName, spParameters);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBUpdater"/> class using the settings from the configuration file.
        /// </summary>
        /// <param name="associatedQuerier">The associated querier to act on.</param>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier) : base(associatedQuerier) {}

        /// <summary>
        /// <para>
        /// Opens the updateable connection of the associated command using the cache information.
        /// </para>
        /// </summary>
        /// <param name="cacheInformation">The cache information to use to manage the cached dataset.</param>
        /// <param name="sql">The query to execute against the database.</param>
        public override void Open(DataCacheInformation cacheInformation, string sql) {
            // No transaction scope is passed to Initialize on this path, so the cache handling
            // runs without one.
            Initialize(cacheInformation, null);
            Open(sql);
        }

        /// <summary>
        /// <para>
        /// Opens the updateable connection of the associated command using the cache information.
        /// </para>
        /// </summary>
        /// <param name="cacheInformation">The cache information to use to manage the cached dataset.</param>
        /// <param name="spName">The name of the stored procedure or command (in case of user defined functions).</param>
        /// <param name="spParameters">The collection of generic parameters used in the <paramref name="spName"/>.</param>
        public override void Open(DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters) {
            Initialize(cacheInformation, null);
            Open(spName, spParameters);
        }

        /// <summary>
        /// <para>
        /// Opens the updateable connection of the associated command to use the transaction scope passed in.
        /// This method also uses the cache information to manage the cached dataset.
        /// </para>
        /// </summary>
        /// <param name="cacheInformation">The cache information to use to manage the cached dataset.</param>
        /// <param name="transactionScope">A transaction scope to use in all executions in this instance.</param>
        /// <param name="spName">The name of the stored procedure or command (in case of user defined functions).</param>
        /// <param name="spParameters">The collection of generic parameters used in the <paramref name="spName"/>.</param>
        public override void Open(DataCacheInformation cacheInformation, IAdoNetTransactionScope transactionScope, string spName, IAdoNetParameterCollection spParameters) {
            // The same scope is passed both to Initialize and to Open, so cache handling and
            // execution share one transaction.
            Initialize(cacheInformation, transactionScope);
            Open(transactionScope, spName, spParameters);
        }

        /// <summary>
        /// <para>
        /// Opens the updateable connection of the associated command to use the transaction scope passed in.
        /// This method also uses the cache information to manage the cached dataset.
        /// </para>
        /// </summary>
        /// <param name="cacheInformation">The cache information to use to manage the cached dataset.</param>
        /// <param name="transactionScope">A transaction scope to use in all executions in this instance.</param>
        /// <param name="query">The query to execute against the database.</param>
        public override void Open(DataCacheInformation cacheInformation, IAdoNetTransactionScope transactionScope, string query) {
            Initialize(cacheInformation, transactionScope);
            Open(transactionScope, query);
        }

        /// <summary>
        /// <para>
        /// Opens the associated command to use the transaction
        /// scope passed in as profider by an implementation of <see cref="IAdoNetTransactionScope"/>.
        /// You need to call <see cref="BaseUpdater{TCommand,TScope,TDataAdapter,TParameter,TConnection}.Update()"/> to persist changes.
        /// </para>
        /// </summary>
        /// <param name="transactionScope">A transaction scope to use in all executions in this instance.</param>
        /// <param name="spName">The name of the stored procedure or command (in case of user defined functions).</param>
        /// <param name="spParameters">The collection of generic parameters used in the <paramref name="spName"/>.</param>
        public override void Open(IAdoNetTransactionScope transactionScope, string spName,
            IAdoNetParameterCollection spParameters) {
            // The updater is bound to the scope before its connection is used, so later executions
            // run within that scope's transaction.
            AssociateWithTransactionScope(transactionScope);
            // The scope supplies the connection; a null transactionScope throws
            // NullReferenceException here, after AssociateWithTransactionScope has already been
            // called with it.
            Open(transactionScope.GetConnection(), spName, spParameters);
        }

        /// <summary>
        /// <para>
        /// Opens the associated command to use the transaction
        /// scope passed in as profider by an implementation of <see cref="IAdoNetTransactionScope"/>.
        /// You need to call <see cref="BaseUpdater{TCommand,TScope,TDataAdapter,TParameter,TConnection}.Update()"/> to persist changes.
        /// </para>
        /// </summary>
        /// <param name="transactionScope">A transaction scope to use in all executions in this instance.</param>
        /// <param name="query">The query to execute against the database.</param>
        public override void Open(IAdoNetTransactionScope transactionScope, string query) {
            AssociateWithTransactionScope(transactionScope);
            Open(transactionScope.GetConnection(), query);
        }

        #region Open methods

        /// <summary>
        /// <para>
        /// Opens the updateable connection of the associated updater.
        /// </para>
        /// </summary>
        /// <param name="connectionString">A smart connection string to use to open the connection to a database server.</param>
        /// <param name="query">The query to execute against the database.</param>
        public override void Open(SmartConnectionString connectionString, string query) {
            // A new connection is created for each call from the plain connection string text;
            // this overload does not reuse an existing Connection.
            Open(new VistaDBConnection(connectionString.ConnectionString), query);
        }

        /// <summary>
        /// <para>
        /// Opens the updateable connection of the associated updater.
        /// </para>
        /// </summary>
        /// <param name="connection">The connection the updater should use to connect to the datasource.</param>
        /// <param name="query">The query to execute against the database.</param>
        public void Open(DbConnection connection, string query) {
            // The connection string is captured before the try block, so a failed open or fill
            // still leaves ConnectionString and _query pointing at the attempted source.
            ConnectionString = new SmartConnectionString(connection.ConnectionString);
            _query = query;

            // The opening trace runs before DataSet is replaced, so the table passed in is the one
            // from any previous open, or whatever GetTableFromDataSet returns for a DataSet that
            // has not been set yet.
            TraceSql(query, true, GetTableFromDataSet(DataSet));

            try {
                // Boolean literals are rewritten for the dialect of this connection string before
                // the adapter sees the text; the raw query is kept in _query, while the rewritten
                // text is what reaches the adapter, the error trace and the closing trace.
                query = CSManager.CheckGet(ConnectionString).ReplaceQueryBoolean(query);

                Connection = connection;
                // The adapter opens and closes the connection itself during Fill, so this path
                // never calls Connection.Open, unlike the stored procedure path.
                DataAdapter = new VistaDBDataAdapter(query, (VistaDBConnection)Connection);
                ((VistaDBDataAdapter)DataAdapter).RowUpdating += dataAdapter_RowUpdating;
                ((VistaDBDataAdapter)DataAdapter).RowUpdated += dataAdapter_RowUpdated;
                // The command builder must be created after the adapter and before Update is
                // called, because it derives the insert, update and delete commands from the
                // adapter's select command.
                CommandBuilder = new VistaDBCommandBuilder((VistaDBDataAdapter)DataAdapter);

                // Builder settings are applied before Fill so they are in effect before any
                // command is generated from the filled schema.
                ApplySettingsToCommandBuilder();

                // A new DataSet replaces any previous one on each open, so rows loaded by an
                // earlier Open are discarded rather than merged.
                DataSet = new DataSet();
                DataAdapter.Fill(DataSet);
            }
            //Trace any exception and rethrow it.
            catch (Exception ex) {
                // The error is traced and rethrown with "throw;" so the original stack trace is
                // kept; no closing trace is written on failure.
                TraceSqlError(query, ex);
                throw;
            }

            // The closing trace reports the table just filled, so it can be compared with the one
            // passed to the opening trace.
            TraceSql(query, false, GetTableFromDataSet(DataSet));
        }

        /// <summary>
        /// <para>
        /// Opens the updateable connection of the associated updater.
        /// </para>
        /// </summary>
        /// <param name="connectionString">A smart connection string to use to open the connection to a database server.</param>
        /// <param name="spName">The name of the stored procedure or command (in case of user defined functions).</param>
        /// <param name="spParameters">The collection of generic parameters used in the <paramref name="spName"/>.</param>
        public override void Open(SmartConnectionString connectionString, string spName,
            IAdoNetParameterCollection spParameters) {
            // As with the query overload, every call builds a fresh connection from the connection
            // string.
            Open(new VistaDBConnection(connectionString.ConnectionString), spName, spParameters);
        }

        /// <summary>
        /// <para>
        /// Opens the updateable connection of the associated updater.
        /// </para>
        /// </summary>
        /// <param name="connection">The connection the updater should use to connect to the datasource.</param>
        /// <param name="spName">The name of the stored procedure or command (in case of user defined functions).</param>
        /// <param name="spParameters">The collection of generic parameters used in the <paramref name="spName"/>.</param>
        public void Open(DbConnection connection, string spName, IAdoNetParameterCollection spParameters) {
            ConnectionString = new SmartConnectionString(connection.ConnectionString);
            Connection = connection;
            // Only the name or command text is rewritten; parameter values in spParameters are
            // added as given.
            spName = CSManager.CheckGet(ConnectionString).ReplaceQueryBoolean(spName);

            _command = new VistaDBCommand(spName, (VistaDBConnection)Connection);
            // The command type is derived from the text itself, so the same overload serves both
            // stored procedure names and plain command text.
            _command.CommandType = DetectCommandType(spName);

            // A null parameter collection is allowed and simply leaves the command without
            // parameters.
            if (spParameters != null) {
                // Each element is cast to VistaDBParameter in the loop, so a collection holding
                // any other parameter type throws InvalidCastException here.
                foreach (VistaDBParameter spParam in spParameters)
                    _command.Parameters.Add(spParam);
            }

            // The connection is opened explicitly here, unlike the query path, and it is opened
            // before tracing and outside the try block, so an open failure is not passed to
            // TraceSqlError.
            Connection.Open();

            // The adapter is built from the prepared command so that its parameters and command
            // type carry over into Fill and into the commands the builder derives.
            DataAdapter = new VistaDBDataAdapter(_command);
            ((VistaDBDataAdapter)DataAdapter).RowUpdating += dataAdapter_RowUpdating;
            ((VistaDBDataAdapter)DataAdapter).RowUpdated += dataAdapter_RowUpdated;
            CommandBuilder = new VistaDBCommandBuilder((VistaDBDataAdapter)DataAdapter);

            ApplySettingsToCommandBuilder();

            DataSet = new DataSet();
            // The opening trace runs after the new empty DataSet is created, so it reports an
            // empty table rather than one from a previous open.
            TraceSql(_command, true, GetTableFromDataSet(DataSet));

            try {
                // Only the Fill is guarded; errors from building the command or opening the
                // connection propagate without an error trace.
                DataAdapter.Fill(DataSet);
            }
            //Trace any exception and rethrow it.
            catch (Exception ex) {
                TraceSqlError(_command, ex);
                throw;
            }
            TraceSql(_command, false, GetTableFromDataSet(DataSet));
        }

        #endregion

        /// <summary>
        /// Gets the identity select SQL.
        /// </summary>
        /// <param name="connection">The open connection.</param>
        /// <param name="tableName">The name of the table in which to look for the identity value.</param>
        /// <returns>The SQL string to query the identity value.</returns>
        protected override string GetIdentitySelectSql(DbConnection connection, string tableName) {
            // The table name is ignored; @@IDENTITY returns the last identity value generated on
            // this connection, which is then read back into the inserted row.
            return "SELECT @@IDENTITY";
        }

        private void dataAdapter_RowUpdating(object sender, VistaDBRowUpdatingEventArgs e) {
            // The adapter's provider-specific event is forwarded to the shared base handler so row
            // updating is handled the same way as for other providers.
            HandleRowUpdating(e);
        }

        private void dataAdapter_RowUpdated(object sender, VistaDBRowUpdatedEventArgs e) {
            // Forwarded to the shared base handler, which acts on each row once the adapter has
            // written it.
            HandleRowUpdated(e);
        }

        /// <summary>
        /// <para>
        /// Gets the character(s) to use as the prefix when quoting a data object.
        /// </para>
        /// </summary>
        /// <value>The character(s) to use as the prefix when quoting a data object.</value>
        public override string QuotePrefix {
            // Square brackets are used to quote identifiers, so names containing spaces or
            // reserved words can appear in generated SQL.
            get { return "["; }
        }

        /// <summary>
        /// <para>
        /// Gets the character(s) to use as the suffix when quoting a data object.
        /// </para>
        /// </summary>
        /// <value>The character(s) to use as the suffix when quoting a data object.</value>
        public override string QuoteSuffix {
            get { return "]"; }
        }

        /// <summary>
        /// <para>
        /// Gets/Sets the lock object used by the instance (for thread safety).
        /// </para>
        /// </summary>
        /// <value>The lock object.</value>
        public override object LockObject {
            get { return _lockObject; }
            // Replacing the lock while another thread holds the old one means the two threads no
            // longer exclude each other.
            set { _lockObject = value; }
        }
    }
}
