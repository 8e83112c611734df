using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;

namespace Ralvenor.VoyagerLibrary.Data.Sql
{
    /// <summary>
    /// Represents an SQL-Server-specific AdoNet updater
    /// </summary>
    // ReSharper disable SuggestBaseTypeForParameter
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class AdoNetSqlUpdater : AdoNetBaseUpdater<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>
    {
        #region Constructor

        /// <summary>
        /// Creates a new updater
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="cacheManager">The cache manager holding the result</param>
        /// <param name="cacheInformation">The cache information. Must be set completely!</param>
        public AdoNetSqlUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation)
            : base(associatedQuerier)
        {
            // Caching is initialized without opening. A later Open call uses this cache setup.
            Initialize(cacheManager, cacheInformation);
        }

        /// <summary>
        /// This constructor is intended for using inside SQL CLR programming
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="cacheManager">The cache manager holding the result</param>
        /// <param name="cacheInformation">The cache information. Must be set completely!</param>
        /// <param name="query">The SQL query to open</param>
        public AdoNetSqlUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation, string query)
            : base(associatedQuerier)
        {
            Initialize(cacheManager, cacheInformation);
            Open(query);
        }

        /// <summary>
        /// This constructor is intended for using inside SQL CLR programming
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="cacheManager">The cache manager holding the result</param>
        /// <param name="cacheInformation">The cache information. Must be set completely!</param>
        /// <param name="connectionString">The connection string to use</param>
        /// <param name="query">The SQL query to open</param>
        public AdoNetSqlUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation, SmartConnectionString connectionString, string query)
            : base(associatedQuerier)
        {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, query);
        }

        /// <summary>
        /// Creating a new querier using a stored procedure and a set of parameters.
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="cacheManager">The cache manager holding the result</param>
        /// <param name="cacheInformation">The cache information. Must be set completely!</param>
        /// <param name="spName">The name of the stored procedure</param>
        /// <param name="spParameters">The parameters to the stored procedure</param>
        public AdoNetSqlUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters)
            : base(associatedQuerier)
        {
            Initialize(cacheManager, cacheInformation);
            Open(spName, spParameters);
        }

        /// <summary>
        /// Creating a new querier using a stored procedure and a set of parameters.
        /// This constructor is intended for using inside SQL CLR programming
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="cacheManager">The cache manager holding the result</param>
        /// <param name="cacheInformation">The cache information. Must be set completely!</param>
        /// <param name="connectionString">The connection string to use</param>
        /// <param name="spName">The name of the stored procedure</param>
        /// <param name="spParameters">The parameters to the stored procedure</param>
        public AdoNetSqlUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation, SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters)
            : base(associatedQuerier)
        {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, spName, spParameters);
        }

        /// <summary>
        /// This constructor is intended for using inside SQL CLR programming
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="query">The SQL query to open</param>
        public AdoNetSqlUpdater(IAdoNetQuerier associatedQuerier, string query)
            : base(associatedQuerier)
        {
            // No cache manager is set up on this path, only the open is performed.
            Open(query);
        }

        /// <summary>
        /// This constructor is intended for using inside SQL CLR programming
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="connectionString">The connection string to use</param>
        /// <param name="query">The SQL query to open</param>
        public AdoNetSqlUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string query)
            : base(associatedQuerier)
        {
            Open(connectionString, query);
        }

        /// <summary>
        /// Creating a new querier using a stored procedure and a set of parameters.
        /// This constructor is intended for using inside SQL CLR programming
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="spName">The name of the stored procedure</param>
        /// <param name="spParameters">The parameters to the stored procedure</param>
        public AdoNetSqlUpdater(IAdoNetQuerier associatedQuerier, string spName, IAdoNetParameterCollection spParameters)
            : base(associatedQuerier)
        {
            Open(spName, spParameters);
        }

        /// <summary>
        /// Creating a new querier using a stored procedure and a set of parameters.
        /// This constructor is intended for using inside SQL CLR programming
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="connectionString">The connection string to use</param>
        /// <param name="spName">The name of the stored procedure</param>
        /// <param name="spParameters">The parameters to the stored procedure</param>
        public AdoNetSqlUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters)
            : base(associatedQuerier)
        {
            Open(connectionString, spName, spParameters);
        }

        /// <summary>
        /// Creates a new updater
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="cacheManager">The cache manager holding the result</param>
        /// <param name="cacheInformation">The cache information. Must be set completely!</param>
        /// <param name="updaterInformation">The updater information. Holds vital information about the structure of the target table.</param>
        public AdoNetSqlUpdater(
            IAdoNetQuerier associatedQuerier,
            DataCacheManager cacheManager,
            DataCacheInformation cacheInformation,
            AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
        }

        /// <summary>
        /// This constructor is intended for using inside SQL CLR programming
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="cacheManager">The cache manager holding the result</param>
        /// <param name="cacheInformation">The cache information. Must be set completely!</param>
        /// <param name="query">The SQL query to open</param>
        /// <param name="updaterInformation">The updater information. Holds vital information about the structure of the target table.</param>
        public AdoNetSqlUpdater(
            IAdoNetQuerier associatedQuerier,
            DataCacheManager cacheManager,
            DataCacheInformation cacheInformation,
            string query,
            AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
            Open(query);
        }

        /// <summary>
        /// This constructor is intended for using inside SQL CLR programming
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="cacheManager">The cache manager holding the result</param>
        /// <param name="cacheInformation">The cache information. Must be set completely!</param>
        /// <param name="connectionString">The connection string to use</param>
        /// <param name="query">The SQL query to open</param>
        /// <param name="updaterInformation">The updater information. Holds vital information about the structure of the target table.</param>
        public AdoNetSqlUpdater(
            IAdoNetQuerier associatedQuerier,
            DataCacheManager cacheManager,
            DataCacheInformation cacheInformation,
            SmartConnectionString connectionString,
            string query,
            AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, query);
        }

        /// <summary>
        /// Creating a new querier using a stored procedure and a set of parameters.
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="cacheManager">The cache manager holding the result</param>
        /// <param name="cacheInformation">The cache information. Must be set completely!</param>
        /// <param name="spName">The name of the stored procedure</param>
        /// <param name="spParameters">The parameters to the stored procedure</param>
        /// <param name="updaterInformation">The updater information. Holds vital information about the structure of the target table.</param>
        public AdoNetSqlUpdater(
            IAdoNetQuerier associatedQuerier,
            DataCacheManager cacheManager,
            DataCacheInformation cacheInformation,
            string spName,
            IAdoNetParameterCollection spParameters,
            AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
            Open(spName, spParameters);
        }

        /// <summary>
        /// Creating a new querier using a stored procedure and a set of parameters.
        /// This constructor is intended for using inside SQL CLR programming
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="cacheManager">The cache manager holding the result</param>
        /// <param name="cacheInformation">The cache information. Must be set completely!</param>
        /// <param name="connectionString">The connection string to use</param>
        /// <param name="spName">The name of the stored procedure</param>
        /// <param name="spParameters">The parameters to the stored procedure</param>
        /// <param name="updaterInformation">The updater information. Holds vital information about the structure of the target table.</param>
        public AdoNetSqlUpdater(
            IAdoNetQuerier associatedQuerier,
            DataCacheManager cacheManager,
            DataCacheInformation cacheInformation,
            SmartConnectionString connectionString,
            string spName,
            IAdoNetParameterCollection spParameters,
            AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, spName, spParameters);
        }

        /// <summary>
        /// This constructor is intended for using inside SQL CLR programming
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="query">The SQL query to open</param>
        /// <param name="updaterInformation">The updater information. Holds vital information about the structure of the target table.</param>
        public AdoNetSqlUpdater(
            IAdoNetQuerier associatedQuerier,
            string query,
            AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Open(query);
        }

        /// <summary>
        /// This constructor is intended for using inside SQL CLR programming
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="connectionString">The connection string to use</param>
        /// <param name="query">The SQL query to open</param>
        /// <param name="updaterInformation">The updater information. Holds vital information about the structure of the target table.</param>
        public AdoNetSqlUpdater(
            IAdoNetQuerier associatedQuerier,
            SmartConnectionString connectionString,
            string query,
            AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Open(connectionString, query);
        }

        /// <summary>
        /// Creating a new querier using a stored procedure and a set of parameters.
        /// This constructor is intended for using inside SQL CLR programming
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="spName">The name of the stored procedure</param>
        /// <param name="spParameters">The parameters to the stored procedure</param>
        /// <param name="updaterInformation">The updater information. Holds vital information about the structure of the target table.</param>
        public AdoNetSqlUpdater(
            IAdoNetQuerier associatedQuerier,
            string spName,
            IAdoNetParameterCollection spParameters,
            AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Open(spName, spParameters);
        }

        /// <summary>
        /// Creating a new querier using a stored procedure and a set of parameters.
        /// This constructor is intended for using inside SQL CLR programming
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        /// <param name="connectionString">The connection string to use</param>
        /// <param name="spName">The name of the stored procedure</param>
        /// <param name="spParameters">The parameters to the stored procedure</param>
        /// <param name="updaterInformation">The updater information. Holds vital information about the structure of the target table.</param>
        public AdoNetSqlUpdater(
            IAdoNetQuerier associatedQuerier,
            SmartConnectionString connectionString,
            string spName,
            IAdoNetParameterCollection spParameters,
            AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Open(connectionString, spName, spParameters);
        }

        /// <summary>
        /// Creates a new updater without opening it
        /// </summary>
        /// <param name="associatedQuerier">The querier creating this updater</param>
        public AdoNetSqlUpdater(IAdoNetQuerier associatedQuerier)
            : base(associatedQuerier)
        {
        }

        #endregion

        #region Properties

        #region QuotePrefix

        /// <summary>
        /// Gets the quote prefix used for instances of this provider
        /// </summary>
        public override string QuotePrefix
        {
            // Identifiers are quoted in SQL Server bracket style, for example a column named Order
            // becomes [Order].
            get { return "["; }
        }

        #endregion

        #region QuoteSuffix

        /// <summary>
        /// Gets the quote suffix used for instances of this provider
        /// </summary>
        public override string QuoteSuffix
        {
            get { return "]"; }
        }

        #endregion

        #region LockObject

        /// <summary>
        /// Gets or sets a lock object that protects this instance
        /// </summary>
        /// <remarks>A custom lock object must be given here if the <see cref="IAdoNetQuerier"/> this instance of the updater
        /// belongs to is to be used for concurrent access under non-read-uncommitted access. SQL-Server access using
        /// the native ADO.Net provider offers internal protection against this type of problems, so the value is always
        /// <b>null</b>.</remarks>
        public override object LockObject
        {
            // This always returns null, and the setter discards the value, so callers cannot
            // install a lock for this provider.
            get { return null; }
            set { }
        }

        #endregion

        #endregion

        #region Methods

        #region Open

        /// <summary>
        /// Opens the updater against a query using a specific cache information
        /// </summary>
        /// <param name="cacheInformation">Caching information</param>
        /// <param name="sql">The SQL query to open</param>
        public override void Open(
            DataCacheInformation cacheInformation,
            string sql)
        {
            // The cache information is applied before the open, so it is in effect when the query
            // is executed.
            Initialize(cacheInformation);
            Open(sql);
        }

        /// <summary>
        /// Opens the updater against a stored procedure using a specific cache information.
        /// </summary>
        /// <param name="cacheInformation">Caching information</param>
        /// <param name="spName">The name of the stored procedure</param>
        /// <param name="spParameters">The parameters to the stored procedure</param>
        /// <remarks>
        /// The parameters are created using <see cref="AssociatedQuerier"/>'s <see cref="IAdoNetParameterCreator.CreateParameter(string,object)"/>
        /// method.
        /// </remarks>
        public override void Open(
            DataCacheInformation cacheInformation,
            string spName,
            IAdoNetParameterCollection spParameters)
        {
            Initialize(cacheInformation);
            Open(spName, spParameters);
        }

        /// <summary>
        /// Opens the querier against a query
        /// </summary>
        /// <param name="query">The SQL query to open</param>
        public override void Open(string query)
        {
            // Passing null as the parameter collection sends the query through the
            // stored-procedure path. DetectCommandType then decides the command type from the
            // text.
            Open(query, null);
        }

        /// <summary>
        /// Opens the querier against a stored procedure
        /// </summary>
        /// <param name="spName">The name of the stored procedure</param>
        /// <param name="spParameters">The parameters to the stored procedure</param>
        /// <remarks>
        /// The parameters are created using <see cref="AssociatedQuerier"/>'s <see cref="IAdoNetParameterCreator.CreateParameter(string,object)"/>
        /// method.
        /// </remarks>
        public override void Open(string spName, IAdoNetParameterCollection spParameters)
        {
            // This reuses the ConnectionString already stored on the instance, so it must have
            // been set by an earlier open or in the base class.
            Open(ConnectionString, spName, spParameters);
        }

        /// <summary>
        /// Opens the querier against a query
        /// </summary>
        /// <param name="connectionString">The connection string to use</param>
        /// <param name="query">The SQL query to open</param>
        public override void Open(SmartConnectionString connectionString, string query)
        {
            // The connection is created here from the connection string, so this updater owns it
            // (mustCloseConnection = true).
            Open(new SqlConnection(connectionString.ConnectionString), true, query);
        }

        /// <summary>
        /// Opens the querier against a query
        /// </summary>
        /// <param name="connection">The connection to use for opening the updater</param>
        /// <param name="mustCloseConnection">Indicates whether the querier <b>must</b> close the connection after it is no more used</param>
        /// <param name="query">The SQL query to open</param>
        /// <remarks>
        /// If no usable connection is given, the querier will create a new one. Therefore, do not use a connection that
        /// will soon be closed or given away.
        /// </remarks>
        public void Open(DbConnection connection, bool mustCloseConnection, string query)
        {
            // The querier's statistics are counted before anything runs, so a failed open still
            // counts as a performed query.
            var associatedQuerier = AssociatedQuerier;
            if (associatedQuerier != null)
            {
                ++associatedQuerier.NumberOfPerformedQueries;
                ++associatedQuerier.NumberOfQueriesFromDatabase;
            }

            // ConnectionString and Query are stored before the try block, so they reflect this
            // attempt even if the fill then fails.
            ConnectionString = new SmartConnectionString(connection.ConnectionString);
            Query = query;

            TraceSql(query, true, GetTableFromDataSet(DataSet));
            try
            {
                // ---
                query = ReplaceQueryPlaceholders(query);

                var e = new ReplaceSpecificSqlEventArgs(query);
                OnReplaceSpecificSql(e);
                query = e.Sql;

                // ---
                AssignNewConnection(connection, mustCloseConnection);

                // The adapter is built from the final, rewritten query text. SqlCommandBuilder
                // later derives the INSERT/UPDATE/DELETE statements from this SELECT, so the query
                // must return key or unique columns of a single table for updates to work.
                DataAdapter = new SqlDataAdapter(query, Connection);
                DataAdapter.RowUpdating += dataAdapter_RowUpdating;
                DataAdapter.RowUpdated += dataAdapter_RowUpdated;

                CommandBuilder = new SqlCommandBuilder(DataAdapter);
                ApplySettingsToCommandBuilder();

                // A new DataSet replaces the previous one on each open, so rows from an earlier
                // open are not carried over.
                DataSet = new DataSet();
                DataAdapter.Fill(DataSet);
            }
            catch (Exception ex)
            {
                // The error is traced with the rewritten query, not the text the caller passed in,
                // then rethrown unchanged.
                TraceSqlError(query, ex);
                throw;
            }
            // The closing trace runs only after a successful fill.
            TraceSql(query, false, GetTableFromDataSet(DataSet));
        }

        /// <summary>
        /// Opens the querier against a stored procedure
        /// </summary>
        /// <param name="connectionString">The connection string to use</param>
        /// <param name="spName">The name of the stored procedure</param>
        /// <param name="spParameters">The parameters to the stored procedure</param>
        /// <remarks>
        /// The parameters are created using <see cref="AssociatedQuerier"/>'s <see cref="IAdoNetParameterCreator.CreateParameter(string,object)"/>
        /// method.
        /// </remarks>
        public override void Open(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters)
        {
            Open(new SqlConnection(connectionString.ConnectionString), true, spName, spParameters);
        }

        /// <summary>
        /// Opens the querier against a stored procedure
        /// </summary>
        /// <param name="spName">The name of the stored procedure</param>
        /// <param name="spParameters">The parameters to the stored procedure</param>
        /// <param name="connection">The connection to use for opening the updater</param>
        /// <param name="mustCloseConnection">Indicates whether the querier <b>must</b> close the connection after it is no more used</param>
        /// <remarks>
        /// The parameters are created using <see cref="AssociatedQuerier"/>'s <see cref="IAdoNetParameterCreator.CreateParameter(string,object)"/>
        /// method.
        /// 
        /// If no usable connection is given, the updater will create a new one. Therefore, do not use a connection that
        /// will soon be closed or given away.
        /// </remarks>
        public void Open(DbConnection connection, bool mustCloseConnection, string spName, IAdoNetParameterCollection spParameters)
        {
            // Unlike the query overload, the stored-procedure steps below run outside any try
            // block, except the fill. An exception during rewriting or Connection.Open is
            // therefore not traced.
            var associatedQuerier = AssociatedQuerier;
            if (associatedQuerier != null)
            {
                ++associatedQuerier.NumberOfPerformedQueries;
                ++associatedQuerier.NumberOfQueriesFromDatabase;
            }

            ConnectionString = new SmartConnectionString(connection.ConnectionString);

            AssignNewConnection(connection, mustCloseConnection);

            // The procedure name goes through the same placeholder and ReplaceSpecificSql
            // rewriting as a query. DetectCommandType then decides, from the final text, whether
            // the command runs as a procedure or as text.
            spName = ReplaceQueryPlaceholders(spName);
            var ea = new ReplaceSpecificSqlEventArgs(spName);
            OnReplaceSpecificSql(ea);
            spName = ea.Sql;

            Command = new SqlCommand(spName, Connection) {CommandType = DetectCommandType(spName)};
            if (spParameters != null)
                foreach (SqlParameter par in spParameters)
                    Command.Parameters.Add(par);

            // The connection is opened only when it is closed, so a connection that is already
            // open and passed in by the caller is reused as is.
            if (Connection.State == ConnectionState.Closed)
                Connection.Open();

            DataAdapter = new SqlDataAdapter(Command);
            DataAdapter.RowUpdating += dataAdapter_RowUpdating;
            DataAdapter.RowUpdated += dataAdapter_RowUpdated;

            CommandBuilder = new SqlCommandBuilder(DataAdapter);
            ApplySettingsToCommandBuilder();

            DataSet = new DataSet();

            // Tracing and the error handler cover only the Fill call. The command and adapter have
            // already been built when the first trace is written.
            TraceSql(Command, true, GetTableFromDataSet(DataSet));
            try
            {
                DataAdapter.Fill(DataSet);
            }
            catch (Exception e)
            {
                TraceSqlError(Command, e);
                throw;
            }
            TraceSql(Command, false, GetTableFromDataSet(DataSet));
        }

        #endregion

        #region OnBeforeUpdate

        protected internal override void OnBeforeUpdate()
        {
            base.OnBeforeUpdate();

            // A second update without a new Open keeps the commands already set.
            if (CommandBuilder == null)
            {
                return;
            }

            // Each generated command is cloned before being changed, because the builder hands
            // back its own cached commands. Once this method ends, the adapter keeps only the
            // clones, and the builder is disposed further down.
            var ic = ((SqlCommandBuilder) CommandBuilder).GetInsertCommand();
            var newIc = ic.Clone();
            // After the builder's INSERT runs in the same batch, SCOPE_IDENTITY() returns the
            // identity created in this scope, so identities created by triggers are not picked up.
            // The RowUpdated handler reads the value back through the output parameter @ID.
            newIc.CommandText += " SET @ID = SCOPE_IDENTITY() ";
            // The output parameter is a 4-byte int, matching an int identity column. A bigint
            // identity would not fit this parameter as declared.
            var parIC = new SqlParameter {Direction = ParameterDirection.Output, Size = 4, SqlDbType = SqlDbType.Int, ParameterName = "@ID", DbType = DbType.Int32};
            newIc.Parameters.Add(parIC);
            DataAdapter.InsertCommand = newIc;

            // The UPDATE and DELETE commands get the same suffix and @ID parameter, so every
            // adapter command has the same shape. Only inserts read the value back (see
            // dataAdapter_RowUpdated).
            var uc = ((SqlCommandBuilder) CommandBuilder).GetUpdateCommand();
            var newUc = uc.Clone();
            newUc.CommandText += " SET @ID = SCOPE_IDENTITY() ";
            var parUC = new SqlParameter {Direction = ParameterDirection.Output, Size = 4, SqlDbType = SqlDbType.Int, ParameterName = "@ID", DbType = DbType.Int32};
            newUc.Parameters.Add(parUC);
            DataAdapter.UpdateCommand = newUc;

            var dc = ((SqlCommandBuilder) CommandBuilder).GetDeleteCommand();
            var newDc = dc.Clone();
            newDc.CommandText += " SET @ID = SCOPE_IDENTITY() ";
            var parDC = new SqlParameter {Direction = ParameterDirection.Output, Size = 4, SqlDbType = SqlDbType.Int, ParameterName = "@ID", DbType = DbType.Int32};
            newDc.Parameters.Add(parDC);
            DataAdapter.DeleteCommand = newDc;

            // The builder is dropped only after all three commands have been taken from it. After
            // this point the adapter runs only the cloned commands, so the builder cannot
            // regenerate or replace them during Update.
            CommandBuilder.Dispose();
            CommandBuilder = null;
        }

        #endregion

        #endregion

        #region Event handlers

        /// <summary>
        /// All per-row pre-update logic is delegated to the base class.
        /// </summary>
        private void dataAdapter_RowUpdating(object sender, SqlRowUpdatingEventArgs e)
        {
            HandleRowUpdating(e);
        }

        private void dataAdapter_RowUpdated(object sender, SqlRowUpdatedEventArgs e)
        {
            // The base handling runs first. The identity is then recorded for inserts only.
            HandleRowUpdated(e);

            if (e.StatementType == StatementType.Insert)
            {
                // "@ID" exists only on commands prepared in OnBeforeUpdate. If an insert ran on a
                // command that was not rewritten there, this lookup would not find the parameter.
                var id = e.Command.Parameters["@ID"].Value;
                // ConvertHelper.ToInt32 is given a fallback of 0, for the case where the output
                // value cannot be converted, such as DBNull when the insert produced no identity.
                // With several inserted rows in one Update, this keeps only the last row's
                // identity.
                LastIdentityValue = ConvertHelper.ToInt32(id, 0);
            }
        }

        #endregion
    }
}
