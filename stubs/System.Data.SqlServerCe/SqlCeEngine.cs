// Stand-in for SQL Server Compact's SqlCeEngine: creates, compacts, shrinks, verifies, repairs and upgrades the
// database file, done on the SQLite file (see ..\SqliteStandIn\SqliteFiles.cs).

using System.IO;
using SqliteStandIn;

namespace System.Data.SqlServerCe
{
    public enum RepairOption
    {
        RecoverAllPossibleRows,
        DeleteCorruptedRows
    }

    public sealed class SqlCeEngine : IDisposable
    {
        public SqlCeEngine() { }
        public SqlCeEngine(string connectionString) => LocalConnectionString = connectionString;

        public string LocalConnectionString { get; set; }

        private string FilePath => new SqlCeConnectionStringBuilder(LocalConnectionString).DataSource;

        public void CreateDatabase() => SqliteFiles.Create(FilePath);

        /// <summary>Compacts the file in place, or into the file that <paramref name="destConnectionString"/> names.</summary>
        public void Compact(string destConnectionString)
        {
            string destination = string.IsNullOrEmpty(destConnectionString) ? null : new SqlCeConnectionStringBuilder(destConnectionString).DataSource;
            if (string.IsNullOrEmpty(destination) || string.Equals(Path.GetFullPath(destination), Path.GetFullPath(FilePath), StringComparison.Ordinal))
            {
                SqliteFiles.Compact(FilePath);
                return;
            }
            File.Copy(FilePath, destination, false);
            SqliteFiles.Compact(destination);
        }

        public void Shrink() => SqliteFiles.Compact(FilePath);

        public bool Verify() => SqliteFiles.Verify(FilePath);

        public void Repair(string connectionString, RepairOption options) =>
            SqliteFiles.Repair(new SqlCeConnectionStringBuilder(connectionString ?? LocalConnectionString).DataSource);

        /// <summary>The SQLite file has one format only: upgrading in place compacts it, to another file copies it there.</summary>
        public void Upgrade() => Compact(null);

        public void Upgrade(string destConnectionString) => Compact(destConnectionString);

        public void Dispose() { }
    }
}
