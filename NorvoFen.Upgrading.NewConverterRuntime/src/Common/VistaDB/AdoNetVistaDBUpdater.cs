#region Using Directives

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
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;

#endregion

namespace NorvoFen.Upgrading.NewConverterRuntime.Common.VistaDB
{
	/// <summary>
	/// Contains the functionality of SqlDataUpdater and adds some VistaDB Specific functionality.
	/// </summary>
	[ComVisible(false)]
	public sealed class AdoNetVistaDBUpdater : AdoNetBaseUpdater<VistaDBCommand, VistaDBConnection, VistaDBDataAdapter, VistaDBParameter>
	{
		#region Private members

		/// <summary>
		/// Not referenced by any member of this class as shown.
		/// </summary>
		private object _lockObject = new object();
		#endregion

		#region Constructors

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="cacheManager"></param>
		/// <param name="cacheInformation"></param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
		                                  DataCacheInformation cacheInformation)
			: base(associatedQuerier)
		{
			// Only the cache is set up here; nothing is opened until one of the Open overloads is
			// called.
			Initialize(cacheManager, cacheInformation);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="cacheManager"></param>
		/// <param name="cacheInformation"></param>
		/// <param name="query"></param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
		                                  DataCacheInformation cacheInformation, string query)
			: base(associatedQuerier)
		{
			// Cache settings must be in place before Open runs, because Open fills the DataSet
			// straight away.
			Initialize(cacheManager, cacheInformation);
			Open(query);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="cacheManager"></param>
		/// <param name="cacheInformation"></param>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="query">The query to execute against the specified database.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
		                                  DataCacheInformation cacheInformation, SmartConnectionString connectionString,
		                                  string query)
			: base(associatedQuerier)
		{
			// Initialize comes first so that the fill done by Open already sees the cache
			// settings.
			Initialize(cacheManager, cacheInformation);
			Open(connectionString, query);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="cacheManager"></param>
		/// <param name="cacheInformation"></param>
		/// <param name="spName">The name of the Stored Procedure to execute.</param>
		/// <param name="spParameters">AdoNetParameterCollection object that contains the object's parameters.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
		                                  DataCacheInformation cacheInformation, string spName,
		                                  IAdoNetParameterCollection spParameters)
			: base(associatedQuerier)
		{
			// Same order as the other cached constructors: cache first, then open and fill.
			Initialize(cacheManager, cacheInformation);
			Open(spName, spParameters);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="cacheManager"></param>
		/// <param name="cacheInformation"></param>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="spName">IDbCommand SP to execute.</param>
		/// <param name="spParameters">IDbCommand parameters to set.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
		                                  DataCacheInformation cacheInformation, SmartConnectionString connectionString,
		                                  string spName, IAdoNetParameterCollection spParameters)
			: base(associatedQuerier)
		{
			// Same order as the other cached constructors: cache first, then open and fill.
			Initialize(cacheManager, cacheInformation);
			Open(connectionString, spName, spParameters);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="query">The query to execute on the database.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, string query)
			: base(associatedQuerier)
		{
			// No cache is set up on this path, so Open runs with whatever the base class provides
			// by default.
			Open(query);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="query">The string to execute on the database.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString,
		                                  string query)
			: base(associatedQuerier)
		{
			// Opens a new VistaDB connection from the given string, and this updater owns and
			// closes it.
			Open(connectionString, query);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="spName">The name of the Stored Procedure to execute.</param>
		/// <param name="spParameters">AdoNetParameterCollection object that contains the object's parameters.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, string spName, IAdoNetParameterCollection spParameters)
			: base(associatedQuerier)
		{
			// Uses the ConnectionString already held by the base class, so it must be set before
			// this runs.
			Open(spName, spParameters);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="spName">The name of the stored procedure.</param>
		/// <param name="spParameters">AdoNetParameterCollection object that contains the object's parameters.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string spName,
		                                  IAdoNetParameterCollection spParameters)
			: base(associatedQuerier)
		{
			// A new connection is built from the string and later closed by this updater.
			Open(connectionString, spName, spParameters);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="cacheManager"></param>
		/// <param name="cacheInformation"></param>
		/// <param name="updaterInformation">AdoNetUpdaterInformation object that contains information
		/// about the virtual table and database update settings.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation,
		                                  AdoNetUpdaterInformation updaterInformation)
			: base(associatedQuerier, updaterInformation)
		{
			// With updater information but no query, nothing is loaded until Open is called.
			Initialize(cacheManager, cacheInformation);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="cacheManager"></param>
		/// <param name="cacheInformation"></param>
		/// <param name="query">The query to execute on the database.</param>
		/// <param name="updaterInformation">AdoNetUpdaterInformation object that contains information
		/// about the virtual table and database update settings.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
		                                  DataCacheInformation cacheInformation, string query,
		                                  AdoNetUpdaterInformation updaterInformation)
			: base(associatedQuerier, updaterInformation)
		{
			// The base constructor stores the updater information before Open, so the command
			// builder settings applied in Open can use it.
			Initialize(cacheManager, cacheInformation);
			Open(query);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="cacheManager"></param>
		/// <param name="cacheInformation"></param>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="query">The query to execute on the database.</param>
		/// <param name="updaterInformation">AdoNetUpdaterInformation object that contains information
		/// about the virtual table and database update settings.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager,
		                                  DataCacheInformation cacheInformation, SmartConnectionString connectionString,
		                                  string query, AdoNetUpdaterInformation updaterInformation)
			: base(associatedQuerier, updaterInformation)
		{
			// Cache first, then a new owned connection that is opened and filled at once.
			Initialize(cacheManager, cacheInformation);
			Open(connectionString, query);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="cacheManager"></param>
		/// <param name="cacheInformation"></param>
		/// <param name="spName">The query to execute in the database.</param>
		/// <param name="spParameters">AdoNetParameterCollection object that contains the object's parameters.</param>
		/// <param name="updaterInformation">AdoNetUpdaterInformation object that contains information
		/// about the virtual table and database update settings.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation,
		                                  string spName, IAdoNetParameterCollection spParameters,
		                                  AdoNetUpdaterInformation updaterInformation)
			: base(associatedQuerier, updaterInformation)
		{
			// Cache first, then the stored ConnectionString is used for the command.
			Initialize(cacheManager, cacheInformation);
			Open(spName, spParameters);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="cacheManager"></param>
		/// <param name="cacheInformation"></param>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="spName">The name of the stored procedure to execute.</param>
		/// <param name="spParameters">AdoNetParameterCollection object that contains the object's parameters.</param>
		/// <param name="updaterInformation">AdoNetUpdaterInformation object that contains information
		/// about the virtual table and database update settings.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, DataCacheManager cacheManager, DataCacheInformation cacheInformation,
		                                  SmartConnectionString connectionString, string spName,
		                                  IAdoNetParameterCollection spParameters, AdoNetUpdaterInformation updaterInformation)
			: base(associatedQuerier, updaterInformation)
		{
			// Cache first, then a new owned connection runs the named command and fills the
			// DataSet.
			Initialize(cacheManager, cacheInformation);
			Open(connectionString, spName, spParameters);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="query">The query to execute on the database.</param>
		/// <param name="updaterInformation">AdoNetUpdaterInformation object that contains information
		/// about the virtual table and database update settings.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, string query, AdoNetUpdaterInformation updaterInformation)
			: base(associatedQuerier, updaterInformation)
		{
			// No cache on this path; the fill happens during construction.
			Open(query);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="query">The query to execute on the database.</param>
		/// <param name="updaterInformation">AdoNetUpdaterInformation object that contains information
		/// about the virtual table and database update settings.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string query,
		                                  AdoNetUpdaterInformation updaterInformation)
			: base(associatedQuerier, updaterInformation)
		{
			// The connection built here is owned by this updater.
			Open(connectionString, query);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="spName">The name of the Stored Procedure to execute.</param>
		/// <param name="spParameters">AdoNetParameterCollection object that contains the object's parameters.</param>
		/// <param name="updaterInformation">AdoNetUpdaterInformation object that contains information
		/// about the virtual table and database update settings.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, string spName,
		                                  IAdoNetParameterCollection spParameters, AdoNetUpdaterInformation updaterInformation)
			: base(associatedQuerier, updaterInformation)
		{
			// Relies on ConnectionString already being set in the base class.
			Open(spName, spParameters);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="spName">The name of the stored procedure.</param>
		/// <param name="spParameters">AdoNetParameterCollection object that contains the object's parameters.</param>
		/// <param name="updaterInformation">AdoNetUpdaterInformation object that contains information
		/// about the virtual table and database update settings.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier, SmartConnectionString connectionString, string spName,
		                                  IAdoNetParameterCollection spParameters, AdoNetUpdaterInformation updaterInformation)
			: base(associatedQuerier, updaterInformation)
		{
			// A new connection is built and owned; the fill happens during construction.
			Open(connectionString, spName, spParameters);
		}

		/// <summary>
		/// Constructs an AdoNetVistaDBUpdater.
		/// </summary>
		/// <param name="associatedQuerier">Querier that has created us. We need to know this to raise the event when
		/// the associated querier loads data from the cache instead of doing a roundrip to the database.</param>
		public AdoNetVistaDBUpdater(IAdoNetQuerier associatedQuerier)
			: base(associatedQuerier)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets the opening delimiter used to quote object names in VistaDB.
		/// </summary>
		public override string QuotePrefix
		{
			// VistaDB quotes names in square brackets, so a name such as Order becomes [Order].
			get { return "[";  }
		}

		/// <summary>
		/// Closing delimiter that pairs with QuotePrefix.
		/// </summary>
		public override string QuoteSuffix
		{
			get { return "]";  }
		}
	
		/// <summary>
		/// Opens the AdoNetVistaDBUpdater with the specified DataCacheInformaion, the IDBCommand Stored Procedure, and set the OleDbCommand parameters.
		/// </summary>
		/// <param name="cacheInformation">DataCacheInformation object for debugging and cache.</param>
		/// <param name="spName">IDbCommand SP to execute.</param>
		/// <param name="spParameters">IDbCommand parameters to set.</param>
		public override void Open(DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters)
		{
			// Only the cache information is replaced here; the cache manager already set stays as
			// it is.
			Initialize(cacheInformation);
			Open(spName, spParameters);
		}

		/// <summary>
		/// Opens the AdoNetVistaDBUpdater with the specified DataCacheInformaion, the query, and sets the updater information.
		/// </summary>
		/// <param name="cacheInformation">DataCacheInformation object for debugging and cache.</param>
		/// <param name="query">The string to execute in the database.</param>
		public override void Open(DataCacheInformation cacheInformation, string query)
		{
			// Only the cache information is replaced before the query runs.
			Initialize(cacheInformation);
			Open(query);
		}

		/// <summary>
		/// Opens the AdoNetVistaDBUpdater with the specified stored procedure and set the IDbCommand parameters.
		/// </summary>
		/// <param name="spName">IDbCommand SP to execute.</param>
		/// <param name="spParameters">IDbCommand parameters to set.</param>
		public override void Open(string spName, IAdoNetParameterCollection spParameters)
		{
			// Goes through the SmartConnectionString overload, so a new connection is made and
			// owned each time this runs.
			Open(ConnectionString, spName, spParameters);
		}

		/// <summary>
		/// Opens the AdoNetVistaDBUpdater with the specified query.
		/// </summary>
		/// <param name="query">The string to execute in the database.</param>
		public override void Open(string query)
		{
			// A null parameter collection picks the stored-procedure overload, so a plain query runs as a
			// command with no parameters, typed by DetectCommandType.
			Open(query, null);
		}

		/// <summary>
		/// Opens the AdoNetVistaDBUpdater with the specified database connection string.
		/// </summary>
		/// <param name="connectionString">The database connection string to use.</param>
		/// <param name="query">The string to execute in the database.</param>
		public override void Open(SmartConnectionString connectionString, string query)
		{
			// mustCloseConnection is true because the connection is created right here.
			Open(new VistaDBConnection(connectionString.ConnectionString), true, query);
		}

		/// <summary>
		/// Opens the AdoNetVistaDBUpdater with the specified connection and query.
		/// </summary>
		/// <param name="connection">The connection to use.</param>
		/// <param name="mustCloseConnection">If true, the connection will be closed by this AdoNetUpdater object.</param>
		/// <param name="query">The query to execute against the connected database.</param>
		public void Open(DbConnection connection, bool mustCloseConnection, string query)
		{
			// Save for Debugging:
			ConnectionString = new SmartConnectionString(connection.ConnectionString);
			// Query keeps the text as given, before placeholders are replaced, so traces show it
			// as written.
			Query = query;

			// This first trace runs before DataSet is replaced, so it logs the table left by any
			// earlier load.
			TraceSql(query, true, GetTableFromDataSet(DataSet));
			
            try
            {
                // Placeholders must be replaced before the adapter is built, or the raw text would
                // be sent to VistaDB.
                query = ReplaceQueryPlaceholders(query);

                // Unlike the command path, the connection is not opened here; Fill opens and
                // closes it as needed.
                AssignNewConnection(connection, mustCloseConnection);

                // The adapter takes Connection from the base class after it is assigned, not the
                // parameter.
                DataAdapter = new VistaDBDataAdapter(query, Connection);
                DataAdapter.RowUpdating += dataAdapter_RowUpdating;
                DataAdapter.RowUpdated += dataAdapter_RowUpdated;
                // The builder derives insert, update and delete commands from the adapter's
                // select; OnBeforeUpdate clones them later.
                CommandBuilder = new VistaDBCommandBuilder(DataAdapter);
			
                // Must run after the builder exists and before any command is generated from it.
                ApplySettingsToCommandBuilder();

                // A new DataSet each time, so rows from an earlier Open are never mixed in.
                DataSet = new DataSet();


                // Any failure is traced with the replaced query and then rethrown unchanged.
                DataAdapter.Fill(DataSet);
            }
            catch (Exception ex)
            {
                TraceSqlError(query, ex);
                throw;
            }

			// Reached only when Fill succeeds.
			TraceSql(query, false, GetTableFromDataSet(DataSet));
		}

		/// <summary>
		/// Opens the AdoNetVistaDBUpdater with the specified database connection string and set the IDbCommand parameters.
		/// </summary>
		/// <param name="connectionString">The database connection string to use.</param>
		/// <param name="spName">The name of the Stored Procedure to execute.</param>
		/// <param name="spParameters">AdoNetParameterCollection object that contains the object's parameters.</param>
		public override void Open(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters)
		{
			Open(new VistaDBConnection(connectionString.ConnectionString), true, spName, spParameters);
		}

		/// <summary>
		/// Opens the AdoNetVistaDBUpdater with the specified connection and sets the IDbCommand parameters.
		/// </summary>
		/// <param name="connection">The connection to use.</param>
		/// <param name="mustCloseConnection">If true, the connection will be closed by this AdoNetUpdater object.</param>
		/// <param name="spName">The name of the Stored Prcedure to use.</param>
		/// <param name="spParameters">AdoNetParameterCollection object that contains the object's parameters.</param>
		public void Open(DbConnection connection, bool mustCloseConnection, string spName, IAdoNetParameterCollection spParameters)
		{
			// Stored for debugging and later overloads.
			ConnectionString = new SmartConnectionString(connection.ConnectionString);

			// This must come before the command is built, because the command takes Connection
			// from the base class.
			AssignNewConnection(connection, mustCloseConnection);

			// Placeholders are replaced before DetectCommandType looks at the text, so the type is
			// judged on the final text.
			spName = ReplaceQueryPlaceholders(spName);

			// DetectCommandType decides between stored procedure and plain text, which lets plain
			// queries share this path.
			Command = new VistaDBCommand(spName, Connection) { CommandType = DetectCommandType(spName) };

			// A null collection means no parameters, as in the single-query overload.
			if (spParameters != null)
			{
				// The cast throws if any parameter in the collection is not a VistaDBParameter.
				foreach (VistaDBParameter parameter in spParameters)
					Command.Parameters.Add(parameter);
			}

			// Opened explicitly, so the connection stays open after Fill until the owner closes
			// it.
			Connection.Open();

			// Built from Command so the select keeps its parameters.
			DataAdapter = new VistaDBDataAdapter(Command);
			DataAdapter.RowUpdating += dataAdapter_RowUpdating;
			DataAdapter.RowUpdated += dataAdapter_RowUpdated;
			// The builder derives insert, update and delete commands from the adapter's select.
			CommandBuilder = new VistaDBCommandBuilder(DataAdapter);

			// Must run after the builder exists and before any command is generated from it.
			ApplySettingsToCommandBuilder();

			// A new DataSet each time, so rows from an earlier Open are never mixed in.
			DataSet = new DataSet();

			// DataSet is still empty here, so the first trace logs an empty table.
			TraceSql(Command, true, GetTableFromDataSet(DataSet));
			try
			{
				// A failure is traced with the command and then rethrown unchanged.
				DataAdapter.Fill(DataSet);
			}
			catch (Exception ex)
			{
				TraceSqlError(Command, ex);
				throw;
			}

			// Reached only when Fill succeeds.
			TraceSql(Command, false, GetTableFromDataSet(DataSet));
		}

		/// <summary>
		/// RowUpdating event handler that will update the type of query to perform when updating rows.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dataAdapter_RowUpdating(object sender, VistaDBRowUpdatingEventArgs e)
		{
			// Passes the event to base-class handling.
			HandleRowUpdating(e);
		}

		/// <summary>
		/// Called when the AdoNetVistaDBUpdater has finish updating a row.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dataAdapter_RowUpdated(object sender, VistaDBRowUpdatedEventArgs e)
		{
			// Base handling runs before the identity is read.
			HandleRowUpdated(e);

			// When an insert occurs	
			if (e.StatementType == StatementType.Insert)
			{
				// This is the output parameter added in OnBeforeUpdate; indexing by "@ID" would
				// throw if that method had not run.
				var lastIdentityValue = e.Command.Parameters["@ID"].Value;
				// A null or DBNull value is given to ConvertHelper, and the result depends on how
				// it handles that.
				LastIdentityValue = ConvertHelper.ToInt32(lastIdentityValue);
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

			// Update the InsertCommand with the proper parameters
			// so we will be able to retrieve the last identity.
			var insertCommand = (VistaDBCommand)((VistaDBCommandBuilder)CommandBuilder).GetInsertCommand().Clone();

            // setting the @ID parameter for now does not work
            // when inserting into a VistaDB table
            // but at least we do not raise an exception now	
		    insertCommand.CommandText += " SET @ID = @@identity ";
			// A 4-byte Int output parameter that matches DbType.Int32.
			var parameterInsertName = new VistaDBParameter
			            {
                            Direction = ParameterDirection.Output,
			                Size = 4,
			                VistaDBType = VistaDBType.Int,
			                ParameterName = "@ID",
			                DbType = DbType.Int32
			            };
			// The name must match the "@ID" lookup in dataAdapter_RowUpdated.
			insertCommand.Parameters.Add(parameterInsertName);

			// The clone is assigned, so changing it does not alter the builder's own command.
			DataAdapter.InsertCommand = insertCommand;

            // Update the UpdateCommand with the proper parameters
            // for being returned the last identity
			var updateCommand = (VistaDBCommand)((VistaDBCommandBuilder)CommandBuilder).GetUpdateCommand().Clone();
            // setting the @ID parameter for now does not work
            // when updating into a VistaDB table
            // but at least we do not raise an exception now	
			updateCommand.CommandText += " SET @ID = @@identity ";
            // Same output parameter as for insert, but updates never read it, because RowUpdated
            // checks only for Insert.
            var parameterUpdateName = new VistaDBParameter
                                         {
                                             Direction = ParameterDirection.Output,
                                             Size = 4,
                                             VistaDBType = VistaDBType.Int,
                                             ParameterName = "@ID",
                                             DbType = DbType.Int32
                                         };			
            // The parameter is added so the appended "SET @ID" text has a parameter to bind to.
            updateCommand.Parameters.Add(parameterUpdateName);

			// The clone is assigned, so changing it does not alter the builder's own command.
			DataAdapter.UpdateCommand = updateCommand;

			// Update the DeleteCommand as well.
			var deleteCommand = (VistaDBCommand)((VistaDBCommandBuilder)CommandBuilder).GetDeleteCommand().Clone();
			// Delete is cloned unchanged so it still works once the builder is disposed.
			DataAdapter.DeleteCommand = deleteCommand;

			// Dispose of the CommandBuilder now so the update operation works.
			CommandBuilder.Dispose();
			// Set to null so nothing uses the disposed builder; all three commands must already be
			// cloned before this point.
			CommandBuilder = null;
		}

		#endregion
	}
}
