/*
 * Binds the shared base parameter collection to SQL Server Compact parameters, with an empty
 * constructor and one that hands the given parameters to the base.
 */
using System.Data.SqlServerCe;
using System.Runtime.InteropServices;
using Zeta.EnterpriseLibrary.Data.Base;

namespace NorvoFen.RuntimeBase.Code.Data.SqlCE
{
	[ComVisible(false)]
	public class AdoNetSqlCEParameterCollection : AdoNetBaseParameterCollection<SqlCeParameter>
	{
		public AdoNetSqlCEParameterCollection()
		{
		}

		public AdoNetSqlCEParameterCollection(params System.Data.Common.DbParameter[] parameters)
			: base(parameters)
		{
		}
	}
}
