// Stand-in for SQL Server Compact's SqlCeConnectionStringBuilder: the keys that the project sets; the stand-in reads
// "Data Source" and "File Mode" ("Read Only").

using System.Data.Common;
using System.Globalization;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnectionStringBuilder : DbConnectionStringBuilder
    {
        public SqlCeConnectionStringBuilder() { }
        public SqlCeConnectionStringBuilder(string connectionString) => ConnectionString = connectionString;

        public string DataSource { get => Read("Data Source"); set => this["Data Source"] = value; }
        public string FileMode { get => Read("File Mode"); set => this["File Mode"] = value; }
        public int FlushInterval { get => ReadInt("Flush Interval"); set => this["Flush Interval"] = value; }
        public int MaxDatabaseSize { get => ReadInt("Max Database Size"); set => this["Max Database Size"] = value; }
        public int MaxBufferSize { get => ReadInt("Max Buffer Size"); set => this["Max Buffer Size"] = value; }

        private string Read(string key) => TryGetValue(key, out object value) ? Convert.ToString(value, CultureInfo.InvariantCulture) : "";
        private int ReadInt(string key) => int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : 0;
    }
}
