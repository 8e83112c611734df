using System;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;

using VistaDB;
using VistaDB.Provider;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;

namespace NorvoFen.LegacyRuntimeBase.Data.VistaDB
{
    /// <summary>
    /// Updater for VistaDB that fills a DataSet from a query or stored procedure and writes edits
    /// back through commands derived from a VistaDBCommandBuilder, recording the new ID after each
    /// insert.
    /// </summary>
    [ComVisible(false)]
    public sealed class AdoNetVistaDBUpdater : AdoNetBaseUpdater<VistaDBCommand, VistaDBConnection, VistaDBDataAdapter, VistaDBParameter>
    {
        /// <summary>
        /// Replaceable through LockObject, so several updaters can share one lock around a common
        /// connection.
        /// </summary>
        private object _lockObject = new object();

        #region Constructors and such

        /// <summary>
        /// The constructors with cache arguments call Initialize before Open, so the cache settings
        /// are in place when the data is loaded.
        /// </summary>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
                                    DataCacheInformation cacheInformation)
            :
                base(associatedQuerier)
        {
            Initialize(cacheManager, cacheInformation);
            // Nothing to do here besides scaffolding.
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
                                    DataCacheInformation cacheInformation, string query)
            :
                base(associatedQuerier)
        {
            Initialize(cacheManager, cacheInformation);
            Open(query);
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
                                    DataCacheInformation cacheInformation, SmartConnectionString connectionString,
                                    string query)
            :
                base(associatedQuerier)
        {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, query);
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
                                    DataCacheInformation cacheInformation, string spName,
                                    IAdoNetParameterCollection spParameters)
            :
                base(associatedQuerier)
        {
            Initialize(cacheManager, cacheInformation);
            Open(spName, spParameters);
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
                                    DataCacheInformation cacheInformation, SmartConnectionString connectionString,
                                    string spName, IAdoNetParameterCollection spParameters)
            :
                base(associatedQuerier)
        {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, spName, spParameters);
        }

        /// <summary>
        /// The constructors without cache arguments never call Initialize, so no caching applies to
        /// the data they open.
        /// </summary>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, string query)
            : base(associatedQuerier)
        {
            Open(query);
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString,
                                    string query)
            : base(associatedQuerier)
        {
            Open(connectionString, query);
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, string spName,
                                    IAdoNetParameterCollection spParameters)
            : base(associatedQuerier)
        {
            Open(spName, spParameters);
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString,
                                    string spName, IAdoNetParameterCollection spParameters)
            : base(associatedQuerier)
        {
            Open(connectionString, spName, spParameters);
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
                                    DataCacheInformation cacheInformation, AdoNetUpdaterInformation updaterInformation)
            :
                base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
            // Nothing to do here besides scaffolding.
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
                                    DataCacheInformation cacheInformation, string query,
                                    AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
            Open(query);
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
                                    DataCacheInformation cacheInformation, SmartConnectionString connectionString,
                                    string query, AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, query);
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
                                    DataCacheInformation cacheInformation, string spName,
                                    IAdoNetParameterCollection spParameters, AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
            Open(spName, spParameters);
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
                                    DataCacheInformation cacheInformation, SmartConnectionString connectionString,
                                    string spName, IAdoNetParameterCollection spParameters,
                                    AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Initialize(cacheManager, cacheInformation);
            Open(connectionString, spName, spParameters);
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, string query, AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Open(query);
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string query,
                                    AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Open(connectionString, query);
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, string spName, IAdoNetParameterCollection spParameters,
                                    AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Open(spName, spParameters);
        }

        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString,
                                    string spName, IAdoNetParameterCollection spParameters,
                                    AdoNetUpdaterInformation updaterInformation)
            : base(associatedQuerier, updaterInformation)
        {
            Open(connectionString, spName, spParameters);
        }

        /// <summary>
        /// Opens nothing; one of the Open overloads must be called before the updater holds any
        /// data.
        /// </summary>
        public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier)
            : base(associatedQuerier)
        {
            // Nothing to do here besides scaffolding.
        }

        #endregion

        /// <summary>
        /// Identifiers are quoted in square brackets, so a name like Order Date becomes [Order
        /// Date].
        /// </summary>
        public override string QuotePrefix
        {
            get
            {
                return "[";
            }
        }

        public override string QuoteSuffix
        {
            get
            {
                return "]";
            }
        }

        /// <summary>
        /// This object must be locked by any thread that accesses the
        /// database connection to save this updater object from an
        /// ObjectDisposedException in such a case.
        /// </summary>
        public override object LockObject
        {
            get
            {
                return _lockObject;
            }
            set
            {
                _lockObject = value;
            }
        }

        #region Opening methods

        /// <overloads>
        /// Opens a dataset, based on the data cache information object
        /// given.
        /// </overloads>
        public override void Open(DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters)
        {
            // The cache information is applied before opening so that it is in effect for the
            // fill.
            Initialize(cacheInformation);
            Open(spName, spParameters);
        }

        /// <overloads>
        /// Opens a dataset, based on the data cache object given.
        /// </overloads>
        /// <summary>
        /// Opens a dataset, based on the query given and on the data cache object
        /// being attached to this calling instance.
        /// In the case that an updateable query is given, then only if the data set
        /// is updated using the updater instance for this dataset, the data will be
        /// given back to the cache.
        /// </summary>
        /// <param name="query">The query to execute</param>
        public override void Open(DataCacheInformation cacheInformation, string query)
        {
            Initialize(cacheInformation);
            Open(query);
        }

        public override void Open(string spName, IAdoNetParameterCollection spParameters)
        {
            // Uses the ConnectionString already held by this instance, so it must be set
            // beforehand.
            Open(ConnectionString, spName, spParameters);
        }

        public override void Open(string query)
        {
            // Calls the stored-procedure overload with no parameters, so a plain query
            // runs through the same command path.
            Open(query, null);
        }

        /// <summary>
        /// Connects to a VistaDB data source based on a supplied
        /// connection string and sets the current
        /// data source.
        /// </summary>
        /// <remarks>
        /// No caching is activated here. When readonly queries
        /// are to be cached, use one of the constructors that takes
        /// a data cache object.
        /// </remarks>
        /// <param name="connectionString">The data source connection
        /// string (not necessarily an ODBC connection string) to use
        /// </param>
        /// <param name="query">The SQL query for that data source</param>
        public override void Open(SmartConnectionString connectionString, string query)
        {
            // Passing true means the updater owns this new connection and closes it itself.
            Open(new VistaDBConnection(connectionString.ConnectionString), true, query);
        }

        public void Open(DbConnection connection, bool mustCloseConnection, string query)
        {
            // ConnectionString is replaced before anything runs, so it already points at the new
            // source even if the fill fails.
            ConnectionString = new SmartConnectionString(connection.ConnectionString);

            Query = query;

            // This trace runs before DataSet is replaced, so it still describes the previous data
            // set.
            TraceSql(query, true, GetTableFromDataSet(DataSet));

            try
            {
                // Placeholders are expanded only here, after Query has kept the text as given.
                query = ReplaceQueryPlaceholders(query);

                AssignNewConnection(connection, mustCloseConnection);

                // The adapter gets the connection unopened; Fill opens and closes it as needed.
                DataAdapter = new VistaDBDataAdapter(query, Connection);
                DataAdapter.RowUpdating += new VistaDBRowUpdatingEventHandler(dataAdapter_RowUpdating);
                DataAdapter.RowUpdated += new VistaDBRowUpdatedEventHandler(dataAdapter_RowUpdated);

                // The builder must stay alive until OnBeforeUpdate has derived the insert, update
                // and delete commands from it.
                CommandBuilder = new VistaDBCommandBuilder(DataAdapter);
                ApplySettingsToCommandBuilder();

                // A new DataSet replaces the old one on each Open, so earlier rows and pending
                // changes are dropped.
                DataSet = new DataSet();
                DataAdapter.Fill(DataSet);
            }
            catch (Exception ex)
            {
                TraceSqlError(query, ex);
                // The exception is rethrown after tracing, and no closing trace is written.
                throw;
            }

            // Runs only after a successful fill, so each traced start is matched by either an end
            // or an error.
            TraceSql(query, false, GetTableFromDataSet(DataSet));
        }

        /// <overloads>
        /// Opens a dataset, based on the stored procedure name and parameters
        /// given.
        /// </overloads>
        /// <summary>
        /// Executes the results of a stored procedure into a DataSet.
        /// </summary>
        /// <remarks>
        /// No caching is activated here. When readonly queries
        /// are to be cached, use one of the constructors that takes
        /// a data cache object.
        /// </remarks>
        /// <param name="connectionString">The data source connection
        /// string (not necessarily an ODBC connection string) to use</param>
        /// <param name="spName">The name of the stored procedure
        /// to execute</param>
        /// <param name="spParameters">One or more parameter objects
        /// for the stored procedure</param>
        public override void Open(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters)
        {
            Open(new VistaDBConnection(connectionString.ConnectionString), true, spName, spParameters);
        }

        public void Open(DbConnection connection, bool mustCloseConnection, string spName, IAdoNetParameterCollection spParameters)
        {
            ConnectionString = new SmartConnectionString(connection.ConnectionString);

            // Unlike the query path, the connection is assigned before the placeholders in the
            // name are expanded.
            AssignNewConnection(connection, mustCloseConnection);
            spName = ReplaceQueryPlaceholders(spName);

            Command = new VistaDBCommand(spName, Connection);
            // The command type comes from the name, so one path serves both stored procedures and
            // plain text.
            Command.CommandType = DetectCommandType(spName);

            if (spParameters != null)
            {
                // The loop casts each entry to VistaDBParameter, so parameters of any other
                // provider type fail here.
                foreach (VistaDBParameter param in spParameters)
                {
                    Command.Parameters.Add(param);
                }
            }

            // The connection is opened explicitly here, so after Fill it stays open.
            Connection.Open();

            DataAdapter = new VistaDBDataAdapter(Command);
            DataAdapter.RowUpdating += new VistaDBRowUpdatingEventHandler(dataAdapter_RowUpdating);
            DataAdapter.RowUpdated += new VistaDBRowUpdatedEventHandler(dataAdapter_RowUpdated);

            CommandBuilder = new VistaDBCommandBuilder(DataAdapter);
            ApplySettingsToCommandBuilder();

            DataSet = new DataSet();

            // Here tracing starts only after the new empty DataSet is in place, and the fill is
            // the only step covered by the catch.
            TraceSql(Command, true, GetTableFromDataSet(DataSet));

            try
            {
                DataAdapter.Fill(DataSet);
            }
            catch (Exception ex)
            {
                TraceSqlError(Command, ex);
                throw;
            }

            TraceSql(Command, false, GetTableFromDataSet(DataSet));
        }
        #endregion

        private void dataAdapter_RowUpdating(object sender, VistaDBRowUpdatingEventArgs e)
        {
            HandleRowUpdating(e);
        }

        private void dataAdapter_RowUpdated(object sender, VistaDBRowUpdatedEventArgs e)
        {
            HandleRowUpdated(e);

            if (e.StatementType == StatementType.Insert)
            {
                // Reads the output parameter that OnBeforeUpdate adds to the insert command;
                // without that step the lookup of @ID fails.
                object newValue = e.Command.Parameters["@ID"].Value;
                // Only inserts update LastIdentityValue, so after an update it still holds the ID
                // from the last insert.
                LastIdentityValue = ConvertHelper.ToInt32(newValue);
            }
        }

        protected override void OnBeforeUpdate()
        {
            base.OnBeforeUpdate();

            // Runs before each update. It needs the CommandBuilder that Open created and destroys
            // it at the end, so a second update without a new Open keeps the commands already set.
            if (CommandBuilder == null)
            {
                return;
            }
            VistaDBCommand originalInsertCommand = ((VistaDBCommandBuilder)CommandBuilder).GetInsertCommand();

            // The generated command is cloned and the clone changed, so the builder's own command
            // stays as it was.
            VistaDBCommand vistaInsertCommand = (VistaDBCommand)originalInsertCommand.Clone();
            // Appends a statement that reads the identity generated by the insert into @ID. For
            // example, a new row numbered 42 comes back as @ID = 42.
            vistaInsertCommand.CommandText += " SET @ID = @@identity ";
            // A four-byte Int32 output parameter, which matches the ConvertHelper.ToInt32 call in
            // dataAdapter_RowUpdated.
            var p0 = new VistaDBParameter
                         {
                             Direction = ParameterDirection.Output,
                             Size = 4,
                             VistaDBType = VistaDBType.Int,
                             ParameterName = "@ID",
                             DbType = DbType.Int32
                         };
            vistaInsertCommand.Parameters.Add(p0);
            DataAdapter.InsertCommand = vistaInsertCommand;

            var originalUpdateCommand = ((VistaDBCommandBuilder)CommandBuilder).GetUpdateCommand();
            var vistaUpdateCommand = (VistaDBCommand)originalUpdateCommand.Clone();
            // The update command gets the same @ID output, although RowUpdated reads it only for
            // inserts.
            vistaUpdateCommand.CommandText += " SET @ID = @@identity ";
            var p1 = new VistaDBParameter
                         {
                             Direction = ParameterDirection.Output,
                             Size = 4,
                             VistaDBType = VistaDBType.Int,
                             ParameterName = "@ID",
                             DbType = DbType.Int32
                         };
            vistaUpdateCommand.Parameters.Add(p1);
            DataAdapter.UpdateCommand = vistaUpdateCommand;

            var originalDeleteCommand = ((VistaDBCommandBuilder)CommandBuilder).GetDeleteCommand();
            var vistaDeleteCommand = (VistaDBCommand)originalDeleteCommand.Clone();
            DataAdapter.DeleteCommand = vistaDeleteCommand;

            // With fixed commands assigned, the builder is disposed so it cannot regenerate the
            // commands and drop the @ID additions.
            CommandBuilder.Dispose();
            CommandBuilder = null;
        }
    }
}
