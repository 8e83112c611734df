using System;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBase.Data.VistaDB
{
    /// <summary>
    /// updater for VistaDB
    /// </summary>
    [ComVisible( false )]
    public sealed class AdoNetVistaDBUpdater
        : AdoNetBaseUpdater< VistaDBCommand, VistaDBConnection, VistaDBDataAdapter, VistaDBParameter>
    {
        private object _lockObject = new object();

        #region constructors
        /// <summary>
        /// constructor of internal use only!
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="cacheManager"></param>
        /// <param name="cacheInformation"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation )
            : base( associatedQuerier )
        {
            // Constructors that take a cache manager call Initialize before Open, so the first
            // fill already runs with caching in place.
            Initialize( cacheManager, cacheInformation );
        }
        /// <summary>
        /// constructor of internal use only!
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="cacheManager"></param>
        /// <param name="cacheInformation"></param>
        /// <param name="query"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation, string query )
            : base( associatedQuerier )
        {
            Initialize( cacheManager, cacheInformation );
            Open( query );
        }
        /// <summary>
        /// constructor of internal use only!
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="cacheManager"></param>
        /// <param name="cacheInformation"></param>
        /// <param name="connectionString"></param>
        /// <param name="query"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation, SmartConnectionString connectionString, string query )
            : base( associatedQuerier )
        {
            Initialize( cacheManager, cacheInformation );
            Open( connectionString, query );
        }
        /// <summary>
        /// constructor of internal use only!
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="cacheManager"></param>
        /// <param name="cacheInformation"></param>
        /// <param name="spName"></param>
        /// <param name="spParameters"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters )
            : base( associatedQuerier )
        {
            Initialize( cacheManager, cacheInformation );
            Open( spName, spParameters );
        }
        /// <summary>
        /// constructor of internal use only!
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="cacheManager"></param>
        /// <param name="cacheInformation"></param>
        /// <param name="connectionString"></param>
        /// <param name="spName"></param>
        /// <param name="spParameters"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation, SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters )
            : base( associatedQuerier )
        {
            Initialize( cacheManager, cacheInformation );
            Open( connectionString, spName, spParameters );
        }

        /// <summary>
        /// constructor of internal use only!
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="query"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, string query )
            : base( associatedQuerier )
        {
            // Without cache arguments, Initialize is never called and the updater opens with no
            // cache setup.
            Open( query );
        }
        /// <summary>
        /// constructor of internal use only!
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="connectionString"></param>
        /// <param name="query"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string query )
            : base( associatedQuerier )
        {
            Open( connectionString, query );
        }
        /// <summary>
        /// constructor of internal use only!
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="spName"></param>
        /// <param name="spParameters"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, string spName, IAdoNetParameterCollection spParameters )
            : base( associatedQuerier )
        {
            Open( spName, spParameters );
        }
        /// <summary>
        /// constructor of internal use only!
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="connectionString"></param>
        /// <param name="spName"></param>
        /// <param name="spParameters"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters )
            : base( associatedQuerier )
        {
            Open( connectionString, spName, spParameters );
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="cacheManager"></param>
        /// <param name="cacheInformation"></param>
        /// <param name="updaterInformation"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation, AdoNetUpdaterInformation updaterInformation )
            : base( associatedQuerier, updaterInformation )
        {
            Initialize( cacheManager, cacheInformation );
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="cacheManager"></param>
        /// <param name="cacheInformation"></param>
        /// <param name="query"></param>
        /// <param name="updaterInformation"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation, string query, AdoNetUpdaterInformation updaterInformation )
            : base( associatedQuerier, updaterInformation )
        {
            Initialize( cacheManager, cacheInformation );
            Open( query );
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="cacheManager"></param>
        /// <param name="cacheInformation"></param>
        /// <param name="connectionString"></param>
        /// <param name="query"></param>
        /// <param name="updaterInformation"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation, SmartConnectionString connectionString, string query, AdoNetUpdaterInformation updaterInformation )
            : base( associatedQuerier, updaterInformation )
        {
            Initialize( cacheManager, cacheInformation );
            Open( connectionString, query );
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="cacheManager"></param>
        /// <param name="cacheInformation"></param>
        /// <param name="spName"></param>
        /// <param name="spParameters"></param>
        /// <param name="updaterInformation"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters, AdoNetUpdaterInformation updaterInformation )
            : base( associatedQuerier, updaterInformation )
        {
            Initialize( cacheManager, cacheInformation );
            Open( spName, spParameters );
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="cacheManager"></param>
        /// <param name="cacheInformation"></param>
        /// <param name="connectionString"></param>
        /// <param name="spName"></param>
        /// <param name="spParameters"></param>
        /// <param name="updaterInformation"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation, SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, AdoNetUpdaterInformation updaterInformation )
            : base( associatedQuerier, updaterInformation )
        {
            Initialize( cacheManager, cacheInformation );
            Open( connectionString, spName, spParameters );
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="query"></param>
        /// <param name="updaterInformation"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, string query, AdoNetUpdaterInformation updaterInformation )
            : base( associatedQuerier, updaterInformation )
        {
            Open( query );
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="connectionString"></param>
        /// <param name="query"></param>
        /// <param name="updaterInformation"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string query, AdoNetUpdaterInformation updaterInformation )
            : base( associatedQuerier, updaterInformation )
        {
            Open( connectionString, query );
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="spName"></param>
        /// <param name="spParameters"></param>
        /// <param name="updaterInformation"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, string spName, IAdoNetParameterCollection spParameters, AdoNetUpdaterInformation updaterInformation )
            : base( associatedQuerier, updaterInformation )
        {
            Open( spName, spParameters );
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="associatedQuerier"></param>
        /// <param name="connectionString"></param>
        /// <param name="spName"></param>
        /// <param name="spParameters"></param>
        /// <param name="updaterInformation"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters, AdoNetUpdaterInformation updaterInformation )
            : base( associatedQuerier, updaterInformation )
        {
            Open( connectionString, spName, spParameters );
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="associatedQuerier"></param>
        public AdoNetVistaDBUpdater( IAdoNetQuerier associatedQuerier )
            : base( associatedQuerier )
        {
        }
        #endregion constructors

        #region QuotePrefix
        /// <summary>
        /// quote prefix for table or database names
        /// </summary>
        public override string QuotePrefix
        {
            get
            {
                // Square brackets quote table and column names that contain spaces or reserved
                // words.
                return "[";
            }
        }
        #endregion QuotePrefix

        #region QuoteSuffix
        /// <summary>
        /// quote suffix for table or database names
        /// </summary>
        public override string QuoteSuffix
        {
            get
            {
                return "]";
            }
        }
        #endregion QuoteSuffix

        #region Open
        /// <summary>
        /// opens the updater with a cacheInformation and a stored procedure name and parameter collection
        /// cacheInformation.IsActive has to be set to true either in the constructor or in
        /// order to nable caching for the updater
        /// </summary>
        /// <param name="cacheInformation"></param>
        /// <param name="spName"></param>
        /// <param name="spParameters"></param>
        public override void Open( DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters )
        {
            // The cache settings are applied before Open, so caching set up here already applies
            // to the query that Open runs.
            Initialize( cacheInformation );
            Open( spName, spParameters );
        }

        /// <summary>
        /// opens the updater with a cacheInformation and a query
        /// cacheInformation.IsActive has to be set to true either in the constructor or in
        /// order to nable caching for the updater
        /// </summary>
        /// <param name="cacheInformation"></param>
        /// <param name="query"></param>
        public override void Open( DataCacheInformation cacheInformation, string query )
        {
            Initialize( cacheInformation );
            Open( query );
        }

        /// <summary>
        /// opens the updater with a stored procedure name and a parameter collection using the default connectionString
        /// </summary>
        /// <param name="spName"></param>
        /// <param name="spParameters"></param>
        public override void Open( string spName, IAdoNetParameterCollection spParameters )
        {
            // Uses the updater's current ConnectionString, so a later Open that sets a different
            // connection changes what this overload uses.
            Open( ConnectionString, spName, spParameters );
        }

        /// <summary>
        /// opens the updater using a query using the default connection string
        /// </summary>
        /// <param name="query"></param>
        public override void Open( string query )
        {
            // The cast-free null picks the overload with a connection string, which then uses a
            // null SmartConnectionString; the connection string is read from it before anything is
            // opened.
            Open( query, null );
        }

        /// <summary>
        /// opens the updater using a query and a specified connectionstring
        /// </summary>
        /// <param name="connectionString">the connectionstring to use</param>
        /// <param name="query">the query</param>
        /// <exception cref="Exception"></exception>
        public override void Open( SmartConnectionString connectionString, string query )
        {
            // mustCloseConnection is true because this updater creates the connection itself and
            // so is responsible for closing it.
            Open( new VistaDBConnection( connectionString.ConnectionString ), true, query );
        }

        /// <summary>
        /// updaters query from query using the specified connection
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="mustCloseConnection"></param>
        /// <param name="query"></param>
        /// <exception cref="Exception"></exception>
        public void Open( DbConnection connection, bool mustCloseConnection, string query )
        {
            //we need to save the connection string for caching and tracing!!
            ConnectionString = new SmartConnectionString( connection.ConnectionString );
            // Query keeps the text as the caller gave it, before placeholders are replaced, while
            // the adapter below gets the replaced text.
            Query = query;

            // The first trace runs before DataSet is replaced, so it reports the table from the
            // previous open, if there was one.
            TraceSql( query, true, GetTableFromDataSet( DataSet ) );
            try
            {
                // Placeholders are replaced inside the try block so that a failure here is also
                // traced by TraceSqlError before it is rethrown.
                query = ReplaceQueryPlaceholders( query );

                AssignNewConnection( connection, mustCloseConnection );

                // The adapter opens and closes the connection itself during Fill, which is why
                // this path has no explicit Connection.Open.
                DataAdapter = new VistaDBDataAdapter( query, Connection );

                // The events are attached to the new adapter each time; the old adapter from an
                // earlier Open keeps its own handlers.
                DataAdapter.RowUpdating += dataAdapter_RowUpdating;
                DataAdapter.RowUpdated += dataAdapter_RowUpdated;

                CommandBuilder = new VistaDBCommandBuilder( DataAdapter );
                ApplySettingsToCommandBuilder();

                DataSet = new DataSet();
                // DataSet is replaced before Fill, so a failed fill leaves an empty set and not
                // the rows from the previous open.
                DataAdapter.Fill( DataSet );
            }
            catch ( Exception exc )
            {
                TraceSqlError( query, exc );
                throw;
            }
            TraceSql( query, false, GetTableFromDataSet( DataSet ) );
        }

        /// <summary>
        /// opens the updater using a stored procedure name and a parameter collection and a specified connection
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="spName"></param>
        /// <param name="spParameters"></param>
        /// <exception cref="Exception"></exception>
        public override void Open( SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters )
        {
            // mustCloseConnection is true because the connection is created here and belongs to
            // this updater.
            Open( new VistaDBConnection( connectionString.ConnectionString ), true, spName, spParameters );
        }

        /// <summary>
        /// opens the updater using a stored procedure name and a parameter collection 
        /// </summary>
        /// <exception cref="Exception"></exception>
        public void Open( DbConnection connection, bool mustCloseConnection, string spName, IAdoNetParameterCollection spParameters )
        {
            //we need to save the connection string for caching and tracing!
            ConnectionString = new SmartConnectionString( connection.ConnectionString );

            AssignNewConnection( connection, mustCloseConnection );

            // Placeholders are replaced before DetectCommandType sees the name, so the detection
            // works on the final text.
            spName = ReplaceQueryPlaceholders( spName );

            Command = new VistaDBCommand( spName, Connection )
                      {
                          CommandType = DetectCommandType( spName )
                      };

            if ( spParameters != null )
            {
                // Each entry is cast to VistaDBParameter; a collection that holds any other
                // parameter type throws InvalidCastException here. A null collection simply adds
                // no parameters.
                foreach ( VistaDBParameter parameter in spParameters )
                {
                    // The caller's parameter objects are added directly to the command, not
                    // copied.
                    Command.Parameters.Add( parameter );
                }
            }

            // The connection is opened here, outside the try block, so a failure here is thrown
            // without a call to TraceSqlError.
            Connection.Open();
            DataAdapter = new VistaDBDataAdapter( Command );

            DataAdapter.RowUpdating += dataAdapter_RowUpdating;
            DataAdapter.RowUpdated += dataAdapter_RowUpdated;

            CommandBuilder = new VistaDBCommandBuilder( DataAdapter );
            ApplySettingsToCommandBuilder();

            DataSet = new DataSet();

            // Unlike the query path, the first trace runs after DataSet is replaced, so it sees an
            // empty set.
            TraceSql( Command, true, GetTableFromDataSet( DataSet ) );
            try
            {
                DataAdapter.Fill( DataSet );
            }
            catch ( Exception exc )
            {
                TraceSqlError( Command, exc );
                throw;
            }
            TraceSql( Command, false, GetTableFromDataSet( DataSet ) );
        }
        #endregion Open

        /// <summary>
        /// Forwards the adapter's event to the base class; this handler is wired to each adapter
        /// that Open creates.
        /// </summary>
        private void dataAdapter_RowUpdating( object sender, VistaDBRowUpdatingEventArgs e )
        {
            // first call the method of the parent, to update last row old value and so on. 
            HandleRowUpdating( e );
        }

        private void dataAdapter_RowUpdated( object sender, VistaDBRowUpdatedEventArgs e )
        {
            // first call the method of the parent, to update last row old value and so on. 
            HandleRowUpdated( e );

            // HandleRowUpdated runs first so the base class keeps its row state before the
            // identity value is read.
            if ( e.StatementType == StatementType.Insert )
            {
                // The parameter is looked up by the name "@ID" that OnBeforeUpdate added to the
                // insert command; if that name changes, this line throws.
                object cmdResult = e.Command.Parameters[ "@ID" ].Value;
                // Only inserts update LastIdentityValue; after an update or delete it keeps the
                // value from the last inserted row.
                LastIdentityValue = ConvertHelper.ToInt32( cmdResult );
            }
        }

        protected override void OnBeforeUpdate()
        {
            base.OnBeforeUpdate();

            // A second update without a new Open keeps the commands already set.
            if (CommandBuilder == null)
            {
                return;
            }

            // handle insert command!
            var cloneInsertCmd = (VistaDBCommand)((VistaDBCommandBuilder)CommandBuilder).GetInsertCommand().Clone();
            // Appends an assignment so the same batch copies the identity generated by the insert
            // into the output parameter @ID; dataAdapter_RowUpdated reads that parameter by name,
            // so the name here and there must stay the same.
            cloneInsertCmd.CommandText += " SET @ID = @@identity ";
            // The output parameter is a 4-byte Int32 to match ConvertHelper.ToInt32 in
            // dataAdapter_RowUpdated; a wider identity column would need both places changed.
            var parameterInsertNew = new VistaDBParameter
                              {
                                  Direction = ParameterDirection.Output,
                                  Size = 4,
                                  VistaDBType = global::VistaDB.VistaDBType.Int,
                                  ParameterName = "@ID",
                                  DbType = DbType.Int32
                              };
            cloneInsertCmd.Parameters.Add( parameterInsertNew );
            DataAdapter.InsertCommand = cloneInsertCmd;

            // handle update command!
            var cloneUpdateCmd = (VistaDBCommand)((VistaDBCommandBuilder)CommandBuilder).GetUpdateCommand().Clone();
            // The update command gets the same @ID output parameter, but dataAdapter_RowUpdated
            // only reads @ID for inserts, so the value written here is never stored.
            cloneUpdateCmd.CommandText += " SET @ID = @@identity ";
            var parameterUpdateNew = new VistaDBParameter
                              {
                                  Direction = ParameterDirection.Output,
                                  Size = 4,
                                  VistaDBType = global::VistaDB.VistaDBType.Int,
                                  ParameterName = "@ID",
                                  DbType = DbType.Int32
                              };
            cloneUpdateCmd.Parameters.Add( parameterUpdateNew );
            DataAdapter.UpdateCommand = cloneUpdateCmd;

            // handle delete command!
            var cloneDeleteCmd = (VistaDBCommand)((VistaDBCommandBuilder)CommandBuilder).GetDeleteCommand().Clone();
            // The delete command gets the same @ID output parameter; like the update case, its
            // value is never read after the statement runs.
            cloneDeleteCmd.CommandText += " SET @ID = @@identity ";
            var parameterDeleteNew = new VistaDBParameter
                              {
                                  Direction = ParameterDirection.Output,
                                  Size = 4,
                                  VistaDBType = global::VistaDB.VistaDBType.Int,
                                  ParameterName = "@ID",
                                  DbType = DbType.Int32
                              };
            cloneDeleteCmd.Parameters.Add( parameterDeleteNew );
            DataAdapter.DeleteCommand = cloneDeleteCmd;

            // das CommandBuilder Dispose Konstrukt klappt nicht, wenn wir einen Klon hinzufügen. Das .Net koppelt die Commands an den CommandBuilder
            // Natürlich löscht der CommandBuilder beim Dispose auch seine aktuell gebundenen Commands. Nur wir kennen ja die Anzahl, die wir schon hatten! Also (Dispose und Null).
            CommandBuilder.Dispose();
            // A second call to OnBeforeUpdate then finds no builder and keeps the commands set here.
            CommandBuilder = null;
        }
    }

    public static class VistaDBHelper
    {
        /// <summary>
        /// Releases every engine connection and pool so the file is not locked, then compacts it if
        /// a path is given.
        /// </summary>
        public static void CloseVistaDB( string databaseFilePath = null )
        {
            // Engine connections and pools are cleared twice before packing, so nothing still
            // holds the file when PackDatabase starts.
            global::VistaDB.DDA.VistaDBEngine.Connections.Clear();
            VistaDBConnection.ClearAllPools();

            // Clean up Lock of Database File
            global::VistaDB.DDA.VistaDBEngine.Connections.Clear();
            VistaDBConnection.ClearAllPools();
            // With a null path or a file that does not exist, no packing is done and only the
            // clearing runs.
            if ( ZetaLongPaths.ZlpSafeFileOperations.SafeFileExists( databaseFilePath ) )
            {
                VistaDBConnection.PackDatabase( databaseFilePath );
            }
            // Clearing again after packing releases whatever PackDatabase itself left open, so the
            // file is free when the method returns.
            global::VistaDB.DDA.VistaDBEngine.Connections.Clear();
            VistaDBConnection.ClearAllPools();
            global::VistaDB.DDA.VistaDBEngine.Connections.Clear();
            VistaDBConnection.ClearAllPools();
        }
    }
}
