// Stand-in for VistaDB's VistaDBConnection: opens the .vdb4 file that "Data Source" names as a SQLite database;
// PackDatabase compacts it, ClearAllPools closes pooled connections.

using System;
using System.Data.Common;
using Microsoft.Data.Sqlite;
using SqliteStandIn;
using VistaDB.Diagnostic;

namespace VistaDB.Provider
{
    public sealed class VistaDBConnection : StandInConnection
    {
        public VistaDBConnection() : base("") { }
        public VistaDBConnection(string connectionString) : base(connectionString) { }

        public new VistaDBCommand CreateCommand() => new VistaDBCommand { Connection = this };
        protected override DbCommand CreateDbCommand() => CreateCommand();

        protected override string FilePath(string connectionString) => new VistaDBConnectionStringBuilder(connectionString).DataSource;
        protected override bool IsReadOnly(string connectionString) => false;
        internal override Exception Wrap(SqliteException exception) => new VistaDBException(exception.Message, exception.SqliteErrorCode, exception);

        public static void ClearAllPools() => SqliteConnection.ClearAllPools();

        public static void PackDatabase(string fileName) => SqliteFiles.Compact(fileName);
    }
}
