// Stand-in for SQL Server Compact's SqlCeCommand: runs the project's SQL, translated to SQLite's dialect (see ..\SqliteStandIn\SqlTranslator.cs).

using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : StandInCommand
    {
        public SqlCeCommand() { }
        public SqlCeCommand(string commandText) => CommandText = commandText;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public new SqlCeParameter CreateParameter() => new SqlCeParameter();
        protected override DbParameter CreateDbParameter() => CreateParameter();
        protected override StandInCommand CreateEmpty() => new SqlCeCommand();
    }
}
