using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Data.Base;

namespace Ralvenor.VoyagerLibrary.Data.Sql
{
	/// <summary>
	/// This parameter collection is used for SqlServer Queries.
	/// </summary>
	[ComVisibleAttribute(false)]
	public class AdoNetSqlParameterCollection : AdoNetBaseParameterCollection<SqlParameter>
	{
		/// <summary>
		/// Creates a empty SqlServer parameter collection.
		/// </summary>
		public AdoNetSqlParameterCollection()
		{
		}

		/// <summary>
		/// Loads a collection of parameterized values.
		/// </summary>
		/// <param name="parameters">The values to load into the collection.</param>
		public AdoNetSqlParameterCollection(params DbParameter[] parameters)
			: base(parameters)
		{
		}
	}
}
