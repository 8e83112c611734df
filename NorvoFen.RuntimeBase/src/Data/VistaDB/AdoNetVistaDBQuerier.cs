/*
 * Gives the base ADO.NET querier its VistaDB behaviour: bracket quoting, schema lookups, guarded
 * DDL, SQL placeholder and date-literal rendering, and a connection string built from a file path.
 * Schema questions are answered by reading rows of the [database schema] table through the base
 * ExecuteTable and ExecuteValue, filtered by typeid and options values. Methods taking object
 * names first pass them through TrimQuotes. Each drop method asks the matching Contains method
 * first, so dropping an absent object sends nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.RuntimeBase.Properties;

namespace NorvoFen.RuntimeBase.Data.VistaDB
{
	[ComVisible(false)]
	public sealed class AdoNetVistaDBQuerier : AdoNetBaseQuerier<global::VistaDB.Provider.VistaDBCommand, global::VistaDB.Provider.VistaDBConnection, global::VistaDB.Provider.VistaDBDataAdapter, global::VistaDB.Provider.VistaDBParameter>
	{
		/// <summary>
		/// Identifiers are wrapped in square brackets, which the SQL built below also writes
		/// directly.
		/// </summary>
		public override string QuotePrefix
		{
			get
			{
				return "[";
			}
		}

		public override string QuoteSuffix
		{
			get
			{
				return "]";
			}
		}

		public override IAdoNetUpdater CreateUpdater()
		{
			return new AdoNetVistaDBUpdater(this);
		}

		/// <summary>
		/// Collects the trimmed name of each [database schema] row with typeid 1. Returns null both
		/// when the query yields no table and when it yields no rows, so callers must treat null as
		/// none.
		/// </summary>
		public override string[] GetTableNames(SmartConnectionString connectionString)
		{
			DataTable dataTable = base.ExecuteTable(connectionString, "select * from [database schema] where typeid = 1");
			if (dataTable == null)
			{
				return null;
			}
			List<string> list = new List<string>();
			foreach (DataRow row in dataTable.Rows)
			{
				string name;
				DBHelper.ReadField(out name, row["name"]);
				list.Add(name.Trim());
			}
			if (list.Count > 0)
			{
				return list.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Drops the column only when ContainsTableColumn reports it present.
		/// </summary>
		public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);
			if (ContainsTableColumn(connectionString, tableName, columnName))
			{
				base.ExecuteNonQuery(connectionString, "ALTER TABLE [" + tableName + "]\r\n\t\t\t\t\t\tDROP COLUMN [" + columnName + "]");
			}
		}

		public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName)
		{
			tableName = TrimQuotes(tableName);
			indexName = TrimQuotes(indexName);
			if (ContainsIndex(connectionString, tableName, indexName))
			{
				base.ExecuteNonQuery(connectionString, "DROP INDEX [" + tableName + "].[" + indexName + "]");
			}
		}

		/// <summary>
		/// Same read-and-trim loop as GetTableNames, narrowed to typeid 2 rows with options 16;
		/// null again stands for no match.
		/// </summary>
		private string[] getConstraintNames(SmartConnectionString connectionString)
		{
			DataTable dataTable = base.ExecuteTable(connectionString, "select * from [database schema] where typeid = 2 and options = 16");
			if (dataTable == null)
			{
				return null;
			}
			List<string> list = new List<string>();
			foreach (DataRow row in dataTable.Rows)
			{
				string name;
				DBHelper.ReadField(out name, row["name"]);
				list.Add(name.Trim());
			}
			if (list.Count > 0)
			{
				return list.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Like getConstraintNames, but keeps typeid 2 rows whose options are 0 or 4.
		/// </summary>
		private string[] getIndexNames(SmartConnectionString connectionString)
		{
			DataTable dataTable = base.ExecuteTable(connectionString, "select * from [database schema] where typeid = 2 and (options = 0 or options = 4)");
			if (dataTable == null)
			{
				return null;
			}
			List<string> list = new List<string>();
			foreach (DataRow row in dataTable.Rows)
			{
				string name;
				DBHelper.ReadField(out name, row["name"]);
				list.Add(name.Trim());
			}
			if (list.Count > 0)
			{
				return list.ToArray();
			}
			return null;
		}

		public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName)
		{
		}

		/// <summary>
		/// Compares the unquoted name case-insensitively with each name from getConstraintNames; a
		/// null or empty list gives false.
		/// </summary>
		public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
		{
			constraintName = TrimQuotes(constraintName);
			string[] constraintNames = getConstraintNames(connectionString);
			return constraintNames != null && constraintNames.Length != 0 && constraintNames.Any((string c) => c.EqualsNoCase(constraintName));
		}

		public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName)
		{
			indexName = TrimQuotes(indexName);
			string[] indexNames = getIndexNames(connectionString);
			return indexNames != null && indexNames.Length != 0 && indexNames.Any((string c) => c.EqualsNoCase(indexName));
		}

		/// <summary>
		/// Null, empty or whitespace-only input comes back unchanged. Otherwise each placeholder is
		/// replaced at every occurrence, so "$(text)(50)" becomes "NVARCHAR(50)".
		/// </summary>
		public override string ReplaceQueryPlaceholders(string sql)
		{
			if (string.IsNullOrWhiteSpace(sql))
			{
				return sql;
			}
			sql = sql.Replace("$(true)", "1");
			sql = sql.Replace("$(false)", "0");
			sql = sql.Replace("$(memo)", "NTEXT");
			sql = sql.Replace("$(text)", "NVARCHAR");
			return sql;
		}

		public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
		{
			tableName = TrimQuotes(tableName);
			constraintName = TrimQuotes(constraintName);
			if (ContainsConstraint(connectionString, tableName, constraintName))
			{
				base.ExecuteNonQuery(connectionString, "ALTER TABLE [" + tableName + "] DROP CONSTRAINT [" + constraintName + "]");
			}
		}

		/// <summary>
		/// Names go into string literals here, so escapeLiteral doubles their single quotes first.
		/// Any count above zero of typeId 6 rows named after the column and referencing an object
		/// named after the table means identity.
		/// </summary>
		public override bool IsIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);
			return ConvertHelper.ToInt32(base.ExecuteValue(connectionString, string.Format("SELECT COUNT(*) \r\n\t\t\t\t\t\t\tFROM [database schema] \r\n\t\t\t\t\t\t\tWHERE typeId=6 AND name='{1}'\r\n\t\t\t\t\t\t\tAND foreignReference IN (SELECT objectId FROM [database schema] WHERE name='{0}')", escapeLiteral(tableName), escapeLiteral(columnName)))) > 0;
		}

		public override void MakeIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);
			// The seed is the highest existing value plus one, so an empty table starts at 1 and a
			// table whose highest value is 5 starts at 6.
			int highestValue = ConvertHelper.ToInt32(base.ExecuteValue(connectionString, "SELECT ISNULL(MAX([" + columnName + "]), 0) FROM [" + tableName + "]"));
			base.ExecuteNonQuery(connectionString, string.Format("ALTER TABLE [{0}]\r\n\t\t\t\t\tALTER COLUMN [{1}] INTEGER NOT NULL IDENTITY ({2}, 1)", tableName, columnName, highestValue + 1));
		}

		public override bool IsPrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);
			// Counts typeId 2 rows whose scriptValue equals the column name and that reference the
			// typeId 1 row carrying the table's name.
			object count = base.ExecuteValue(connectionString, string.Format("SELECT COUNT(*) \r\n\t\t\t\t\t\t\tFROM [database schema] \r\n\t\t\t\t\t\t\tWHERE typeId=2 AND scriptValue='{1}'\r\n\t\t\t\t\t\t\tAND foreignReference IN (SELECT objectId FROM [database schema] WHERE typeId=1 AND name='{0}')", escapeLiteral(tableName), escapeLiteral(columnName)));
			if (count == null)
			{
				return false;
			}
			int result;
			// Only a count of exactly 1 yields true; a null result, a non-numeric value, zero or a
			// count above 1 all give false.
			return int.TryParse(count.ToString(), out result) && result == 1;
		}

		public override void MakePrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);
			// The constraint is named after the table, so a table named Orders gets [pk_Orders].
			base.ExecuteNonQuery(connectionString, string.Format("ALTER TABLE [{0}] ADD CONSTRAINT [pk_{0}] PRIMARY KEY ([{1}])", tableName, columnName));
		}

		public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters)
		{
			return new AdoNetVistaDBParameterCollection(parameters);
		}

		public override string FormatDateAndTime(DateTime dateToFormat)
		{
			// Invariant digits, with month, day, hour, minute and second padded to two places and
			// milliseconds to three, so 7 milliseconds prints as 007. The surrounding spaces let
			// the result be spliced between other SQL tokens.
			return string.Format(CultureInfo.InvariantCulture, " CONVERT(DATETIME,'{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}.{6:000}') ", dateToFormat.Year, dateToFormat.Month, dateToFormat.Day, dateToFormat.Hour, dateToFormat.Minute, dateToFormat.Second, dateToFormat.Millisecond);
		}

		public override string FormatDateOnly(DateTime dateToFormat)
		{
			// Year, month and day are joined with no separators, in yyyyMMdd order.
			return string.Format(CultureInfo.InvariantCulture, " CONVERT(DATETIME,'{0}{1:00}{2:00}') ", dateToFormat.Year, dateToFormat.Month, dateToFormat.Day);
		}

		public override string FormatTimeOnly(DateTime dateToFormat)
		{
			return string.Format(CultureInfo.CurrentCulture, " CONVERT(DATETIME,'{0:00}:{1:00}:{2:00}') ", dateToFormat.Hour, dateToFormat.Minute, dateToFormat.Second);
		}

		/// <summary>
		/// A null path throws ArgumentNullException before anything else; with checkFileExists left
		/// true, a missing file throws FileNotFoundException carrying the path.
		/// </summary>
		public static SmartConnectionString GetVistaDBFilePathConnectionString(string databaseFilePath, bool checkFileExists = true)
		{
			if (databaseFilePath == null)
			{
				throw new ArgumentNullException("databaseFilePath");
			}
			if (checkFileExists && !ZlpIOHelper.FileExists(databaseFilePath))
			{
				throw new FileNotFoundException(Resources.AdoNetVistaDBQuerier_GetVistaDBFilePathConnectionString_VistaDB_file_was_not_found_, databaseFilePath);
			}
			// The file is opened in nonexclusive read-write mode with pooling on, and the string
			// is paired with the provider name "System.Data.VistaDB".
			return new SmartConnectionString(new global::VistaDB.Provider.VistaDBConnectionStringBuilder
			{
				DataSource = databaseFilePath,
				OpenMode = global::VistaDB.VistaDBDatabaseOpenMode.NonexclusiveReadWrite,
				Pooling = true
			}.ConnectionString, "System.Data.VistaDB");
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. it's
		/// becomes it''s; null is returned as null.
		/// </summary>
		private static string escapeLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Each querier instance starts with its own new lock object, which the setter lets callers
		/// replace.
		/// </summary>
		public override object LockObject { get; set; } = new object();
	}
}
