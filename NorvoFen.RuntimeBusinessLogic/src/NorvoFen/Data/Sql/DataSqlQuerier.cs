// NorvoFen.Data (a product assembly that is not in the repository; only 006 uses it): the querier of a project
// database on SQL Server, as 006's IDataQuerier; the SQL Server specific work is 018's AdoNetSqlQuerier's.
using System.Data.SqlClient;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Sql;

namespace NorvoFen.Data.Sql
{
    public sealed class DataSqlQuerier : DelegatingQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter, AdoNetSqlQuerier>
    {
        public override IAdoNetUpdater CreateUpdater() => new AdoNetSqlUpdater(this);
    }
}
