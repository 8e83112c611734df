// Stand-in for VistaDB's VistaDBCommand: runs the project's SQL, translated to SQLite's dialect (see ..\..\SqliteStandIn\SqlTranslator.cs).

using System.Data.Common;

namespace VistaDB.Provider
{
    public sealed class VistaDBCommand : StandInCommand
    {
        public VistaDBCommand() { }
        public VistaDBCommand(string commandText) => CommandText = commandText;

        public VistaDBCommand(string commandText, VistaDBConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public new VistaDBParameter CreateParameter() => new VistaDBParameter();
        protected override DbParameter CreateDbParameter() => CreateParameter();
        protected override StandInCommand CreateEmpty() => new VistaDBCommand();
    }
}
