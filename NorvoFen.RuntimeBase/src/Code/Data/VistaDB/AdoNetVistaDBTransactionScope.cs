/*
 * Binds the shared ADO.NET transaction scope to VistaDB connections. It adds no behaviour of its
 * own, passes the querier straight to the base class, and is hidden from COM.
 */
using System.Data.Common;
using System.Runtime.InteropServices;
using Zeta.EnterpriseLibrary;
using Zeta.EnterpriseLibrary.Logging;
using VistaDB.Provider;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBase.Code.Sys;
using Zeta.EnterpriseLibrary.Windows;
using Zeta.EnterpriseLibrary.Common.IO;

namespace NorvoFen.RuntimeBase.Code.Data.VistaDB
{
	#region Transaktions-Scope
	[ComVisible(false)]
	public sealed class AdoNetVistaDBTransactionScope : AdoNetBaseTransactionScope<VistaDBConnection>
	{
		#region Konstruktoren
		public AdoNetVistaDBTransactionScope(IAdoNetQuerier associatedQuerier)
			:
			base(associatedQuerier)
		{
		}
		#endregion
	}
	#endregion
}
