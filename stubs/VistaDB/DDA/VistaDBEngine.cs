// Stand-in for VistaDB's direct data access engine: the project only clears its open connections, which for the
// SQLite stand-in means closing the pooled ones.

using Microsoft.Data.Sqlite;

namespace VistaDB.DDA
{
    public static class VistaDBEngine
    {
        public static readonly VistaDBEngineConnections Connections = new VistaDBEngineConnections();
    }

    public sealed class VistaDBEngineConnections
    {
        internal VistaDBEngineConnections() { }

        public void Clear() => SqliteConnection.ClearAllPools();
    }
}
