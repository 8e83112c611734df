/*
 * Ties the shared transaction-scope base to SQL Server CE connections, with no added behaviour of
 * its own.
 */
using System.Data.Common;
using System.Data.SqlServerCe;

using System.Runtime.InteropServices;

using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;

namespace NorvoFen.RuntimeBase.Code.Data.SqlCE
{
	[ComVisible(false)]
	public sealed class AdoNetSqlCETransactionScope : AdoNetBaseTransactionScope<SqlCeConnection>
	{
		/// <summary>
		/// AdoNetSqlCEQuerier.CreateTransactionScope passes itself here.
		/// </summary>
		public AdoNetSqlCETransactionScope(IAdoNetQuerier associatedQuerier)
			: base(associatedQuerier)
		{
		}
	}
}
