// NorvoFen.Data (a product assembly that is not in the repository; only 006 uses it): the querier of a project
// database in an Access (Jet) file, as 006's IDataQuerier; the Access specific work is 018's AdoNetMsAccessQuerier's.
using System.Data.OleDb;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Data.MsAccess;

namespace NorvoFen.Data.MsAccess
{
    public sealed class DataMsAccessQuerier : DelegatingQuerier<OleDbCommand, OleDbConnection, OleDbDataAdapter, OleDbParameter, AdoNetMsAccessQuerier>
    {
        public override IAdoNetUpdater CreateUpdater() => new AdoNetMsAccessUpdater(this);

        /// <summary>
        /// The constraints of this querier's database (its connection string).
        /// </summary>
        public SchemaConstraintInfo[] GetConstraintInfos()
        {
            Inner.ConnectionString = ConnectionString;
            return Inner.GetConstraintInfos();
        }
    }
}
