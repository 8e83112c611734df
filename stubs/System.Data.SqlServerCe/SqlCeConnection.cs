// Stand-in for SQL Server Compact's SqlCeConnection: opens the database file that "Data Source" names as a SQLite database.

using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : StandInConnection
    {
        public SqlCeConnection() : base("") { }
        public SqlCeConnection(string connectionString) : base(connectionString) { }

        /// <summary>SQLite writes each commit to the file itself, so there is no background flush that could fail.</summary>
        public event SqlCeFlushFailureEventHandler FlushFailure { add { } remove { } }

        public new SqlCeCommand CreateCommand() => new SqlCeCommand { Connection = this };
        protected override DbCommand CreateDbCommand() => CreateCommand();

        protected override string FilePath(string connectionString) => new SqlCeConnectionStringBuilder(connectionString).DataSource;

        protected override bool IsReadOnly(string connectionString) =>
            string.Equals(new SqlCeConnectionStringBuilder(connectionString).FileMode, "Read Only", StringComparison.OrdinalIgnoreCase);

        // SQLite's "busy" and "locked" are the file sharing violation (native error 25035) of SQL Server Compact. No inner
        // exception: SQLite's is not serializable, and SQL Server Compact's exception has none.
        internal override Exception Wrap(SqliteException exception) =>
            new SqlCeException(exception.Message, exception.SqliteErrorCode == 5 || exception.SqliteErrorCode == 6 ? 25035 : exception.SqliteErrorCode, null);
    }
}
