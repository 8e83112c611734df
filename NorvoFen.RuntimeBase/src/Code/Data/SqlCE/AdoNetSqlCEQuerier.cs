using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Diagnostics.CodeAnalysis; // for SupressMessage attributes
using System.Runtime.InteropServices; // for ComVisibleAttribute
using Zeta.EnterpriseLibrary.Data; // for SmartConnectionString
using Zeta.EnterpriseLibrary.Data.Base;

namespace NorvoFen.RuntimeBase.Code.Data.SqlCE
{
	/// <summary>
	/// 	<para>Represents an SQL Server CE specific implementation of <see cref="IAdoNetQuerier"/>.</para>
	/// 	<para>For more details see the documentation of the base class <see cref="AdoNetBaseQuerier{TDbCommand,TDbConnection,TDbDataAdapter,TDbParameter}"/> which is fully implemented.</para>
	/// </summary>
	[ComVisible(false)]
	public sealed class AdoNetSqlCEQuerier:
		AdoNetBaseQuerier<SqlCeCommand, SqlCeConnection, SqlCeDataAdapter, SqlCeParameter>
	{
		#region Implementation of IAdoNetQuerier (public)

		/// <exclude/>
		public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters)
		{
			return new AdoNetSqlCEParameterCollection(parameters);
		}

		/// <exclude/>
		public override IAdoNetTransactionScope CreateTransactionScope()
		{
			return new AdoNetSqlCETransactionScope(this);
		}

		/// <exclude/>
		public override IAdoNetUpdater CreateUpdater()
		{
			return new AdoNetSqlCEUpdater(this);
		}

		/// <exclude/>
		public override string QuotePrefix
		{
			get { return "["; }
		}

		/// <exclude/>
		public override string QuoteSuffix
		{
			get { return "]"; }
		}

		#endregion
		#region Implementation of AdoNetBaseQuerier specific methods and properties

		/// <summary>Returns the SQL statement to select the last assigned identity value of a certain connection and table.</summary>
		/// <param name="connection">The <see cref="DbConnection"/> for which the statement will be created.</param>
		/// <param name="tableName">The view or table for which to get the assigned identity value.</param>
		protected override string GetIdentitySelectSql(DbConnection connection, string tableName)
		{
			// The compact engine has no IDENT_CURRENT; @@IDENTITY is the last identity value of the
			// connection, and the table name is not used.
			return "SELECT @@IDENTITY";
		}

		#endregion
		#region Utility Methods (overrides resembling ADO.NET 1.1 IAdoNetQuerier interface capabilities)
		#region Related to generic retrieving of information based on information schema capabilities

		/// <exclude/>
		/// <overloads>Retrieves information about the available tables.</overloads>
		public override string[] GetTableNames(SmartConnectionString connectionString)
		{
			DataTable infoTable =
				ExecuteTable(connectionString, @"SELECT * 
				FROM INFORMATION_SCHEMA.TABLES
				WHERE TABLE_TYPE = 'BASE TABLE'
				ORDER BY TABLE_TYPE, TABLE_NAME");
			// Callers get null, never an empty array, both when the query returns no table and
			// when it finds no rows.
			if (infoTable == null)
			{
				return null;
			}

			List<string> retList = new List<string>();
			string tableName;
			foreach (DataRow row in infoTable.Rows)
			{
				// The list keeps the query's order, which is by type and then by name.
				DBHelper.ReadField(out tableName, row["TABLE_NAME"]);
				retList.Add(tableName);
			}
			if (retList.Count > 0)
			{
				return retList.ToArray();
			}
			else
			{
				return null;
			}
		}

		/// <exclude/>
		/// <overloads>Executes the 'DROP COLUMN' statement on a certain table column.</overloads>
		public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			// Names may arrive already bracketed; trimming first keeps the existence check and the
			// later bracket wrap from doubling the quotes.
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);
			// Dropping only after the existence check makes the call a no-op for a column that is
			// absent, so it can be repeated.
			if (ContainsTableColumn(connectionString, tableName, columnName) == true)
			{
				ExecuteNonQuery(connectionString, string.Format(@"ALTER TABLE [{0}]
						DROP COLUMN [{1}]", escapeIdentifier(tableName), escapeIdentifier(columnName)));
			}
		}

		/// <exclude/>
		/// <overloads>Executes the 'DROP INDEX' statement on a certain index belonging to a certain table.</overloads>
		public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName)
		{
			tableName = TrimQuotes(tableName);
			indexName = TrimQuotes(indexName);
			if (ContainsIndex(connectionString, tableName, indexName) == true)
			{
				ExecuteNonQuery(connectionString, string.Format(@"ALTER TABLE [{0}]
						DROP INDEX [{1}]", escapeIdentifier(tableName), escapeIdentifier(indexName)));
			}
		}

		/// <exclude/>
		/// <overloads>Drops all the constraints of a certain table.</overloads>
		public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName)
		{
			tableName = TrimQuotes(tableName);
			using (SqlCeConnection conn = new SqlCeConnection())
			{
				conn.ConnectionString = connectionString.ConnectionString;
				conn.Open();

				/* drop all indexes of foreign keys */
				DataTable infoTable = conn.GetSchema("Indexes"
					, new string[] { null, null, null, null });
				string strTableName;
				string strConstraintName;
				foreach (DataRow row in infoTable.Rows)
				{
					DBHelper.ReadField(out strTableName, row["TABLE_NAME"]);
					DBHelper.ReadField(out strConstraintName, row["CONSTRAINT_NAME"]);
					// The table match ignores case, like the name checks in the other schema
					// lookups here.
					if (string.Compare(strTableName, tableName, true) == 0)
					{
						DropIndex(connectionString, strTableName, strConstraintName);
					}
				}

				/* drop all foreign keys */
				infoTable = conn.GetSchema("ForeignKeys"
					, new string[] { null, null, null, null });
				string strPkTableName;
				string strPkConstraintName;
				foreach (DataRow row in infoTable.Rows)
				{
					DBHelper.ReadField(out strPkTableName, row["TABLE_NAME"]);
					DBHelper.ReadField(out strPkConstraintName, row["CONSTRAINT_NAME"]);
					if (string.Compare(strPkTableName, tableName, true) == 0)
					{
						DropConstraint(connectionString, strPkTableName, strPkConstraintName);
					}
				}
			}
		}

		/// <exclude/>
		/// <overloads>Checks whether a certain table has a constraint with certain name.</overloads>
		public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
		{
			tableName = TrimQuotes(tableName);
			constraintName = TrimQuotes(constraintName);
			using (SqlCeConnection conn = new SqlCeConnection())
			{
				conn.ConnectionString = connectionString.ConnectionString;
				conn.Open();

				// constraints and key constraints
				DataTable infoTable = conn.GetSchema("Indexes"
					, new string[] { null, null, null, null });
				string strTableName;
				string strConstraintName;
				foreach (DataRow row in infoTable.Rows)
				{
					DBHelper.ReadField(out strTableName, row["TABLE_NAME"]);
					DBHelper.ReadField(out strConstraintName, row["CONSTRAINT_NAME"]);
					if (string.Compare(strTableName, tableName, true) == 0
						&& string.Compare(strConstraintName, constraintName, true) == 0)
					{
						return true;
					}
				}

				// referential constraints
				infoTable = conn.GetSchema("ForeignKeys"
					, new string[] { null, null, null, null });
				string strPkTableName;
				string strUkConstraintName;
				foreach (DataRow row in infoTable.Rows)
				{
					DBHelper.ReadField(out strPkTableName, row["TABLE_NAME"]);
					DBHelper.ReadField(out strUkConstraintName, row["CONSTRAINT_NAME"]);
					if (string.Compare(strPkTableName, tableName, true) == 0
						&& string.Compare(strUkConstraintName, constraintName, true) == 0)
					{
						return true;
					}
				}
				// Returning from inside the using block still disposes the connection.
				return false;
			}
		}

		/// <exclude/>
		/// <overloads>Checks whether a certain table has a certain index.</overloads>
		public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName)
		{
			tableName = TrimQuotes(tableName);
			indexName = TrimQuotes(indexName);
			using (SqlCeConnection conn = new SqlCeConnection())
			{
				conn.ConnectionString = connectionString.ConnectionString;
				conn.Open();
				DataTable infoTable = conn.GetSchema("Indexes"
					, new string[] { null, null, null, null });
				string strTableName;
				string strConstraintName;
				foreach (DataRow row in infoTable.Rows)
				{
                    // Both names are compared case-insensitively, so an index differing only in
                    // case counts as present.
                    DBHelper.ReadField(out strTableName, row["TABLE_NAME"]);
                    DBHelper.ReadField(out strConstraintName, row["CONSTRAINT_NAME"]);
					if (string.Compare(strTableName, tableName, true) == 0
						&& string.Compare(strConstraintName, indexName, true) == 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <exclude/>
		/// <overloads>Drops a certain constraint of a certain table if it exists.</overloads>
		public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
		{
			tableName = TrimQuotes(tableName);
			constraintName = TrimQuotes(constraintName);
			// As with the column and index drops, an absent constraint is skipped without error.
			if (ContainsConstraint(connectionString, tableName, constraintName) == true)
			{
				ExecuteNonQuery(connectionString, string.Format(@"ALTER TABLE [{0}]
						DROP CONSTRAINT [{1}]", escapeIdentifier(tableName), escapeIdentifier(constraintName)));
			}
		}

		/// <exclude/>
		/// <overloads>Formats the date and time part for this kind of database. Extra care for the 1950-00-00 problem is taken.</overloads>
		public override string FormatDateAndTime(DateTime dateToFormat)
		{
			return DBHelper.FormatSqlServerDateAndTime(dateToFormat);
		}

		/// <exclude/>
		/// <overloads>Formats the date part (only) for this kind of database. Extra care for the 1950-00-00 problem is taken.</overloads>
		public override string FormatDateOnly(DateTime dateToFormat)
		{
			return DBHelper.FormatSqlServerDateOnly(dateToFormat);
		}

		/// <exclude/>
		/// <overloads>Formats the time (of day) part (only) for this kind of database. Extra care for the 1950-00-00 problem is taken.</overloads>
		public override string FormatTimeOnly(DateTime dateToFormat)
		{
			return DBHelper.FormatSqlServerTimeOnly(dateToFormat);
		}

		/// <summary>Escapes a name for use within square brackets.</summary>
		private static string escapeIdentifier(string name)
		{
			// A closing bracket inside a name is doubled so that it cannot end the bracketed
			// identifier early; a]b becomes a]]b.
			return name == null ? null : name.Replace("]", "]]");
		}
		#endregion

		#region Logging Sync Object

		/// <summary>
		/// The getter always returns null and the setter ignores its value, so no shared lock
		/// object is kept for this querier.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public override object LockObject
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		#endregion
		#endregion
	}
}
