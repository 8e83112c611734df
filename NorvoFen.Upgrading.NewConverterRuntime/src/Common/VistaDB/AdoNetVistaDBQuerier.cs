using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using System.Data;
using VistaDB;
using VistaDB.Provider;
using VistaDB.DDA;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Common.VistaDB
{
    /// <summary>
    /// Datenbankabfragen auf einer VistaDB-Datenbank realisieren.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class AdoNetVistaDBQuerier : AdoNetBaseQuerier<VistaDBCommand, VistaDBConnection, VistaDBDataAdapter, VistaDBParameter>
    {
        /// <summary>
        /// Initialisiert die Abfragenklasse.
        /// </summary>
        public AdoNetVistaDBQuerier()
        {
            // This lock object belongs to this instance alone, so separate querier instances do
            // not serialize against each other.
            LockObject = new object();
        }
        /// <summary>
        /// Ersetzt im Befehlstext Platzhalter für Datentypen etc. soweit es geht durch das korrekte
        /// Ersatzstück.
        /// </summary>
        /// <param name="sql">Auszuführender Befehlstext.</param>
        /// <returns>Bereinigter Befehlstext.</returns>
        public override string ReplaceQueryPlaceholders(string sql)
        {
            // Null, empty or whitespace text is returned unchanged.
            if (string.IsNullOrWhiteSpace(sql))
            {
                return sql;
            }

            // Placeholders are replaced as plain text, anywhere in the string, including inside
            // string literals.
            sql = sql.Replace("$(true)", "1");
            sql = sql.Replace("$(false)", "0");
            sql = sql.Replace("$(memo)", "NTEXT");
            sql = sql.Replace("$(text)", "NVARCHAR");

            return sql;
        }
        /// <summary>
        /// Surround table names if their raw names for DBMS interaction collide with system words.
        /// Perhaps obsolete.
        /// </summary>
        public override string QuotePrefix { get { return "["; } }
        /// <summary>
        /// Surround table names if their raw names for DBMS interaction collide with system words.
        /// Perhaps obsolete.
        /// </summary>
        public override string QuoteSuffix { get { return "]"; } }

        public override object LockObject { get; set; }

        private static string escapeLiteral(string value)
        {
            // Doubles single quotes for use inside '...' SQL literals. For example, O'Brien
            // becomes O''Brien.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string escapeIdentifier(string value)
        {
            // Doubles closing brackets for use inside [...] identifiers. For example, a]b becomes
            // a]]b.
            return value == null ? null : value.Replace("]", "]]");
        }
        
        /// <summary>
        /// Erstellt einen Datenabgleichungsmechanismus (Updater).
        /// </summary>
        /// <returns>Referenz auf den Datenabgleichungsmechanismus (Updater).</returns>
        public override IAdoNetUpdater CreateUpdater()
        {
            return new AdoNetVistaDBUpdater(this);
        }
        
        /// <summary>
        /// Ruft alle Tabellennamen der ausgwählten Datenbank ab.
        /// </summary>
        /// <param name="connectionString">Datenbankverbindungszeichenfolge.</param>
        /// <returns>Tabellennamen der ausgwählten Datenbank.</returns>
        public override string[] GetTableNames(SmartConnectionString connectionString)
        {
            // Reads the VistaDB system catalog. Names are trimmed, and the method returns null
            // rather than an empty array when no tables are found.
            var dataTable = this.ExecuteTable(connectionString, "select * from [database schema] where typeid = 1");
            if (dataTable == null)
                return null;

            var foundTables = new List<string>();

            foreach (DataRow row in dataTable.Rows)
            {
                string tableName;
                DBHelper.ReadField(out tableName, row["name"]);
                foundTables.Add(tableName.Trim());
            }

            // Callers must handle null for "no tables", because an empty array is never returned.
            return foundTables.Count > 0 ? foundTables.ToArray() : null;
        }

        /// <summary>
        /// Löscht eine Tabellenspalte und alle betreffenden Datenbankobjekte (Index).
        /// </summary>
        /// <param name="connectionString">Datenbankverbindungszeichenfolge.</param>
        /// <param name="tableName">Name der Tabelle.</param>
        /// <param name="columnName">Name der zu löschenden Tabellenspalte.</param>
        /// <exception cref="ArgumentNullException">Wird geworfen wenn einer der Parameter bzw. einer der
        /// Parameterwerte null ist.</exception>
        /// <exception cref="ArgumentException">Wird geworfen wenn einer der Parameter bzw. einer der
        /// Parameterwerte keinen Inhalt hat bzw. nicht korrekt ist.</exception>
        public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            tableName = this.TrimQuotes(tableName);
            columnName = this.TrimQuotes(columnName);

            // The drop is skipped silently when the column is absent, so calling this repeatedly
            // is harmless.
            if (!this.ContainsTableColumn(connectionString, tableName, columnName))
                return; 

            this.ExecuteNonQuery(connectionString, string.Format(@"ALTER TABLE [{0}]
						DROP COLUMN [{1}]", escapeIdentifier(tableName), escapeIdentifier(columnName)));
        }

        /// <summary>
        /// Löscht einen Index.
        /// </summary>
        /// <param name="connectionString">Datenbankverbindungszeichenfolge.</param>
        /// <param name="tableName">Name der Tabelle.</param>
        /// <param name="indexName">Name des Indexes.</param>
        /// <exception cref="ArgumentNullException">Wird geworfen wenn einer der Parameter bzw. einer der
        /// Parameterwerte null ist.</exception>
        /// <exception cref="ArgumentException">Wird geworfen wenn einer der Parameter bzw. einer der
        /// Parameterwerte keinen Inhalt hat bzw. nicht korrekt ist.</exception>
        public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName)
        {
            tableName = this.TrimQuotes(tableName);
            indexName = this.TrimQuotes(indexName);
            // The existence check ignores the table, so an index with the same name on another
            // table also counts as present. In that case the DROP may fail.
            if (!this.ContainsIndex(connectionString, tableName, indexName))
                return;

            this.ExecuteNonQuery(connectionString,
                string.Format(@"DROP INDEX [{0}].[{1}]", escapeIdentifier(tableName), escapeIdentifier(indexName)));
        }

        private string[] getConstraintNames(SmartConnectionString connectionString)
        {
            // Constraint names come from the catalog rows filtered by the typeid and options
            // values in the query.
            var dataTable = this.ExecuteTable(connectionString, "select * from [database schema] where typeid = 2 and options = 16");
            if (dataTable == null)
                return null;

            var foundConstraints = new List<string>();

            foreach (DataRow row in dataTable.Rows)
            {
                string constraintName;
                DBHelper.ReadField(out constraintName, row["name"]);
                foundConstraints.Add(constraintName.Trim());
            }

            return foundConstraints.Count > 0 ? foundConstraints.ToArray() : null;
        }

        private string[] getIndexNames(SmartConnectionString connectionString)
        {
            // Indexes are read from the same catalog type as constraints, but with different
            // options values.
            var dataTable = this.ExecuteTable(connectionString, "select * from [database schema] where typeid = 2 and (options = 0 or options = 4)");
            if (dataTable == null)
                return null;

            var foundIndeces = new List<string>();

            foreach (DataRow row in dataTable.Rows)
            {
                string indexName;
                DBHelper.ReadField(out indexName, row["name"]);
                foundIndeces.Add(indexName.Trim());
            }

            return foundIndeces.Count > 0 ? foundIndeces.ToArray() : null;
        }

        /// <summary>
        /// Löscht alle Tabellenbeschränkungen einer Tabelle.
        /// </summary>
        /// <param name="connectionString">Datenbankverbindungszeichenfolge.</param>
        /// <param name="tableName">Name der Tabelle, deren Indexe gelöscht werden sollen.</param>
        public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName)
        {
        }

        /// <summary>
        /// Ermittelt ob die Tabellenbeschränkung in der Tabelle vorhanden ist.
        /// </summary>
        /// <param name="connectionString">Datenbankverbindungszeichenfolge.</param>
        /// <param name="tableName">Name der Tabelle, die geprüft werden soll.</param>
        /// <param name="constraintName">Name der Tabellenbeschränkung, die geprüft werden soll.</param>
        /// <returns>Wahrheitswert der ausdrückt ob die Tabellenbedingung in der Tabelle vorhanden ist.</returns>
        public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
        {
            constraintName = this.TrimQuotes(constraintName);

            // The catalog is queried again on every call, with no caching.
            var constraintNames = getConstraintNames(connectionString);

            // Because of VistaDB's behaviour we cannot check against tablename here.

            return constraintNames != null && constraintNames.Length > 0
            && constraintNames.Any(c => c.EqualsNoCase(constraintName));
        }

        /// <summary>
        /// Ermittelt ob der Index in der Tabelle vorhanden ist.
        /// </summary>
        /// <param name="connectionString">Datenbankverbindungszeichenfolge.</param>
        /// <param name="tableName">Name der Tabelle, die geprüft werden soll.</param>
        /// <param name="indexName">Name des Indexes, der geprüft werden soll.</param>
        /// <returns>Wahrheitswert der ausdrückt ob der Index in der Tabelle vorhanden ist.</returns>
        public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName)
        {
            indexName = this.TrimQuotes(indexName);

            var indexNames = getIndexNames(connectionString);

            // Because of VistaDB's behaviour we cannot check against tablename here.

            return indexNames != null && indexNames.Length > 0
                && indexNames.Any(c => c.EqualsNoCase(indexName));
        }

        /// <summary>
        /// Löscht eine Tabellenbeschränkung.
        /// </summary>
        /// <param name="connectionString">Datenbankverbindungszeichenfolge.</param>
        /// <param name="tableName">Name der Tabelle.</param>
        /// <param name="constraintName">Name der Tabellenbeschränkung.</param>
        public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
        {
            // The constraint is dropped only when its name exists somewhere in the database,
            // whatever table it belongs to.
            tableName = this.TrimQuotes(tableName);
            constraintName = this.TrimQuotes(constraintName);
            if (!this.ContainsConstraint(connectionString, tableName, constraintName))
                return;

            this.ExecuteNonQuery(connectionString,
                string.Format(@"ALTER TABLE [{0}] DROP CONSTRAINT [{1}]", escapeIdentifier(tableName), escapeIdentifier(constraintName)));
        }

        /// <summary>
        /// Prüft ob die angegebene Tabellenspalte eine Autowert-Spalte ist.
        /// </summary>
        /// <param name="connectionString">Datenbankverbindungszeichenfolge.</param>
        /// <param name="tableName">Name der Tabelle.</param>
        /// <param name="columnName">Name der Tabellenspalte.</param>
        /// <returns>Wahrheitswert der ausdrückt ob die Tabellenspalte eine Autowert-Spalte ist.</returns>
        public override bool IsIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            tableName = this.TrimQuotes(tableName);
            columnName = this.TrimQuotes(columnName);

			// Counts catalog rows of typeId 6 whose name is the column and whose foreignReference
			// points to an object named like the table. The table lookup does not filter by
			// typeId.
			int id = ConvertHelper.ToInt32(this.ExecuteValue(connectionString,
				string.Format(@"SELECT COUNT(*) 
							FROM [database schema] 
							WHERE typeId=6 AND name='{1}'
							AND foreignReference IN (SELECT objectId FROM [database schema] WHERE name='{0}')", escapeLiteral(tableName), escapeLiteral(columnName))));

			return id > 0;
        }

        /// <summary>
        /// Macht die angegebene Tabellenspalte als Autowert-Spalte.
        /// </summary>
        /// <param name="connectionString">Datenbankverbindungszeichenfolge.</param>
        /// <param name="tableName">Name der Tabelle.</param>
        /// <param name="columnName">Name der Tabellenspalte.</param>
        public override void MakeIdentityColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            tableName = this.TrimQuotes(tableName);
            columnName = this.TrimQuotes(columnName);

            // The identity seed is the highest existing column value plus one. For example, a
            // highest value of 5 gives IDENTITY (6, 1). An empty table gives IDENTITY (1, 1).
            var startValue = ConvertHelper.ToInt32(this.ExecuteValue(connectionString, string.Format("SELECT ISNULL(MAX([{1}]), 0) FROM [{0}]", escapeIdentifier(tableName), escapeIdentifier(columnName))));

            // This also forces the column to INTEGER NOT NULL.
            this.ExecuteNonQuery(connectionString,
                string.Format(@"ALTER TABLE [{0}]
					ALTER COLUMN [{1}] INTEGER NOT NULL IDENTITY ({2}, 1)", escapeIdentifier(tableName), escapeIdentifier(columnName), startValue + 1));
        }

        /// <summary>
        /// Prüft ob die angegebene Tabellenspalte Primärschlüsselspalte ist.
        /// </summary>
        /// <param name="connectionString">Datenbankverbindungszeichenfolge.</param>
        /// <param name="tableName">Name der Tabelle.</param>
        /// <param name="columnName">Name der Tabellenspalte.</param>
        /// <returns>Wahrheitswert der ausdrückt ob die Tabellenspalte Primärschlüsselspalte ist.</returns>
        public override bool IsPrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            tableName = this.TrimQuotes(tableName);
            columnName = this.TrimQuotes(columnName);

            // Counts index-type catalog rows whose scriptValue equals the column name on the named
            // table.
            var idObject = this.ExecuteValue(connectionString,
                string.Format(@"SELECT COUNT(*) 
							FROM [database schema] 
							WHERE typeId=2 AND scriptValue='{1}'
							AND foreignReference IN (SELECT objectId FROM [database schema] WHERE typeId=1 AND name='{0}')", escapeLiteral(tableName), escapeLiteral(columnName)));

            if (idObject == null)
                return false;

            int id;
            if (!int.TryParse(idObject.ToString(), out id))
                return false;

            // Only an exact count of 1 counts as a primary key. A count of 0, or of 2 or more,
            // gives false.
            return id == 1;
        }

        /// <summary>
        /// Macht die angegebene Tabellenspalte als Primärschlüsselspalte.
        /// </summary>
        /// <param name="connectionString">Datenbankverbindungszeichenfolge.</param>
        /// <param name="tableName">Name der Tabelle.</param>
        /// <param name="columnName">Name der Tabellenspalte.</param>
        public override void MakePrimaryKeyColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            tableName = this.TrimQuotes(tableName);
            columnName = this.TrimQuotes(columnName);

            // The constraint is named pk_ followed by the table name, so a table can get this
            // constraint only once.
            this.ExecuteNonQuery(connectionString,
                string.Format(@"ALTER TABLE [{0}] ADD CONSTRAINT [pk_{0}] PRIMARY KEY ([{1}])", escapeIdentifier(tableName), escapeIdentifier(columnName)));
        }

        public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters)
        {
            return new AdoNetVistaDBParameterCollection(parameters);
        }

        public override string FormatDateAndTime(DateTime dateToFormat)
        {
            // Produces ISO-style text using the invariant culture. For example, 2 March 2021 at
            // 04:05:06.007 becomes '2021-03-02T04:05:06.007'.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                " CONVERT(DATETIME,'{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}.{6:000}') ", 
                dateToFormat.Year, dateToFormat.Month, dateToFormat.Day, dateToFormat.Hour, dateToFormat.Minute,
                dateToFormat.Second, dateToFormat.Millisecond);
        }

        public override string FormatDateOnly(DateTime dateToFormat)
        {
            // Produces a compact yyyyMMdd literal without separators. For example, 2 March 2021
            // becomes '20210302'.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                " CONVERT(DATETIME,'{0}{1:00}{2:00}') ", 
                dateToFormat.Year, dateToFormat.Month, dateToFormat.Day);
        }

        public override string FormatTimeOnly(DateTime dateToFormat)
        {
            // Uses the current culture, unlike the date formats above. Milliseconds are dropped.
            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                " CONVERT(DATETIME,'{0:00}:{1:00}:{2:00}') ",
                dateToFormat.Hour, dateToFormat.Minute, dateToFormat.Second);
        }

        /// <summary>
        /// Externe Zugriffe auf Datenbanken der Firma VistaDB sind
        /// nur über das Dateisystem möglich. Da der Pfad an verschiedensten
        /// Stellen in der Anwendung vorkommt, muss der Pfad über dieses
        /// Hilfsfunktion immer wieder neu zusammengesetzt werden.
        /// </summary>
        /// <param name="databaseFilePath">Komplett Dateipfad auf die VistaDB-Datenbankdatei.</param>
        /// <returns>Verbindungszeichenfolge auf die mit dem angegebenen Dateipfad.</returns>
        public static SmartConnectionString GetVistaDBFilePathConnectionString(string databaseFilePath)
        {
            return GetVistaDBFilePathConnectionString(databaseFilePath, true);
        }

        /// <summary>
        /// Externe Zugriffe auf Datenbanken der Firma VistaDB sind
        /// nur über das Dateisystem möglich. Da der Pfad an verschiedensten
        /// Stellen in der Anwendung vorkommt, muss der Pfad über dieses
        /// Hilfsfunktion immer wieder neu zusammengesetzt werden.
        /// </summary>
        /// <param name="databaseFilePath">Komplett Dateipfad auf die VistaDB-Datenbankdatei.</param>
        /// <param name="checkFileExists">Wahrheitswert, der ausdrückt ob geprüft werden soll ob die Datenbankdatei existiert.
        /// Falls die Datei nicht existiert und diese Prüfung aktiv ist, wird eine Ausnahme geworfen.</param>
        /// <returns>Verbindungszeichenfolge auf die mit dem angegebenen Dateipfad.</returns>
        /// <exception cref="ArgumentNullException">Wird geworfen wenn einer der Parameter null ist.</exception>
        /// <exception cref="System.IO.FileNotFoundException">Wird geworfen wenn die Datenbankdatei nicht gefunden werden kann.</exception>
        public static SmartConnectionString GetVistaDBFilePathConnectionString(string databaseFilePath, bool checkFileExists)
        {
            if (databaseFilePath == null)
                throw new ArgumentNullException("databaseFilePath");

            // Throws only when the existence check is requested, so a connection string for a
            // not-yet-created file can be built by passing false.
            if (checkFileExists && !ZlpIOHelper.FileExists(databaseFilePath))
                throw new System.IO.FileNotFoundException(string.Format("VistaDB-Datei '{0}' wurde nicht gefunden.", databaseFilePath), databaseFilePath);

            // Opens non-exclusively for read and write, with pooling enabled, so several
            // connections can share the file.
            var connStr = new SmartConnectionString(
                new VistaDBConnectionStringBuilder
                    {
                        DataSource = databaseFilePath, OpenMode = VistaDBDatabaseOpenMode.NonexclusiveReadWrite, Pooling = true
                    }.ConnectionString,
                "System.Data.VistaDB");

            return connStr;
        }
    }
}
