using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;

namespace Ralvenor.VoyagerLibrary.Data.MsAccess
{
	/// <summary>
	/// The querier for Microsoft Access (.mdb) databases, through the Jet OLE DB provider.
	/// </summary>
	public sealed class AdoNetMsAccessQuerier : AdoNetBaseQuerier<OleDbCommand, OleDbConnection, OleDbDataAdapter, OleDbParameter>
	{
		public const string ProviderName = "System.Data.OleDb";

		public override string QuotePrefix
		{
			get { return "["; }
		}

		public override string QuoteSuffix
		{
			get { return "]"; }
		}

		/// <summary>The connection string of the Jet provider for a database file.</summary>
		public static SmartConnectionString GetJetFilePathConnectionString(string databaseFilePath, bool checkFileExists)
		{
			if (checkFileExists && !File.Exists(databaseFilePath))
				throw new FileNotFoundException(databaseFilePath, databaseFilePath);
			return new SmartConnectionString(new OleDbConnectionStringBuilder { Provider = "Microsoft.Jet.OLEDB.4.0", DataSource = databaseFilePath }.ConnectionString, ProviderName);
		}

		public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters)
		{
			return new AdoNetBaseParameterCollection<OleDbParameter>(parameters);
		}

		public override IAdoNetUpdater CreateUpdater()
		{
			return new AdoNetMsAccessUpdater(this);
		}

		public override string ReplaceQueryPlaceholders(string sql)
		{
			if (string.IsNullOrEmpty(sql))
				return sql;
			return sql.Replace("$(true)", "TRUE").Replace("$(false)", "FALSE").Replace("$(memo)", "MEMO").Replace("$(text)", "TEXT");
		}

		private DataTable getSchema(SmartConnectionString connectionString, Guid schema)
		{
			using (var connection = new OleDbConnection(connectionString.ConnectionString))
			{
				connection.Open();
				return connection.GetOleDbSchemaTable(schema, null);
			}
		}

		public override string[] GetTableNames(SmartConnectionString connectionString)
		{
			var names = getSchema(connectionString, OleDbSchemaGuid.Tables).Rows.Cast<DataRow>()
				.Where(row => Convert.ToString(row["TABLE_TYPE"]) == "TABLE")
				.Select(row => Convert.ToString(row["TABLE_NAME"])).ToArray();
			return names.Length > 0 ? names : null;
		}

		/// <summary>The primary and foreign key constraints of the database.</summary>
		public SchemaConstraintInfo[] GetConstraintInfos()
		{
			var result = new List<SchemaConstraintInfo>();
			foreach (DataRow row in getSchema(ConnectionString, OleDbSchemaGuid.Primary_Keys).Rows)
				result.Add(new SchemaConstraintInfo(Convert.ToString(row["PK_NAME"]), Convert.ToString(row["TABLE_NAME"]), SchemaConstraintType.PrimaryKey));
			foreach (DataRow row in getSchema(ConnectionString, OleDbSchemaGuid.Foreign_Keys).Rows)
				result.Add(new SchemaConstraintInfo(Convert.ToString(row["FK_NAME"]), Convert.ToString(row["FK_TABLE_NAME"]), SchemaConstraintType.ForeignKey));
			return result.ToArray();
		}

		private bool containsIndex(SmartConnectionString connectionString, string tableName, string indexName)
		{
			return getSchema(connectionString, OleDbSchemaGuid.Indexes).Rows.Cast<DataRow>().Any(row =>
				string.Equals(Convert.ToString(row["TABLE_NAME"]), TrimQuotes(tableName), StringComparison.OrdinalIgnoreCase) &&
				string.Equals(Convert.ToString(row["INDEX_NAME"]), TrimQuotes(indexName), StringComparison.OrdinalIgnoreCase));
		}

		public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName)
		{
			return containsIndex(connectionString, tableName, indexName);
		}

		public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
		{
			return containsIndex(connectionString, tableName, constraintName) ||
				getSchema(connectionString, OleDbSchemaGuid.Foreign_Keys).Rows.Cast<DataRow>().Any(row =>
					string.Equals(Convert.ToString(row["FK_TABLE_NAME"]), TrimQuotes(tableName), StringComparison.OrdinalIgnoreCase) &&
					string.Equals(Convert.ToString(row["FK_NAME"]), TrimQuotes(constraintName), StringComparison.OrdinalIgnoreCase));
		}

		public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName)
		{
			if (ContainsTableColumn(connectionString, tableName, columnName))
				ExecuteNonQuery(connectionString, string.Format("ALTER TABLE [{0}] DROP COLUMN [{1}]", TrimQuotes(tableName), TrimQuotes(columnName)));
		}

		public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName)
		{
			if (ContainsIndex(connectionString, tableName, indexName))
				ExecuteNonQuery(connectionString, string.Format("DROP INDEX [{1}] ON [{0}]", TrimQuotes(tableName), TrimQuotes(indexName)));
		}

		public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
		{
			if (ContainsConstraint(connectionString, tableName, constraintName))
				ExecuteNonQuery(connectionString, string.Format("ALTER TABLE [{0}] DROP CONSTRAINT [{1}]", TrimQuotes(tableName), TrimQuotes(constraintName)));
		}

		public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName)
		{
			foreach (DataRow row in getSchema(connectionString, OleDbSchemaGuid.Foreign_Keys).Rows)
			{
				if (string.Equals(Convert.ToString(row["FK_TABLE_NAME"]), TrimQuotes(tableName), StringComparison.OrdinalIgnoreCase))
					DropConstraint(connectionString, tableName, Convert.ToString(row["FK_NAME"]));
			}
		}

		public override string FormatDateAndTime(DateTime dateToFormat)
		{
			return dateToFormat.ToString("#MM\\/dd\\/yyyy HH:mm:ss#", System.Globalization.CultureInfo.InvariantCulture);
		}

		public override string FormatDateOnly(DateTime dateToFormat)
		{
			return dateToFormat.ToString("#MM\\/dd\\/yyyy#", System.Globalization.CultureInfo.InvariantCulture);
		}

		public override string FormatTimeOnly(DateTime dateToFormat)
		{
			return dateToFormat.ToString("#HH:mm:ss#", System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
