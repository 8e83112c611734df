// Stand-in for VistaDB's VistaDBConnectionStringBuilder: the keys that the project sets; the stand-in reads "Data Source".

using System;
using System.Data.Common;
using System.Globalization;

namespace VistaDB.Provider
{
    public sealed class VistaDBConnectionStringBuilder : DbConnectionStringBuilder
    {
        public VistaDBConnectionStringBuilder() { }
        public VistaDBConnectionStringBuilder(string connectionString) => ConnectionString = connectionString;

        public string DataSource { get => Read("Data Source"); set => this["Data Source"] = value; }

        public VistaDBDatabaseOpenMode OpenMode
        {
            get => Enum.TryParse(Read("Open Mode"), true, out VistaDBDatabaseOpenMode mode) ? mode : VistaDBDatabaseOpenMode.NonexclusiveReadWrite;
            set => this["Open Mode"] = value.ToString();
        }

        public bool Pooling { get => !bool.TryParse(Read("Pooling"), out bool value) || value; set => this["Pooling"] = value; }

        private string Read(string key) => TryGetValue(key, out object value) ? Convert.ToString(value, CultureInfo.InvariantCulture) : "";
    }
}
