// NorvoFen.Data (a product assembly that is not in the repository; only 006 uses it): hands a querier an open
// connection of the caller's, and the object to lock while it is used.
using System.Data;

namespace NorvoFen.Data.Abstract
{
    public interface IExternalConnectionProvider
    {
        IDbConnection GetConnection();

        object GetLockObject();
    }
}
