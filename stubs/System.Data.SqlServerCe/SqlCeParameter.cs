// Stand-in for SQL Server Compact's SqlCeParameter.

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeParameter : StandInParameter
    {
        public SqlCeParameter() { }

        public SqlCeParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }
    }
}
