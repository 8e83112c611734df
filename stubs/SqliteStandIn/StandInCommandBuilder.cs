// Stand-in: the command builder part that the SQL Server Compact and VistaDB stand-ins share ([quoted] names, @pN parameters).

using System.Data;
using System.Data.Common;

#if VISTADB
namespace VistaDB.Provider
#else
namespace System.Data.SqlServerCe
#endif
{
    public abstract class StandInCommandBuilder : DbCommandBuilder
    {
        protected StandInCommandBuilder(DbDataAdapter adapter)
        {
            QuotePrefix = "[";
            QuoteSuffix = "]";
            DataAdapter = adapter;
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause) { }
        protected override string GetParameterName(int parameterOrdinal) => "@p" + parameterOrdinal;
        protected override string GetParameterName(string parameterName) => "@" + parameterName;
        protected override string GetParameterPlaceholder(int parameterOrdinal) => "@p" + parameterOrdinal;
        public override string QuoteIdentifier(string unquotedIdentifier) => "[" + unquotedIdentifier.Replace("]", "]]") + "]";
        public override string UnquoteIdentifier(string quotedIdentifier) => quotedIdentifier.Trim('[', ']').Replace("]]", "]");
    }
}
