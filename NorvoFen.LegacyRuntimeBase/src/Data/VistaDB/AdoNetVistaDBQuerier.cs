using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using VistaDB;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBase.Data.VistaDB
{
	/// <summary>
	/// Querier für VistaDB
	/// </summary>
	[ComVisible(false)]
	public sealed class AdoNetVistaDBQuerier
		: AdoNetBaseQuerier<VistaDBCommand, VistaDBConnection,
			VistaDBDataAdapter, VistaDBParameter>
	{
		/// <summary>
		/// Konstruktor
		/// </summary>
		public AdoNetVistaDBQuerier()
		{
			// The lock object is created per instance, so separate queriers do not share a lock
			// unless one is assigned.
			LockObject = new object();
		}

		#region override Members
		/* ------- Override members ------ */
		/// <summary>
		/// Ersetzt besondere Datenbank-Sonderwerte
		/// </summary>
		/// <param name="sql">SQL-Query mit Platzhaltern</param>
		/// <returns>Formatierte SQL-Query</returns>
		public override string ReplaceQueryPlaceholders(string sql)
		{
			// Null, empty and whitespace input is returned unchanged.
			if (String.IsNullOrWhiteSpace(sql))
			{
				return sql;
			}

			// Booleans are written as 1 and 0, and memo and text types map to NTEXT and NVARCHAR.
			sql = sql.Replace("$(true)", "1");
			sql = sql.Replace("$(false)", "0");
			sql = sql.Replace("$(memo)", "NTEXT");
			sql = sql.Replace("$(text)", "NVARCHAR");

			return sql;
		}

		/// <summary>
		/// Gets the quote prefix used by the database
		/// </summary>
		public override string QuotePrefix
		{
			get { return "["; }
		}

		/// <summary>
		/// Gets the quote suffix used by the database
		/// </summary>
		public override string QuoteSuffix
		{
			get { return "]"; }
		}

		/// <summary>
		/// LockObject
		/// </summary>
		public override object LockObject { get; set; }

		/// <summary>
		/// Create a VistaDB Updater object
		/// </summary>
		/// <returns>VistaDB Updater object</returns>
		public override IAdoNetUpdater CreateUpdater()
		{
			return new AdoNetVistaDBUpdater(this);
		}
		#endregion

		#region DB-Functions
		/* ------------------ Überschriebene Methoden ------------------ */

		/// <summary>
		/// Gets the table names of the database
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <returns>all the table names in the database</returns>
		public override string[] GetTableNames(SmartConnectionString connectionString)
		{
			// Schema rows with typeid 1 are read as tables; the names are trimmed before
			// returning.
			DataTable schema = ExecuteTable(connectionString, @"select * from [database schema] where typeid = 1");

			if (schema == null)
			{
				return null;
			}

			var tableNames = new List<string>();

			foreach (DataRow schemaRow in schema.Rows)
			{
				string columnValue;
				DBHelper.ReadField(out columnValue, schemaRow["name"]);
				tableNames.Add(columnValue.Trim());
			}

			// An empty database gives null rather than an empty array, so callers must test for
			// null.
			if (tableNames.Count > 0)
			{
				return tableNames.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Drops (deletes) a column of a given table
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <param name="tableName">table name</param>
		/// <param name="columnName">column name</param>
		public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			// Quotes are trimmed before escaping, so a caller may pass a name already wrapped in
			// brackets without it being bracketed twice.
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);

			// Dropping only when the column exists makes repeated calls harmless instead of
			// raising a database error.
			if (ContainsTableColumn(connectionString, tableName, columnName))
			{
				ExecuteNonQuery(connectionString, String.Format(
					@"ALTER TABLE [{0}]
						DROP COLUMN [{1}]", escapeIdentifier(tableName), escapeIdentifier(columnName)));
			}
		}

		/// <summary>
		/// Drops (deletes) an index
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <param name="tableName">table name</param>
		/// <param name="indexName">index name</param>
		public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName)
		{
			tableName = TrimQuotes(tableName);
			indexName = TrimQuotes(indexName);

			if (ContainsIndex(connectionString, tableName, indexName))
			{
				ExecuteNonQuery(connectionString, String.Format(
					@"DROP INDEX [{0}].[{1}]", escapeIdentifier(tableName), escapeIdentifier(indexName)));
			}
		}

		/// <summary>
		/// Gets the names of all constraints
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <returns>constraint names</returns>
		private string[] getConstraintNames(SmartConnectionString connectionString)
		{
			// Rows with typeid 2 and options 16 are read as constraints; an empty result gives
			// null.
			DataTable schema = ExecuteTable(connectionString, @"select * from [database schema] where typeid = 2 and options = 16");

			if (schema == null)
			{
				return null;
			}

			var columnNames = new List<string>();

			foreach (DataRow schemaRow in schema.Rows)
			{
				string columnValue;
				DBHelper.ReadField(out columnValue, schemaRow["name"]);
				columnNames.Add(columnValue.Trim());
			}

			if (columnNames.Count > 0)
			{
				return columnNames.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Gets the names of all indices
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <returns>index names</returns>
		private string[] getIndexNames(SmartConnectionString connectionString)
		{
			// Rows with typeid 2 and options 0 or 4 are read as indexes; an empty result gives
			// null.
			DataTable schema = ExecuteTable(connectionString, @"select * from [database schema] where typeid = 2 and (options = 0 or options = 4)");

			if (schema == null)
			{
				return null;
			}

			var columnNames = new List<string>();

			foreach (DataRow schemaRow in schema.Rows)
			{
				string columnValue;
				DBHelper.ReadField(out columnValue, schemaRow["name"]);
				columnNames.Add(columnValue.Trim());
			}

			if (columnNames.Count > 0)
			{
				return columnNames.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Drops (deletes) all constraints of a table
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <param name="tableName">table name</param>
		public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName)
		{
		}

		/// <summary>
		/// Prüft, ob ein Constraint existiert
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <param name="tableName">table name</param>
		/// <param name="constraintName">constraint name</param>
		/// <returns>true, wenn Constraint existiert</returns>
		public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
		{
			constraintName = TrimQuotes(constraintName);

			var constraintNames = getConstraintNames(connectionString);
			// Only the constraint name is compared, without regard to case; tableName is not used,
			// so a constraint of that name on any table counts as a match.
			return constraintNames != null && constraintNames.Length > 0
			       && constraintNames.Any(c => c.EqualsNoCase(constraintName));
		}

		/// <summary>
		/// Prüft, ob ein Index existiert
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <param name="tableName">table name</param>
		/// <param name="indexName">index name</param>
		/// <returns>true, wenn Index existiert</returns>
		public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName)
		{
			indexName = TrimQuotes(indexName);

			var indexNames = getIndexNames(connectionString);
			// Only the index name is compared, without regard to case; tableName is not used, so
			// an index of that name on any table counts as a match.
			return indexNames != null && indexNames.Length > 0
			       && indexNames.Any(c => c.EqualsNoCase(indexName));
		}

		/// <summary>
		/// Löscht ein Constraint
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <param name="tableName">table name</param>
		/// <param name="constraintName">constraint name</param>
		public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
		{
			tableName = TrimQuotes(tableName);
			constraintName = TrimQuotes(constraintName);

			if (ContainsConstraint(connectionString, tableName, constraintName))
			{
				ExecuteNonQuery(
					connectionString, String.Format(
						@"ALTER TABLE [{0}] DROP CONSTRAINT [{1}]", escapeIdentifier(tableName), escapeIdentifier(constraintName)));
			}
		}

		/// <summary>
		/// Prüft, ob eine Spalte ein "Identity" (AutoInc) Feld ist
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <param name="tableName">table name</param>
		/// <param name="columnName">column name</param>
		public override bool IsIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);

			const string cmdFormat = @"SELECT COUNT(*) 
							FROM [database schema] 
							WHERE typeId=6 AND name='{1}'
							AND foreignReference IN (SELECT objectId FROM [database schema] WHERE name='{0}')";

			// Names go into quoted string literals here, so single quotes are doubled rather than
			// brackets escaped.
			string cmd = String.Format(cmdFormat, escapeLiteral(tableName), escapeLiteral(columnName));
			var id = ExecuteValue(connectionString, cmd);
			return (ConvertHelper.ToInt32(id) > 0);
		}

		/// <summary>
		/// Markiert eine Spalte als "Identity" (AutoInc) Feld
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <param name="tableName">table name</param>
		/// <param name="columnName">column name</param>
		public override void MakeIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);

			// Make sure the id start doesn't stand in conflict with existing record ids
			int itemCount = ConvertHelper.ToInt32(ExecuteValue(connectionString, String.Format(@"SELECT ISNULL(MAX([{1}]), 0) FROM [{0}]", escapeIdentifier(tableName), escapeIdentifier(columnName))));

			// The identity seed is the highest existing id plus one, e.g. a highest id of 5 gives
			// IDENTITY (6, 1).
			ExecuteNonQuery(connectionString, String.Format(
				@"ALTER TABLE [{0}]
					ALTER COLUMN [{1}] INTEGER NOT NULL IDENTITY ({2}, 1)", escapeIdentifier(tableName), escapeIdentifier(columnName), (itemCount + 1)));
		}

		/// <summary>
		/// Prüft ob Spalte ein Primärschlüssel ist
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <param name="tableName">table name</param>
		/// <param name="columnName">column name</param>
		/// <returns>true, falls Spalte ein Primärschlüssel ist</returns>
		public override bool IsPrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);

			const string cmdFormat = @"SELECT COUNT(*) 
							FROM [database schema] 
							WHERE typeId=2 AND scriptValue='{1}'
							AND foreignReference IN (SELECT objectId FROM [database schema] WHERE typeId=1 AND name='{0}')";

			string cmd = String.Format(cmdFormat, escapeLiteral(tableName), escapeLiteral(columnName));
			var countObj = ExecuteValue(connectionString, cmd);

			if (countObj == null)
			{
				return false;
			}

			int count;
			// Counts other than exactly one give false, so a column matched by several index
			// entries is not reported as a primary key.
			return int.TryParse(countObj.ToString(), out count) && (count == 1);
		}

		/// <summary>
		/// Markiert eine Spalte als Primärschlüssel
		/// Eine Primärschlüssel-Spalte ist auch immer indiziert.
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <param name="tableName">table name</param>
		/// <param name="columnName">column name</param>
		public override void MakePrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			tableName = TrimQuotes(tableName);
			columnName = TrimQuotes(columnName);

			// The constraint name is built from the table name, e.g. table Orders gives pk_Orders,
			// so a second call on the same table targets the same constraint name.
			ExecuteNonQuery(
				connectionString, String.Format(
					@"ALTER TABLE [{0}] ADD CONSTRAINT [pk_{0}] PRIMARY KEY ([{1}])", escapeIdentifier(tableName), escapeIdentifier(columnName)));
		}

		/// <summary>
		/// Escapes a value for use inside a quoted SQL string literal
		/// </summary>
		private static string escapeLiteral(string value)
		{
			// A single quote becomes two, e.g. O'Neil becomes O''Neil, so the value cannot end the
			// literal early; null stays null.
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Escapes a name for use inside a bracketed SQL identifier
		/// </summary>
		private static string escapeIdentifier(string value)
		{
			// A closing bracket becomes two, e.g. a]b becomes a]]b, so the name cannot end the
			// bracketed identifier early; null stays null.
			return value == null ? null : value.Replace("]", "]]");
		}
		#endregion

		/// <summary>
		/// Create a new parameter collection
		/// </summary>
		/// <param name="parameters">parameters for collection</param>
		/// <returns>Parameter Collection for AdoNetVistaDBQuerier</returns>
		public override IAdoNetParameterCollection CreateParameterCollection(params System.Data.Common.DbParameter[] parameters)
		{
			return new AdoNetVistaDBParameterCollection(parameters);
		}

		#region Datetime formating
		/// <summary>
		/// Formatiert ein DateTime-Objekt (Wert) der Datenbank-Abfrage als Datum *UND* Zeit
		/// </summary>
		/// <param name="dateToFormat">zu formatierendes DateTime-Object</param>
		/// <returns>formatierter Wert (String)</returns>
		public override string FormatDateAndTime(DateTime dateToFormat)
		{
			// Invariant culture keeps the digits and separators fixed, e.g. 2 March 2021
			// 13:05:09.007 gives 2021-03-02T13:05:09.007.
			return String.Format(CultureInfo.InvariantCulture,
				" CONVERT(DATETIME,'{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}.{6:000}') ",
				dateToFormat.Year, dateToFormat.Month, dateToFormat.Day,
				dateToFormat.Hour, dateToFormat.Minute, dateToFormat.Second,
				dateToFormat.Millisecond);
		}

		/// <summary>
		/// Formatiert ein DateTime-Objekt (Wert) der Datenbank-Abfrage nur als *DATUM* (ohne Zeit)
		/// </summary>
		/// <param name="dateToFormat">zu formatierendes DateTime-Object</param>
		/// <returns>formatierter Wert (String)</returns>
		public override string FormatDateOnly(DateTime dateToFormat)
		{
			// The date is written without separators, e.g. 2 March 2021 gives 20210302.
			return String.Format(CultureInfo.InvariantCulture,
				" CONVERT(DATETIME,'{0}{1:00}{2:00}') ",
				dateToFormat.Year, dateToFormat.Month, dateToFormat.Day);
		}

		/// <summary>
		/// Formatiert ein DateTime-Objekt (Wert) der Datenbank-Abfrage nur als *ZEIT* (ohne Datum)
		/// </summary>
		/// <param name="dateToFormat">zu formatierendes DateTime-Object</param>
		/// <returns>formatierter Wert (String)</returns>
		public override string FormatTimeOnly(DateTime dateToFormat)
		{
			// Only hour, minute and second are written; milliseconds are dropped.
			return String.Format(CultureInfo.CurrentCulture,
				" CONVERT(DATETIME,'{0:00}:{1:00}:{2:00}') ",
				dateToFormat.Hour, dateToFormat.Minute, dateToFormat.Second);
		}
		#endregion

		/// <summary>
		/// Gibt den Connection-String für eine VistaDB-Datei aus
		/// </summary>
		/// <param name="databaseFilePath">path to database file</param>
		/// <returns>database connection string</returns>
		public static SmartConnectionString GetVistaDBFilePathConnectionString(string databaseFilePath)
		{
			return GetVistaDBFilePathConnectionString(databaseFilePath, true);
		}

		/// <summary>
		/// Gibt den Connection-String für eine VistaDB-Datei aus
		/// </summary>
		/// <param name="databaseFilePath">path to database file</param>
		/// <param name="checkFileExists">true, if file should be checked for existance</param>
		/// <returns>database connection string</returns>
		public static SmartConnectionString GetVistaDBFilePathConnectionString(
			string databaseFilePath, bool checkFileExists)
		{
			if (databaseFilePath == null)
			{
				throw new ArgumentNullException("databaseFilePath");
			}

			// The existence check is skipped when checkFileExists is false, so a connection string
			// can be built for a file that does not exist yet.
			if (checkFileExists && !ZlpIOHelper.FileExists(databaseFilePath))
			{
				throw new FileNotFoundException(String.Format("VistaDB-Datei '{0}' wurde nicht gefunden.",
					databaseFilePath), databaseFilePath);
			}
			var connectionStringBuilder = new VistaDBConnectionStringBuilder
			{
				DataSource = databaseFilePath,
				OpenMode = VistaDBDatabaseOpenMode.NonexclusiveReadWrite,
				Pooling = true  // Cachen, da die Datenbank-Datei vielleicht durch WebSample oder sonstiges bedient wird.
							// ACHTUNG !!! Bei Access darf da aber *NICHT* true sein, warum auch immer
			};
			// Non-exclusive read-write mode lets other connections open the same file at the same
			// time.
			var connection = new SmartConnectionString(connectionStringBuilder.ConnectionString, "System.Data.VistaDB");
			return connection;
		}

	}
}
