using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Data.Base;

namespace Ralvenor.VoyagerLibrary.Data.Sql
{
	/// <summary>
	/// This is the implementation of the IAdoNetQuerier interface for Microsoft SQL Server.
	/// </summary>
	[ComVisibleAttribute(false)]
	public sealed class AdoNetSqlQuerier : AdoNetBaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>
	{
		/// <summary>
		/// Gets or sets the lock object that synchronizes multiple threads of this query object.
		/// This implementation uses no lock object and always returns null.
		/// </summary>
		public override object LockObject
		{
			// Returning null tells callers that no locking is applied; any value that is set is
			// discarded.
			get { return null; }
			set {}
		}

		/// <summary>
		/// Gets a value that is used as the quote prefix character. For example,
		/// MySql would return an accent grave ( ` ) as the quote prefix value
		/// and SQL Server would return an open bracket ( [ ) as the quote prefix
		/// value.
		/// </summary>
		public override string QuotePrefix
		{
			get { return "["; }
		}

		/// <summary>
		/// Gets a value that is used as the quote suffix character. For example,
		/// MySql would return an accent grave ( ` ) as the quote suffix value
		/// and SQL Server would return a closing bracket ( ] ) as the quote suffix
		/// value.
		/// </summary>
		public override string QuoteSuffix
		{
			get { return "]"; }
		}

		/// <summary>
		/// Creates a new parameter collection for queries. Use this to add parameters
		/// to an object.
		/// </summary>
		/// <param name="parameters">A set of parameters/values to create a new parameter collection for queries.</param>
		public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters)
		{
			return new AdoNetSqlParameterCollection(parameters);
		}

		/// <summary>
		/// Create a new table updater class for this query class. Use this to update
		/// table data.
		/// </summary>
		public override IAdoNetUpdater CreateUpdater()
		{
			return new AdoNetSqlUpdater(this);
		}

		/// <summary>
		/// Gets table names for a connection.
		/// </summary>
		/// <param name="connectionString">The connection string to use.</param>
		public override string[] GetTableNames(SmartConnectionString connectionString)
		{
			// Views are excluded by the TABLE_TYPE filter; sorting by TABLE_TYPE has no effect
			// once the filter is applied, so the order is by TABLE_NAME.
			DataTable tables = ExecuteTable(connectionString, @"SELECT * 
																FROM INFORMATION_SCHEMA.TABLES
																WHERE TABLE_TYPE = 'BASE TABLE'
																ORDER BY TABLE_TYPE, TABLE_NAME");

			// A null table from ExecuteTable is passed on as null rather than an empty array.
			if (tables == null)
				return null;

			List<string> result = new List<string>();

			foreach (DataRow table in tables.Rows)
			{
				string tableName;
				
				DBHelper.ReadField(out tableName, table["TABLE_NAME"]);

				result.Add(tableName);
			}

			// An empty table list also returns null, so callers must check for null and not for
			// Length 0.
			if (result.Count > 0)
				return result.ToArray();

			return null;
		}

		/// <summary>
		/// Drops a column in a table.
		/// </summary>
		/// <remarks>
		/// You must make sure the column trying to be dropped has no dependencies.
		/// Meaning that the column itself has to be completely disconnected
		/// from all relationships, indexes and defaults. This method will not clean up
		/// the column's dependencies.
		/// </remarks>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="tableName">The table name to drop a column in.</param>
		/// <param name="columnName">The column name to drop.</param>
		public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			// Quotes are trimmed first and closing brackets doubled afterwards, so a name passed
			// as [a]b] becomes [a]]b] in the statement instead of breaking out of the identifier.
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);

			// The column is only dropped when it exists, so dropping a missing column is silently
			// a no-op; dependencies still make the ALTER fail.
			if (ContainsTableColumn(connectionString, tableName, columnName))
			{
				ExecuteNonQuery(connectionString, String.Format(@"ALTER TABLE [{0}]
						DROP COLUMN [{1}]", tableName.Replace("]", "]]"), columnName.Replace("]", "]]")));
			}
		}

		/// <summary>
		/// Drops a index from a table.
		/// </summary>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="tableName">The table name to drop a index in.</param>
		/// <param name="indexName">The index name to drop.</param>
		public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName)
		{
			tableName = TrimQuotes(tableName);
			indexName = TrimQuotes(indexName);

			// A missing index is skipped without error.
			if (ContainsIndex(connectionString, tableName, indexName))
			{
				ExecuteNonQuery(connectionString, String.Format(@"DROP INDEX [{1}]
						ON [{0}]", tableName.Replace("]", "]]"), indexName.Replace("]", "]]")));
			}
		}

		/// <summary>
		/// Drops all constraints for a table.
		/// </summary>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="tableName">The table name to drop all constraints on.</param>
		public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName)
		{
			tableName = TrimQuotes(tableName);

			using (SqlConnection connection = new SqlConnection())
			{
				connection.ConnectionString = connectionString.ConnectionString;

				// GetSchema with restriction arrays requires an open connection; without Open the
				// call throws.
				connection.Open(); // Needed to initialize the SchemaRestrictionCollection!

				// Iterate through indexes
				DataTable schemaTable = connection.GetSchema("Indexes", new string[4] { null, null, null, null });

				foreach (DataRow schemaRow in schemaTable.Rows)
				{
					string schemaTableName;
					string schemaConstraintName;
						
					DBHelper.ReadField(out schemaTableName, schemaRow["TABLE_NAME"]);
					DBHelper.ReadField(out schemaConstraintName, schemaRow["CONSTRAINT_NAME"]);

					// Each match calls DropIndex, which opens its own connection and queries the
					// schema again, so the cost grows with the number of indexes in the whole
					// database.
					if (String.Compare(schemaTableName, tableName, StringComparison.OrdinalIgnoreCase) == 0)
						DropIndex(connectionString, schemaTableName, schemaConstraintName);
				}

				// Iterate through foreign keys
				schemaTable = connection.GetSchema("ForeignKeys", new string[] { null, null, null, null });

				foreach (DataRow schemaRow in schemaTable.Rows)
				{
					string schemaTableName;
					string schemaConstraintName;
						
					DBHelper.ReadField(out schemaTableName, schemaRow["TABLE_NAME"]);
					DBHelper.ReadField(out schemaConstraintName, schemaRow["CONSTRAINT_NAME"]);

					if (String.Compare(schemaTableName, tableName, StringComparison.OrdinalIgnoreCase) == 0)
						DropConstraint(connectionString, schemaTableName, schemaConstraintName);
				}
			}
		}

		/// <summary>
		/// Determines if a constraint exists within a particular table.
		/// </summary>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="tableName">The table name to check for a constraint.</param>
		/// <param name="constraintName">The constraint name to check for.</param>
		public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
		{
			tableName = TrimQuotes(tableName);
			constraintName = TrimQuotes(constraintName);

			DataTable schemaTable;

			using (SqlConnection connection = new SqlConnection())
			{
				connection.ConnectionString = connectionString.ConnectionString;

				connection.Open(); // Needed to initialize the SchemaRestrictionCollection!

				// Iterate through indexes
				schemaTable = connection.GetSchema("Indexes", new string[] { null, null, null, null });

				foreach (DataRow schemaRow in schemaTable.Rows)
				{
					string schemaTableName;
					string schemaConstraintName;
						
					DBHelper.ReadField(out schemaTableName, schemaRow["TABLE_NAME"]);
					DBHelper.ReadField(out schemaConstraintName, schemaRow["CONSTRAINT_NAME"]);

					// Both the table and the constraint name are compared case-insensitively, and
					// the schema owner is ignored, so same-named tables in different schemas count
					// as a match.
					if (String.Compare(schemaTableName, tableName, StringComparison.OrdinalIgnoreCase) == 0
						&& String.Compare(schemaConstraintName, constraintName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						return true;
					}
				}

				// Iterate through foreign keys
				schemaTable = connection.GetSchema("ForeignKeys", new string[] { null, null, null, null });

				foreach (DataRow schemaRow in schemaTable.Rows)
				{
					string schemaTableName;
					string schemaConstraintName;
						
					DBHelper.ReadField(out schemaTableName, schemaRow["TABLE_NAME"]);
					DBHelper.ReadField(out schemaConstraintName, schemaRow["CONSTRAINT_NAME"]);

					if (String.Compare(schemaTableName, tableName, StringComparison.OrdinalIgnoreCase) == 0
						&& String.Compare(schemaConstraintName, constraintName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Determines if an index exists within a particular table.
		/// </summary>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="tableName">The table name to check for a index.</param>
		/// <param name="indexName">The index name to check for.</param>
		public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName)
		{
			tableName = TrimQuotes(tableName);
			indexName = TrimQuotes(indexName);

			DataTable schemaTable;

			using (SqlConnection connection = new SqlConnection())
			{
				connection.ConnectionString = connectionString.ConnectionString;

				connection.Open(); // Needed to initialize the SchemaRestrictionCollection!

				// Iterate through indexes
				schemaTable = connection.GetSchema("Indexes", new string[] { null, null, null, null });

				foreach (DataRow schemaRow in schemaTable.Rows)
				{
					string schemaTableName;
					string schemaConstraintName;
						
					DBHelper.ReadField(out schemaTableName, schemaRow["TABLE_NAME"]);
					DBHelper.ReadField(out schemaConstraintName, schemaRow["CONSTRAINT_NAME"]);

					if (String.Compare(schemaTableName, tableName, StringComparison.OrdinalIgnoreCase) == 0
						&& String.Compare(schemaConstraintName, indexName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Drops a constraint from a table.
		/// </summary>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="tableName">The table name to drop a constraint in.</param>
		/// <param name="constraintName">The constraint name to drop.</param>
		public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
		{
			tableName = TrimQuotes(tableName);
			constraintName = TrimQuotes(constraintName);

			// A missing constraint is skipped without error.
			if (ContainsConstraint(connectionString, tableName, constraintName))
			{
				ExecuteNonQuery(connectionString, String.Format(@"ALTER TABLE [{0}]
						DROP CONSTRAINT [{1}]", tableName.Replace("]", "]]"), constraintName.Replace("]", "]]")));
			}
		}

		/// <summary>
		/// Determines if a column is an identity column within a particular table.
		/// </summary>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="tableName">The table name to check for an identity column.</param>
		/// <param name="columnName">The column name to check.</param>
		public override bool IsIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);

			// Names are embedded as string literals here, so single quotes are doubled instead of
			// closing brackets; the match uses table and column names without a schema.
			object returnValue = ExecuteValue(connectionString, String.Format(@"SELECT COLUMNPROPERTY(t.id, c.name, 'IsIdentity') AS IsIdentity
							FROM sysindexkeys k
							INNER JOIN syscolumns c ON c.id=k.id AND c.colid=k.colid
							INNER JOIN sysindexes i ON i.id=k.id AND i.indid=k.indid
							INNER JOIN sysobjects p ON i.name=p.name AND i.id=p.parent_obj
							INNER JOIN sysobjects t ON i.id=t.id AND t.xtype='U'
							WHERE t.Name='{0}' AND c.Name='{1}'", tableName.Replace("'", "''"), columnName.Replace("'", "''")));

			// A null result means no matching row, for example a column that is not part of any
			// index, and it is treated as not an identity column.
			if (returnValue == null)
				return false;

			int identityResult;

			// COLUMNPROPERTY returns 1 for identity, 0 for not, and NULL for an unknown column, so
			// only a parsed value of exactly 1 counts as true.
			if (Int32.TryParse(returnValue.ToString(), out identityResult))
				return (identityResult == 1);

			return false;
		}

		/// <summary>
		/// Makes a column an identity column within a particular table.
		/// </summary>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="tableName">The table name to make an identity column.</param>
		/// <param name="columnName">The column name to make an identity column.</param>
		public override void MakeIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);

			// The identity seed is the highest existing value plus one, so a table whose highest
			// key is 12 starts new values at 13.
			int count = Convert.ToInt32(ExecuteValue(connectionString, String.Format("SELECT ISNULL(MAX([{1}]), 0) FROM [{0}]", tableName.Replace("]", "]]"), columnName.Replace("]", "]]"))));

			// SQL Server generally rejects adding IDENTITY to an existing column through ALTER
			// COLUMN, so this statement can fail at runtime; callers must be ready for the
			// exception.
			ExecuteNonQuery(connectionString, String.Format(@"ALTER TABLE [{0}]
					ALTER COLUMN [{1}] INTEGER NOT NULL IDENTITY ({2}, 1)", tableName.Replace("]", "]]"), columnName.Replace("]", "]]"), count + 1));

		}

		/// <summary>
		/// Determines if a column is as primary key column.
		/// </summary>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="tableName">The table name to check for a primary key column.</param>
		/// <param name="columnName">The column name to check.</param>
		public override bool IsPrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);

			// The constraint join matches on CONSTRAINT_NAME alone, without schema or table, so a
			// same-named constraint elsewhere can supply the column that gets compared.
			object result = ExecuteValue(connectionString, String.Format(@"SELECT ccu.COLUMN_NAME
                        FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS AS tc
                        INNER JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE AS ccu
    	                      ON tc.CONSTRAINT_NAME = ccu.CONSTRAINT_NAME
                        WHERE tc.TABLE_NAME = '{0}'
                        AND tc.CONSTRAINT_TYPE = 'PRIMARY KEY'", tableName.Replace("'", "''")));

			// ExecuteValue yields a single value, so only the first primary key column returned is
			// compared; a column that is the second part of a composite key answers false.
			return result != null && string.Equals(columnName, result.ToString(), StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Makes a column a primary key column within a particular table.
		/// </summary>
		/// <param name="connectionString">The connection string to use.</param>
		/// <param name="tableName">The table name to make a primary key column.</param>
		/// <param name="columnName">The column name to make a primary key column.</param>
		public override void MakePrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);

			// The constraint name is built from the table name as pk_<table>, so calling this
			// twice on one table, or on a table that already has a primary key, fails on the
			// server.
			ExecuteNonQuery(connectionString, String.Format("ALTER TABLE [{0}] ADD CONSTRAINT [pk_{0}] PRIMARY KEY ([{1}])", tableName.Replace("]", "]]"), columnName.Replace("]", "]]")));
		}

		/// <summary>
		/// Formats a date and time object value to include both the date and the time.
		/// Some date/time columns can only accept a date value, like
		/// Microsoft Excel, other times date/time columns take a date.
		/// </summary>
		/// <param name="dateToFormat">The date to format.</param>
		/// <returns>SQL String representation of the date time object.</returns>
		public override string FormatDateAndTime(DateTime dateToFormat)
		{
			return DBHelper.FormatSqlServerDateAndTime(dateToFormat);
		}

		/// <summary>
		/// Formats a date only object value to include only the date.
		/// Some date/time columns can only accept a date value, like
		/// Microsoft Excel, other times date/time columns take a date.
		/// </summary>
		/// <param name="dateToFormat">The date to format.</param>
		/// <returns>SQL String representation of the date time object.</returns>
		public override string FormatDateOnly(DateTime dateToFormat)
		{
			return DBHelper.FormatSqlServerDateOnly(dateToFormat);
		}

		/// <summary>
		/// Formats a time only object value to include only the time.
		/// Some date/time columns can only accept a date value, like
		/// Microsoft Excel, other times date/time columns take a date.
		/// </summary>
		/// <param name="dateToFormat">The date to format.</param>
		/// <returns>SQL String representation of the date time object.</returns>
		public override string FormatTimeOnly(DateTime dateToFormat)
		{
			return DBHelper.FormatSqlServerTimeOnly(dateToFormat);
		}

		/// <summary>
		/// Replaces common query placeholders to avoid primitive database types.
		/// </summary>
		/// <param name="sql">The text to alter.</param>
		/// <returns>The transformed text.</returns>
		public override string ReplaceQueryPlaceholders(string sql)
		{
			// Null, empty and whitespace-only text is returned unchanged.
			if (String.IsNullOrWhiteSpace(sql))
				return sql;

			// The replacements are ordinal and case-sensitive, so $(TRUE) is left as is; boolean
			// placeholders become the bit literals 1 and 0.
			sql = sql.Replace("$(true)", "1");
			sql = sql.Replace("$(false)", "0");
			// $(memo) maps to NTEXT for long text, which keeps these columns as NTEXT instead of
			// NVARCHAR(MAX).
			sql = sql.Replace("$(memo)", "NTEXT");
			// $(text) becomes NVARCHAR with no length, so the query must supply one, as in
			// $(text)(50), or SQL Server uses its default length.
			sql = sql.Replace("$(text)", "NVARCHAR");

			return sql;
		}
	}
}
