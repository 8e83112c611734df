/*
 * Gives VistaDB behaviour to the generic ADO.NET querier base: square-bracket quoting, identity
 * retrieval, SQL Server style date formatting, and factories for the updater, parameter collection
 * and transaction scope. Schema questions are answered by querying the [database schema] table
 * with typeid and options filters. Each row's name column is read and trimmed, then compared
 * case-insensitively. The drop methods pass names through TrimQuotes and check that the object
 * exists before running ALTER TABLE or DROP INDEX. Closing brackets inside names are doubled. A
 * lock object is created in the constructor and exposed through LockObject.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using VistaDB.Provider;

namespace NorvoFen.RuntimeBase.Code.Data.VistaDB
{
    [ComVisible(false)]
    public sealed class AdoNetVistaDBQuerier : AdoNetBaseQuerier<VistaDBCommand, VistaDBConnection, VistaDBDataAdapter, VistaDBParameter>
    {
        #region Public Members, Fields, Constructors and Destructors
        public override bool ContainsIndex(SmartConnectionString connectionString, string tableName, string indexName)
        {
            // The name goes through the base TrimQuotes so it can be compared with the plain names
            // read from the schema table.
            indexName = TrimQuotes(indexName);

            // The name list is fetched fresh from the database on every call; nothing is cached
            // between calls.
            var indexNames = this.getIndexNames(connectionString);
            // getIndexNames returns null both when no table comes back and when no rows are read,
            // so both cases mean not found.
            if (indexNames == null || indexNames.Length == 0)
            {
                return false;
            }
            foreach (var x in indexNames)
            {
                // The comparison ignores case, so a stored "IX_Name" matches a requested
                // "ix_name".
                if (String.Compare(x, indexName, true) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        public override IAdoNetUpdater CreateUpdater()
        {
            // The updater is handed this querier instance.
            return new AdoNetVistaDBUpdater(this);
        }
        #endregion

        #region Protected Members, Fields, Constructors, Destructors, Properties and Methods
        /// <summary>
        /// A zárójelező karakter jele, pl MS SQL Serverben ez:[
        /// </summary>
        public override string QuotePrefix
        {
            get { return "["; }
        }

        /// <summary>
        /// A zárójelező karakter jele, pl MS SQL Serverben ez:]
        /// </summary>
        public override string QuoteSuffix
        {
            get { return "]"; }
        }

        protected override string GetIdentitySelectSql(DbConnection connection, string tableName)
        {
            // The same statement serves every table; it asks for the last identity value generated
            // on the connection.
            return "SELECT @@IDENTITY";
        }
        #endregion



        #region Public Members, Fields, Constructors, Destructors, Properties and Methods
        /// <summary>
        /// Adatbázis táblák neveinek lekérdezése.
        /// </summary>
        public override string[] GetTableNames(SmartConnectionString connectionString)
        {
            // The query picks rows by typeid, and only the name column of each row is used.
            var dt = this.ExecuteTable(connectionString, "select * from [database schema] where typeid = 1");
            if (dt == null)
            {
                return null;
            }
            var names = new List<string>();
            string name;
            foreach (DataRow dr in dt.Rows)
            {
                DBHelper.ReadField(out name, dr["name"]);
                // Trimming strips padding around stored names so later equality checks against
                // caller-supplied names succeed.
                names.Add(name.Trim());
            }

            // An empty result is returned as null rather than an empty array, so callers must
            // check for null.
            if (names.Count > 0)
            {
                return names.ToArray();
            }

            return null;
        }


        /// <summary>
        /// Adatbáziás oszlop törlése.
        /// </summary>
        public override void DropTableColumn(SmartConnectionString connectionString, string tableName, string columnName)
        {
            tableName = TrimQuotes(tableName);
            columnName = TrimQuotes(columnName);

            // The existence check makes the drop a no-op when the column is absent, instead of
            // letting the ALTER TABLE fail.
            if (ContainsTableColumn(connectionString, tableName, columnName))
            {
                // For example, table "a]b" and column "c" produce ALTER TABLE [a]]b] DROP COLUMN
                // [c].
                this.ExecuteNonQuery(connectionString, String.Format(
@"ALTER TABLE [{0}]
						DROP COLUMN [{1}]", escapeIdentifier(tableName), escapeIdentifier(columnName)));
            }
        }

        /// <summary>
        /// Index törlése.
        /// </summary>
        public override void DropIndex(SmartConnectionString connectionString, string tableName, string indexName)
        {
            tableName = TrimQuotes(tableName);
            indexName = TrimQuotes(indexName);

            // ContainsIndex searches the database-wide index list, and the DROP runs only on a
            // case-insensitive hit.
            if (this.ContainsIndex(connectionString, tableName, indexName))
            {
                this.ExecuteNonQuery(connectionString, String.Format(
@"DROP INDEX [{0}].[{1}]", escapeIdentifier(tableName), escapeIdentifier(indexName)));
            }
        }

        /// <summary>
        /// Doubles each closing bracket so the name stays inside its [ ] quoting: "x]y" becomes
        /// "x]]y". A null identifier comes back as null.
        /// </summary>
        private static string escapeIdentifier(string identifier)
        {
            return identifier == null ? null : identifier.Replace("]", "]]");
        }

        private string[] getConstraintNames(SmartConnectionString connectionString)
        {
            // Same read, trim and null-on-empty pattern as getIndexNames, differing only in the
            // options value in the filter.
            var dt = this.ExecuteTable(connectionString, "select * from [database schema] where typeid = 2 and options = 16");
            if (dt == null)
            {
                return null;
            }
            var names = new List<string>();
            string name;
            foreach (DataRow dr in dt.Rows)
            {
                DBHelper.ReadField(out name, dr["name"]);
                names.Add(name.Trim());
            }

            if (names.Count > 0)
            {
                return names.ToArray();
            }

            return null;
        }

        private string[] getIndexNames(SmartConnectionString connectionString)
        {
            // The index filter accepts two options values, so rows with either value count as
            // index names.
            var dt = this.ExecuteTable(connectionString, "select * from [database schema] where typeid = 2 and (options = 0 or options = 4)");
            if (dt == null)
            {
                return null;
            }
            var names = new List<string>();
            string name;
            foreach (DataRow dr in dt.Rows)
            {
                DBHelper.ReadField(out name, dr["name"]);
                names.Add(name.Trim());
            }

            if (names.Count > 0)
            {
                return names.ToArray();
            }

            return null;
        }

        public override void DropAllTableConstraints(SmartConnectionString connectionString, string tableName)
        {
            tableName = TrimQuotes(tableName);
        }


        public override bool ContainsConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
        {
            constraintName = TrimQuotes(constraintName);

            // The constraint names come from the whole database, matched case-insensitively as in
            // ContainsIndex.
            var constraintNames = this.getConstraintNames(connectionString);
            if (constraintNames == null || constraintNames.Length == 0)
            {
                return false;
            }
            foreach (var x in constraintNames)
            {
                if (String.Compare(x, constraintName, true) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        public override void DropConstraint(SmartConnectionString connectionString, string tableName, string constraintName)
        {
            tableName = TrimQuotes(tableName);
            constraintName = TrimQuotes(constraintName);

            // The constraint is dropped only when it is found, so repeating the call is harmless.
            if (this.ContainsConstraint(connectionString, tableName, constraintName))
            {
                // Both names are bracket-escaped; "pk]1" becomes [pk]]1] in the statement.
                this.ExecuteNonQuery(connectionString, String.Format("ALTER TABLE [{0}] DROP CONSTRAINT [{1}]", escapeIdentifier(tableName), escapeIdentifier(constraintName)));
            }
        }

        public override IAdoNetParameterCollection CreateParameterCollection(params DbParameter[] parameters)
        {
            // The given DbParameter array is handed directly to the VistaDB parameter collection.
            return new AdoNetVistaDBParameterCollection(parameters);
        }

        public override IAdoNetTransactionScope CreateTransactionScope()
        {
            // The transaction scope receives this querier instance.
            return new AdoNetVistaDBTransactionScope(this);
        }

        public override string FormatDateAndTime(DateTime dateToFormat)
        {
            // VistaDB accepts the SQL Server literal format, so the shared DBHelper SQL Server
            // formatters are reused for date, date-only and time-only values.
            return DBHelper.FormatSqlServerDateAndTime(dateToFormat);
        }

        public override string FormatDateOnly(DateTime dateToFormat)
        {
            return DBHelper.FormatSqlServerDateOnly(dateToFormat);
        }

        public override string FormatTimeOnly(DateTime dateToFormat)
        {
            return DBHelper.FormatSqlServerTimeOnly(dateToFormat);
        }

        /// <summary>
        /// Zárolási objektum tárolása, ami segíthet szerializálni a SQL tranzakciókat, pl mikor két szál egyszerre akar a DB-be írni.
        /// </summary>
        public override object LockObject
        {
            // The setter allows the lock object to be replaced, for example with one shared
            // between several querier instances.
            get;
            set;
        }
        #endregion

        #region Constructor
        public AdoNetVistaDBQuerier()
        {
            // A fresh object per querier means that, unless it is replaced, locking serializes
            // work only within this instance.
            this.LockObject = new Object();
        }
        #endregion
    }

}
