// Stand-in: the parameter part that the SQL Server Compact and VistaDB stand-ins share; its value is bound to SQLite by name.

using System;
using System.Data;
using System.Data.Common;

#if VISTADB
namespace VistaDB.Provider
#else
namespace System.Data.SqlServerCe
#endif
{
    public abstract class StandInParameter : DbParameter, ICloneable
    {
        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; } = "";
        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = "";
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get; set; }
        public override void ResetDbType() => DbType = DbType.String;
        public object Clone() => MemberwiseClone();
    }
}
