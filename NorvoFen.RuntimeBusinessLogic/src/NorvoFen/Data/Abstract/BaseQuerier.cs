// NorvoFen.Data (a product assembly that is not in the repository; only 006 uses it): the base of the project's
// queriers, 018's AdoNetBaseQuerier under the name that 006's callers use (ProjectMover calls its SplitSqlStatementsOnGO).
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Base;

namespace NorvoFen.Data.Abstract
{
    public abstract class BaseQuerier<TDbCommand, TDbConnection, TDbDataAdapter, TDbParameter> :
        AdoNetBaseQuerier<TDbCommand, TDbConnection, TDbDataAdapter, TDbParameter>
        where TDbCommand : DbCommand, new()
        where TDbConnection : DbConnection, new()
        where TDbDataAdapter : DbDataAdapter, new()
        where TDbParameter : DbParameter, new()
    {
    }
}
