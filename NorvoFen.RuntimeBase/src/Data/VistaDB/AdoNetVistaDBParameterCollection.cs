/*
 * Collection of VistaDBParameter objects for VistaDB data access; both constructors defer to
 * AdoNetBaseParameterCollection, and the second passes the given DbParameter array on to the base.
 */
using System.Data.Common;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Data.Base;
using global::VistaDB.Provider;

namespace NorvoFen.RuntimeBase.Data.VistaDB
{
	/// <summary>
	/// Parameters-Collection für den Datenzugriff auf Basis VistaDB. 
	/// </summary>
	[ComVisible(false)]
	public class AdoNetVistaDBParameterCollection : AdoNetBaseParameterCollection<VistaDBParameter>
	{
		public AdoNetVistaDBParameterCollection()
		{ }

		public AdoNetVistaDBParameterCollection(params DbParameter[] parameters)
			: base(parameters)
		{ }
	}
}
