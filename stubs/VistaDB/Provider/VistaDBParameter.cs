// Stand-in for VistaDB's VistaDBParameter.

namespace VistaDB.Provider
{
    public sealed class VistaDBParameter : StandInParameter
    {
        public VistaDBParameter() { }

        public VistaDBParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        /// <summary>The column type that VistaDB would bind; SQLite binds the value by its own type.</summary>
        public VistaDBType VistaDBType { get; set; }
    }
}
