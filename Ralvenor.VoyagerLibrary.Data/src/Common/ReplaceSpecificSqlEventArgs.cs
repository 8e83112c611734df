using System;

namespace Ralvenor.VoyagerLibrary.Data.Common
{
	/// <summary>
	/// Carries the SQL text of a query before it runs; a handler may replace it.
	/// </summary>
	public class ReplaceSpecificSqlEventArgs : EventArgs
	{
		public ReplaceSpecificSqlEventArgs(string sql)
		{
			Sql = sql;
		}

		public string Sql { get; set; }
	}
}
