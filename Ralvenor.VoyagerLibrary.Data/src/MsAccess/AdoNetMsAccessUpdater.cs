using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace Ralvenor.VoyagerLibrary.Data.MsAccess
{
	/// <summary>
	/// The updater for Microsoft Access (.mdb) databases; the identity of an inserted row is read with SELECT @@IDENTITY.
	/// </summary>
	public sealed class AdoNetMsAccessUpdater : AdoNetBaseUpdater<OleDbCommand, OleDbConnection, OleDbDataAdapter, OleDbParameter>
	{
		public AdoNetMsAccessUpdater(IAdoNetQuerier associatedQuerier)
			: base(associatedQuerier)
		{
		}

		public override string QuotePrefix
		{
			get { return "["; }
		}

		public override string QuoteSuffix
		{
			get { return "]"; }
		}

		public override void Open(DataCacheInformation cacheInformation, string query)
		{
			Initialize(cacheInformation);
			Open(query);
		}

		public override void Open(DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters)
		{
			Initialize(cacheInformation);
			Open(spName, spParameters);
		}

		public override void Open(string query)
		{
			Open(query, null);
		}

		public override void Open(string spName, IAdoNetParameterCollection spParameters)
		{
			Open(ConnectionString, spName, spParameters);
		}

		public override void Open(SmartConnectionString connectionString, string query)
		{
			Open(connectionString, query, null);
		}

		public override void Open(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters)
		{
			ConnectionString = connectionString;
			Query = spName;
			AssignNewConnection(new OleDbConnection(connectionString.ConnectionString), true);

			Command = new OleDbCommand(ReplaceQueryPlaceholders(spName), Connection) { CommandType = DetectCommandType(spName) };
			if (spParameters != null)
				foreach (OleDbParameter parameter in spParameters)
					Command.Parameters.Add(parameter);

			DataAdapter = new OleDbDataAdapter(Command);
			DataAdapter.RowUpdating += (sender, e) => HandleRowUpdating(e);
			DataAdapter.RowUpdated += dataAdapter_RowUpdated;
			CommandBuilder = new OleDbCommandBuilder(DataAdapter);
			ApplySettingsToCommandBuilder();

			DataSet = new DataSet();
			TraceSql(Command, true, null);
			try
			{
				DataAdapter.Fill(DataSet);
			}
			catch (Exception exception)
			{
				TraceSqlError(Command, exception);
				throw;
			}
			TraceSql(Command, false, Table);
		}

		private void dataAdapter_RowUpdated(object sender, OleDbRowUpdatedEventArgs e)
		{
			HandleRowUpdated(e);
			if (e.StatementType == StatementType.Insert && e.Status == UpdateStatus.Continue)
			{
				using (var identityCommand = new OleDbCommand("SELECT @@IDENTITY", e.Command.Connection, e.Command.Transaction))
					LastIdentityValue = Convert.ToInt32(identityCommand.ExecuteScalar());
			}
		}
	}
}
