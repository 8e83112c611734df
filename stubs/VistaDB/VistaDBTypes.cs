// Stand-in for VistaDB's enums that the project names: a parameter's column type and a database's open mode.

namespace VistaDB
{
    public enum VistaDBType
    {
        Int
    }

    public enum VistaDBDatabaseOpenMode
    {
        NonexclusiveReadWrite
    }
}
