using System;
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;

namespace Ralvenor.VoyagerLibrary.Data.Base
{
	/// <summary>
	/// Opens the rows of a query for change and writes them back; see
	/// <see cref="AdoNetBaseUpdater{TDbCommand,TDbConnection,TDbDataAdapter,TDbParameter}"/>.
	/// </summary>
	public interface IAdoNetUpdater : IDisposable
	{
		IAdoNetQuerier AssociatedQuerier { get; }
		SmartConnectionString ConnectionString { get; }
		string Query { get; }
		DataSet DataSet { get; }
		DbDataAdapter DataAdapter { get; }
		DataTable Table { get; }
		DataRowCollection Rows { get; }
		DataRow Row { get; }
		bool HasRow { get; }
		int LastIdentityValue { get; }
		string QuotePrefix { get; }
		string QuoteSuffix { get; }
		object LockObject { get; set; }

		void Open(DataCacheInformation cacheInformation, string query);
		void Open(DataCacheInformation cacheInformation, string spName, IAdoNetParameterCollection spParameters);
		void Open(string query);
		void Open(string spName, IAdoNetParameterCollection spParameters);
		void Open(SmartConnectionString connectionString, string query);
		void Open(SmartConnectionString connectionString, string spName, IAdoNetParameterCollection spParameters);

		DataRow AddNewRow();
		DataRow CheckGetOrAddNewRow();
		int Update();
		int Update(IdentityControl identityControl);
		int Update(ref int id, string tableName);
	}
}
