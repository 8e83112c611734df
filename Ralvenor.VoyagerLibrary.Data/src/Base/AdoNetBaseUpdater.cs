using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;

namespace Ralvenor.VoyagerLibrary.Data.Base
{
	/// <summary>
	/// Opens the rows of a query into a <see cref="DataSet"/>, lets the caller change, add or delete them,
	/// and writes the changes back through a command builder. A provider derives from this class and
	/// builds its own adapter and command builder in its Open overloads; the rest is done here.
	/// </summary>
	public abstract class AdoNetBaseUpdater<TDbCommand, TDbConnection, TDbDataAdapter, TDbParameter> : IAdoNetUpdater
		where TDbCommand : DbCommand, new()
		where TDbConnection : DbConnection, new()
		where TDbDataAdapter : DbDataAdapter, new()
		where TDbParameter : DbParameter, new()
	{
		private readonly AdoNetUpdaterInformation _updaterInformation;
		private DataCacheManager _cacheManager;
		private DataCacheInformation _cacheInformation;
		private SmartConnectionString _connectionString;
		private bool _mustCloseConnection;
		private object _lockObject;
		private readonly List<string> _updateErrors = new List<string>();

		protected AdoNetBaseUpdater(IAdoNetQuerier associatedQuerier)
			: this(associatedQuerier, null)
		{
		}

		protected AdoNetBaseUpdater(IAdoNetQuerier associatedQuerier, AdoNetUpdaterInformation updaterInformation)
		{
			AssociatedQuerier = associatedQuerier;
			_updaterInformation = updaterInformation;
			if (associatedQuerier != null)
				_cacheManager = associatedQuerier.CacheManager;
		}

		#region Properties

		/// <summary>The querier that created this updater.</summary>
		public IAdoNetQuerier AssociatedQuerier { get; private set; }

		/// <summary>The connection string of the last Open; before that, the querier's.</summary>
		public SmartConnectionString ConnectionString
		{
			get { return _connectionString ?? (AssociatedQuerier == null ? null : AssociatedQuerier.ConnectionString); }
			protected set { _connectionString = value; }
		}

		/// <summary>The query text of the last Open, as the caller gave it.</summary>
		public string Query { get; protected set; }

		public DataSet DataSet { get; protected set; }

		public TDbDataAdapter DataAdapter { get; protected set; }

		DbDataAdapter IAdoNetUpdater.DataAdapter
		{
			get { return DataAdapter; }
		}

		protected DbCommandBuilder CommandBuilder { get; set; }

		protected TDbCommand Command { get; set; }

		protected TDbConnection Connection { get; private set; }

		/// <summary>The identity value that the provider read back for the last inserted row.</summary>
		public int LastIdentityValue { get; protected set; }

		/// <summary>The first table of the opened data, or null before an Open.</summary>
		public DataTable Table
		{
			get { return GetTableFromDataSet(DataSet); }
		}

		public DataRowCollection Rows
		{
			get { return Table == null ? null : Table.Rows; }
		}

		/// <summary>The first row of the opened data, or null when the query returned none.</summary>
		public DataRow Row
		{
			get { return Table == null || Table.Rows.Count == 0 ? null : Table.Rows[0]; }
		}

		public bool HasRow
		{
			get { return Row != null; }
		}

		public abstract string QuotePrefix { get; }

		public abstract string QuoteSuffix { get; }

		/// <summary>The object that serializes the writes; by default the querier's.</summary>
		public virtual object LockObject
		{
			get { return _lockObject ?? (AssociatedQuerier == null ? null : AssociatedQuerier.LockObject); }
			set { _lockObject = value; }
		}

		#endregion

		#region Initialization

		public void Initialize(DataCacheManager cacheManager, DataCacheInformation cacheInformation)
		{
			_cacheManager = cacheManager;
			_cacheInformation = cacheInformation;
		}

		public void Initialize(DataCacheInformation cacheInformation)
		{
			_cacheInformation = cacheInformation;
		}

		#endregion

		#region Open

		public abstract void Open(DataCacheInformation cacheInformation, string query);

		public abstract void Open(DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters);

		public abstract void Open(string query);

		public abstract void Open(string spName, IAdoNetParameterCollection spParameters);

		public abstract void Open(SmartConnectionString connectionString, string query);

		public abstract void Open(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters);

		#endregion

		#region Rows

		public DataRow AddNewRow()
		{
			var row = Table.NewRow();
			Table.Rows.Add(row);
			return row;
		}

		/// <summary>The first opened row, or a new one added when the query found none.</summary>
		public DataRow CheckGetOrAddNewRow()
		{
			return Row ?? AddNewRow();
		}

		#endregion

		#region Update

		/// <summary>
		/// Writes the changed rows back to the database and drops the cached results of the objects
		/// that the cache information names. Returns the number of rows written.
		/// </summary>
		public int Update()
		{
			var lockObject = LockObject;
			if (lockObject != null)
				System.Threading.Monitor.Enter(lockObject);
			try
			{
				_updateErrors.Clear();
				if (_updaterInformation != null)
					DataAdapter.ContinueUpdateOnError = _updaterInformation.ContinueUpdateOnError;

				OnBeforeUpdate();

				var count = DataAdapter.Update(DataSet.Tables[0]);

				if (_updateErrors.Count > 0 && _updaterInformation != null)
					_updaterInformation.NotifyErrorOccurred(this, new UpdateErrorOccurredEventArgs(_updateErrors.ToArray()));

				invalidateCache();
				return count;
			}
			finally
			{
				if (lockObject != null)
					System.Threading.Monitor.Exit(lockObject);
			}
		}

		/// <summary>Writes the changes back; the identity of an inserted row is read by the provider either way.</summary>
		public int Update(IdentityControl identityControl)
		{
			return Update();
		}

		/// <summary>Writes the changes back and, when a row was inserted, sets <paramref name="id"/> to its identity value.</summary>
		public int Update(ref int id, string tableName)
		{
			LastIdentityValue = 0;
			var count = Update();
			if (LastIdentityValue > 0)
				id = LastIdentityValue;
			return count;
		}

		/// <summary>Called before the adapter writes the rows; a provider takes its commands from the builder here.</summary>
		protected internal virtual void OnBeforeUpdate()
		{
		}

		private void invalidateCache()
		{
			if (_cacheInformation == null || _cacheInformation.RelatedObjectNames.Count == 0)
				return;

			if (AssociatedQuerier != null && ReferenceEquals(_cacheManager, AssociatedQuerier.CacheManager))
				AssociatedQuerier.InvalidateData(_cacheInformation);
			else if (_cacheManager != null)
				_cacheManager.InvalidateData(_cacheInformation.RelatedObjectNames).Notify(this);
		}

		#endregion

		#region Helpers for the providers

		/// <summary>Takes over a connection, closing the one held before if this updater had opened it.</summary>
		protected void AssignNewConnection(DbConnection connection, bool mustCloseConnection)
		{
			if (Connection != null && !ReferenceEquals(Connection, connection) && _mustCloseConnection)
				Connection.Dispose();
			Connection = (TDbConnection)connection;
			_mustCloseConnection = mustCloseConnection;
		}

		/// <summary>Gives the command builder the quote characters and the conflict option of this updater.</summary>
		protected void ApplySettingsToCommandBuilder()
		{
			CommandBuilder.QuotePrefix = QuotePrefix;
			CommandBuilder.QuoteSuffix = QuoteSuffix;
			CommandBuilder.ConflictOption = _updaterInformation == null ? ConflictOption.OverwriteChanges : _updaterInformation.ConflictOption;
		}

		protected string ReplaceQueryPlaceholders(string sql)
		{
			return AssociatedQuerier == null ? sql : AssociatedQuerier.ReplaceQueryPlaceholders(sql);
		}

		/// <summary>Lets a provider replace SQL that only it understands differently; the text is left as it is here.</summary>
		protected virtual void OnReplaceSpecificSql(ReplaceSpecificSqlEventArgs e)
		{
		}

		protected static CommandType DetectCommandType(string sql)
		{
			return AdoNetBaseQuerier<TDbCommand, TDbConnection, TDbDataAdapter, TDbParameter>.DetectCommandType(sql);
		}

		protected static DataTable GetTableFromDataSet(DataSet dataSet)
		{
			return dataSet == null || dataSet.Tables.Count == 0 ? null : dataSet.Tables[0];
		}

		/// <summary>Before a row is sent: a row that already failed is reported to the updater information.</summary>
		protected void HandleRowUpdating(RowUpdatingEventArgs e)
		{
			if (e.Status == UpdateStatus.ErrorsOccurred && _updaterInformation != null)
				_updaterInformation.NotifyRowUpdatingErrorOccurs(this, new RowUpdatingErrorOccursEventArgs(e));
		}

		/// <summary>After a row was sent: its error is collected and reported to the updater information.</summary>
		protected void HandleRowUpdated(RowUpdatedEventArgs e)
		{
			if (e.Status != UpdateStatus.ErrorsOccurred)
				return;

			_updateErrors.Add(e.Errors == null ? e.Row.RowError : e.Errors.Message);
			if (_updaterInformation != null)
				_updaterInformation.NotifyRowUpdatedErrorOccurred(this, new RowUpdatedErrorOccurredEventArgs(e));
		}

		protected void TraceSql(string sql, bool before, DataTable table)
		{
			Trace.WriteLine(string.Format("[SQL] {0} {1}{2}", before ? "Opening" : "Opened", sql,
				before || table == null ? string.Empty : string.Format(" ({0} rows)", table.Rows.Count)));
		}

		protected void TraceSql(DbCommand command, bool before, DataTable table)
		{
			TraceSql(command == null ? null : command.CommandText, before, table);
		}

		protected void TraceSqlError(string sql, Exception exception)
		{
			Trace.WriteLine(string.Format("[SQL] Error in {0}: {1}", sql, exception.Message));
		}

		protected void TraceSqlError(DbCommand command, Exception exception)
		{
			TraceSqlError(command == null ? null : command.CommandText, exception);
		}

		#endregion

		#region IDisposable

		public void Dispose()
		{
			if (CommandBuilder != null)
				CommandBuilder.Dispose();
			if (DataAdapter != null)
				DataAdapter.Dispose();
			if (Command != null)
				Command.Dispose();
			if (Connection != null && _mustCloseConnection)
				Connection.Dispose();
			if (DataSet != null)
				DataSet.Dispose();

			CommandBuilder = null;
			DataAdapter = null;
			Command = null;
			Connection = null;
			DataSet = null;
		}

		#endregion
	}
}
