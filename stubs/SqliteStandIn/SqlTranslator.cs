// Stand-in: turns the SQL Server Compact / VistaDB dialect that the project writes into SQLite's, statement by statement.
// What it translates (everything else passes unchanged; SQLite itself reads [brackets], @parameters and the
// T-SQL type names such as nvarchar, ntext, bit, datetime, uniqueidentifier, image):
// - SELECT TOP n / TOP (n) -> LIMIT n at the end of that SELECT (TOP n PERCENT, used as TOP 100 PERCENT, dropped);
//   N'text' -> 'text'; (max) lengths dropped;
// - GETDATE(), GETUTCDATE() -> strftime text 'yyyy-MM-dd HH:MM:SS.fff'; CONVERT(DATETIME, x) -> the same text of x,
//   CONVERT(type, x) -> CAST(x AS type); ISNULL -> IFNULL; LEN -> length; NEWID() -> a random GUID text;
// - @@IDENTITY, SCOPE_IDENTITY() -> last_insert_rowid(); @@ROWCOUNT -> changes();
// - CREATE TABLE: a column "... IDENTITY (seed, step)" (or Jet's COUNTER) becomes INTEGER PRIMARY KEY AUTOINCREMENT (seed kept in
//   sqlite_sequence), a PRIMARY KEY of that column alone is dropped, another becomes UNIQUE; CLUSTERED, NONCLUSTERED, ROWGUIDCOL dropped;
// - ALTER TABLE: ADD [COLUMN] a, b -> one ADD COLUMN each (NOT NULL without DEFAULT dropped); DROP COLUMN a, b -> one
//   each; ADD CONSTRAINT n PRIMARY KEY / UNIQUE (c) -> CREATE UNIQUE INDEX n; DROP CONSTRAINT n -> DROP INDEX IF EXISTS n;
//   ADD CONSTRAINT n FOREIGN KEY / DEFAULT and ALTER COLUMN (types are not enforced by SQLite) -> nothing, but
//   ALTER COLUMN c ... IDENTITY (seed, step) -> the table is rebuilt with c as INTEGER PRIMARY KEY AUTOINCREMENT;
// - DROP INDEX t.i / i ON t -> DROP INDEX IF EXISTS i; CREATE INDEX ... WITH PRIMARY -> CREATE UNIQUE INDEX (other WITH
//   options dropped); UPDATE t SET [t].[c] = ... -> SET [c] = ...; TRUNCATE TABLE t -> DELETE FROM t; SET IDENTITY_INSERT -> nothing
//   (SQLite takes explicit ids as they are);
// - a column's [type] loses its brackets; text and GUID columns (nvarchar, nchar, ntext, varchar, char, text, memo,
//   uniqueidentifier) get COLLATE NOCASE: "=" and ORDER BY ignore case;
// - "SET @p = expr" (alone or appended to a statement) -> expr is read after the statement into output parameter @p;
// - INFORMATION_SCHEMA.TABLES / COLUMNS / TABLE_CONSTRAINTS / INDEXES and VistaDB's [database schema] -> queries on sqlite_master.
// String concatenation with + is not translated.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqliteStandIn
{
    internal sealed class TranslatedSql
    {
        public string Sql = "";
        public readonly List<KeyValuePair<string, string>> Assignments = new List<KeyValuePair<string, string>>();
        public readonly List<KeyValuePair<string, string>> IdentityRebuilds = new List<KeyValuePair<string, string>>();
        public readonly List<long> IdentitySeeds = new List<long>();
    }

    internal static class SqlTranslator
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant;
        private const string Now = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";

        private const string TablesView =
            "(SELECT NULL AS TABLE_CATALOG, NULL AS TABLE_SCHEMA, name AS TABLE_NAME, CASE type WHEN 'view' THEN 'VIEW' ELSE 'TABLE' END AS TABLE_TYPE " +
            "FROM sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%')";

        private const string ColumnsView =
            "(SELECT m.name AS TABLE_NAME, c.name AS COLUMN_NAME, c.cid + 1 AS ORDINAL_POSITION, c.dflt_value AS COLUMN_DEFAULT, " +
            "CASE c.\"notnull\" WHEN 1 THEN 'NO' ELSE 'YES' END AS IS_NULLABLE, " +
            "lower(replace(replace(CASE WHEN instr(c.type,'(') > 0 THEN substr(c.type,1,instr(c.type,'(')-1) ELSE c.type END,'[',''),']','')) AS DATA_TYPE " +
            "FROM sqlite_master m JOIN pragma_table_info(m.name) c WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite%')";

        private const string IndexesView =
            "(SELECT m.name AS TABLE_NAME, i.name AS INDEX_NAME FROM sqlite_master m JOIN pragma_index_list(m.name) i WHERE m.type = 'table')";

        private const string ConstraintsView =
            "(SELECT m.name AS TABLE_NAME, i.name AS CONSTRAINT_NAME, CASE i.origin WHEN 'pk' THEN 'PRIMARY KEY' ELSE 'UNIQUE' END AS CONSTRAINT_TYPE " +
            "FROM sqlite_master m JOIN pragma_index_list(m.name) i WHERE m.type = 'table' AND i.\"unique\" = 1 " +
            "UNION ALL SELECT m.name, 'FK_' || m.name || '_' || f.id, 'FOREIGN KEY' " +
            "FROM sqlite_master m JOIN pragma_foreign_key_list(m.name) f WHERE m.type = 'table' AND f.seq = 0)";

        // VistaDB's schema table: typeId 1 tables, 2 indexes and constraints (options 1 primary key, 4 unique,
        // 16 foreign key, 0 other; scriptValue the column list; an INTEGER PRIMARY KEY without a unique index of its own
        // shows as "pk_<table>"), 6 identity columns; foreignReference is the table's objectId.
        private const string VistaDBSchemaView =
            "(SELECT m.rowid AS objectId, 1 AS typeId, m.name AS name, 0 AS options, NULL AS scriptValue, 0 AS foreignReference " +
            "FROM sqlite_master m WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite%' " +
            "UNION ALL SELECT NULL, 2, i.name, CASE WHEN i.origin = 'pk' THEN 1 WHEN i.\"unique\" = 1 THEN 4 ELSE 0 END, " +
            "(SELECT group_concat(x.name, ';') FROM pragma_index_info(i.name) x), m.rowid " +
            "FROM sqlite_master m JOIN pragma_index_list(m.name) i WHERE m.type = 'table' " +
            "UNION ALL SELECT NULL, 2, 'pk_' || m.name, 1, p.name, m.rowid " +
            "FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND p.pk = 1 AND lower(p.type) = 'integer' " +
            "AND NOT EXISTS (SELECT 1 FROM pragma_index_list(m.name) u WHERE u.\"unique\" = 1 " +
            "AND (SELECT group_concat(x.name, ';') FROM pragma_index_info(u.name) x) = p.name) " +
            "UNION ALL SELECT NULL, 2, 'fk_' || m.name || '_' || f.id, 16, f.\"from\", m.rowid " +
            "FROM sqlite_master m JOIN pragma_foreign_key_list(m.name) f WHERE m.type = 'table' AND f.seq = 0 " +
            "UNION ALL SELECT NULL, 6, p.name, 0, NULL, m.rowid " +
            "FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND p.pk = 1 AND lower(p.type) = 'integer' " +
            "AND m.sql LIKE '%AUTOINCREMENT%')";

        public static TranslatedSql Translate(string sql)
        {
            var result = new TranslatedSql();
            var tokens = new List<string>();
            string masked = Mask(sql ?? "", tokens);
            var statements = new List<string>();

            foreach (string part in masked.Split(';'))
            {
                string statement = part.Trim();
                if (statement.Length > 0)
                    statements.AddRange(TranslateStatement(statement, tokens, result));
            }

            result.Sql = Unmask(string.Join(";\n", statements.Where(s => s.Length > 0)), tokens);
            return result;
        }

        // Takes strings, [identifiers], "identifiers" and comments out of the text, so that the rewriting below
        // sees code only; each becomes \u0001index\u0002.
        private static string Mask(string sql, List<string> tokens)
        {
            var sb = new StringBuilder();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    sb.Append(' ');
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    sb.Append(' ');
                }
                else if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    int j = i + 1;
                    while (j < sql.Length)
                    {
                        if (sql[j] == close)
                        {
                            if (close != ']' && j + 1 < sql.Length && sql[j + 1] == close) { j += 2; continue; }
                            break;
                        }
                        j++;
                    }
                    string token = sql.Substring(i, Math.Min(j + 1, sql.Length) - i);
                    // N'text' is T-SQL's Unicode string: SQLite's strings are Unicode already.
                    if (c == '\'' && sb.Length > 0 && (sb[sb.Length - 1] == 'N' || sb[sb.Length - 1] == 'n') &&
                        (sb.Length == 1 || !IsWordChar(sb[sb.Length - 2])))
                        sb.Length--;
                    if (token.Equals("[database schema]", StringComparison.OrdinalIgnoreCase))
                        token = VistaDBSchemaView;
                    sb.Append('\u0001').Append(tokens.Count).Append('\u0002');
                    tokens.Add(token);
                    i = j + 1;
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            return sb.ToString();
        }

        private static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '$' || c == '#';

        private static string Unmask(string masked, List<string> tokens) =>
            Regex.Replace(masked, "\u0001(\\d+)\u0002", m => tokens[int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)]);

        // The bare name of an identifier, masked or not ("[Page]" -> "Page").
        private static string NameOf(string maskedIdentifier, List<string> tokens)
        {
            string s = Unmask(maskedIdentifier.Trim(), tokens);
            s = s.EndsWith("]", StringComparison.Ordinal) ? s.Substring(s.LastIndexOf('[')) : s.Substring(s.LastIndexOf('.') + 1);
            return s.Trim().TrimStart('[', '"').TrimEnd(']', '"');
        }

        private static IEnumerable<string> TranslateStatement(string statement, List<string> tokens, TranslatedSql result)
        {
            if (Regex.IsMatch(statement, @"^SET\s+IDENTITY_INSERT\b", Options))
                yield break;

            Match assignment = Regex.Match(statement, @"^SET\s+(@\w+)\s*=\s*(.+)$", Options);
            if (assignment.Success)
            {
                result.Assignments.Add(new KeyValuePair<string, string>(assignment.Groups[1].Value,
                    Unmask(TranslateExpressions(assignment.Groups[2].Value), tokens)));
                yield break;
            }

            // "INSERT ... SET @ID = @@identity": the trailing assignment runs after the statement.
            Match trailing = Regex.Matches(statement, @"\bSET\s+(@\w+)\s*=\s*", Options).Cast<Match>().LastOrDefault();
            if (trailing != null && trailing.Index > 0 &&
                !(Regex.IsMatch(statement, @"^UPDATE\b", Options) &&
                  Regex.Match(statement, @"\bSET\b", Options).Index == trailing.Index))
            {
                result.Assignments.Add(new KeyValuePair<string, string>(trailing.Groups[1].Value,
                    Unmask(TranslateExpressions(statement.Substring(trailing.Index + trailing.Length)), tokens)));
                statement = statement.Substring(0, trailing.Index).Trim();
            }

            Match m;
            if ((m = Regex.Match(statement, @"^ALTER\s+TABLE\s+(\S+)\s+(.*)$", Options)).Success)
            {
                foreach (string s in TranslateAlterTable(m.Groups[1].Value, m.Groups[2].Value.Trim(), tokens, result))
                    yield return s;
                yield break;
            }
            if ((m = Regex.Match(statement, @"^DROP\s+INDEX\s+(\S+?)(\s+ON\s+\S+)?\s*$", Options)).Success)
            {
                yield return "DROP INDEX IF EXISTS [" + NameOf(m.Groups[1].Value, tokens) + "]";
                yield break;
            }
            if ((m = Regex.Match(statement, @"^TRUNCATE\s+TABLE\s+(.*)$", Options)).Success)
            {
                yield return "DELETE FROM " + m.Groups[1].Value;
                yield break;
            }
            if ((m = Regex.Match(statement, @"^CREATE\s+TABLE\s+(\S+)\s*\((.*)\)\s*$", Options)).Success)
            {
                foreach (string s in TranslateCreateTable(m.Groups[1].Value, m.Groups[2].Value, tokens))
                    yield return s;
                yield break;
            }

            if ((m = Regex.Match(statement, @"^CREATE\s+(UNIQUE\s+)?INDEX\s+(.*?)\s+WITH\s+(.*)$", Options)).Success)
                statement = "CREATE " + (m.Groups[1].Success || Regex.IsMatch(m.Groups[3].Value, @"\bPRIMARY\b", Options) ? "UNIQUE " : "") +
                            "INDEX " + m.Groups[2].Value;
            if ((m = Regex.Match(statement, @"^UPDATE\s+(\S+)\s+SET\s+", Options)).Success)
            {
                // SET [Page].[Name] = ... : SQLite names the updated table's columns without the table.
                string table = NameOf(m.Groups[1].Value, tokens);
                int where = Regex.Match(statement, @"\bWHERE\b", Options) is Match w && w.Success ? w.Index : statement.Length;
                string assignments = Regex.Replace(statement.Substring(m.Length, where - m.Length), @"(\u0001\d+\u0002|\b\w+)\.(?=\S)",
                    q => NameOf(q.Groups[1].Value, tokens).Equals(table, StringComparison.OrdinalIgnoreCase) ? "" : q.Value, Options);
                statement = statement.Substring(0, m.Length) + assignments + statement.Substring(where);
            }

            yield return TranslateExpressions(Regex.Replace(statement, @"\b(NON)?CLUSTERED\s+", "", Options));
        }

        private static IEnumerable<string> TranslateCreateTable(string table, string body, List<string> tokens)
        {
            List<string> parts = SplitTopLevel(body, ',');
            Regex identity = new Regex(@"\bIDENTITY\s*(\(\s*(-?\d+)\s*,\s*-?\d+\s*\))?|\bCOUNTER\b", Options);
            string seed = null;
            for (int i = 0; i < parts.Count; i++)
            {
                Match id = identity.Match(parts[i]);
                if (!id.Success) continue;
                Match column = Regex.Match(parts[i].Trim(), @"^(\S+)", Options);
                string rest = parts[i].Substring(id.Index + id.Length);
                rest = Regex.Replace(rest, @"(\bCONSTRAINT\s+\S+\s+)?\bPRIMARY\s+KEY\b|\bNOT\s+NULL\b|\bNULL\b", "", Options);
                parts[i] = column.Groups[1].Value + " INTEGER PRIMARY KEY AUTOINCREMENT " + rest.Trim();
                if (id.Groups[2].Success && id.Groups[2].Value != "1") seed = id.Groups[2].Value;
                for (int j = 0; j < parts.Count; j++)
                {
                    if (j == i) continue;
                    Match key = Regex.Match(parts[j], @"^\s*(CONSTRAINT\s+\S+\s+)?PRIMARY\s+KEY\s*\(\s*(\S+)\s*\)\s*$", Options);
                    parts[j] = key.Success && NameOf(key.Groups[2].Value, tokens).Equals(NameOf(column.Groups[1].Value, tokens), StringComparison.OrdinalIgnoreCase)
                        ? ""
                        : Regex.Replace(parts[j], @"\bPRIMARY\s+KEY\b", "UNIQUE", Options);
                }
            }
            string sql = "CREATE TABLE " + table + " (" + string.Join(", ", parts.Select(p => NoCase(p.Trim(), tokens)).Where(p => p.Length > 0)) + ")";
            yield return TranslateExpressions(Regex.Replace(sql, @"\b(NON)?CLUSTERED\s*|\bROWGUIDCOL\b", "", Options));
            if (seed != null)
                yield return "INSERT INTO sqlite_sequence (name, seq) VALUES ('" + NameOf(table, tokens).Replace("'", "''") +
                             "', " + (long.Parse(seed, CultureInfo.InvariantCulture) - 1) + ")";
        }

        private static IEnumerable<string> TranslateAlterTable(string table, string action, List<string> tokens, TranslatedSql result)
        {
            action = Regex.Replace(action, @"\b(NON)?CLUSTERED\s*", "", Options);
            Match m;
            if ((m = Regex.Match(action, @"^ADD\s+CONSTRAINT\s+(\S+)\s+(PRIMARY\s+KEY|UNIQUE)\s*(\(.*\))\s*$", Options)).Success)
                yield return "CREATE UNIQUE INDEX IF NOT EXISTS " + m.Groups[1].Value + " ON " + table + " " + m.Groups[3].Value;
            else if (Regex.IsMatch(action, @"^ADD\s+CONSTRAINT\b", Options))
                yield break; // foreign keys and defaults: SQLite adds no constraint to an existing table
            else if ((m = Regex.Match(action, @"^DROP\s+CONSTRAINT\s+(\S+)\s*$", Options)).Success)
                yield return "DROP INDEX IF EXISTS " + m.Groups[1].Value;
            else if ((m = Regex.Match(action, @"^ALTER\s+COLUMN\s+(\S+)\s+(.*)$", Options)).Success)
            {
                Match id = Regex.Match(m.Groups[2].Value, @"\bIDENTITY\s*(\(\s*(-?\d+)\s*,)?", Options);
                if (id.Success)
                {
                    result.IdentityRebuilds.Add(new KeyValuePair<string, string>(NameOf(table, tokens), NameOf(m.Groups[1].Value, tokens)));
                    result.IdentitySeeds.Add(id.Groups[2].Success ? long.Parse(id.Groups[2].Value, CultureInfo.InvariantCulture) : 1);
                }
            }
            else if ((m = Regex.Match(action, @"^DROP\s+COLUMN\s+(.*)$", Options)).Success)
            {
                foreach (string column in SplitTopLevel(m.Groups[1].Value, ','))
                    yield return "ALTER TABLE " + table + " DROP COLUMN " + column.Trim();
            }
            else if ((m = Regex.Match(action, @"^ADD\s+(COLUMN\s+)?(.*)$", Options)).Success)
            {
                foreach (string column in SplitTopLevel(m.Groups[2].Value, ','))
                {
                    string definition = column.Trim();
                    if (!Regex.IsMatch(definition, @"\bDEFAULT\b", Options))
                        definition = Regex.Replace(definition, @"\bNOT\s+NULL\b", "", Options);
                    yield return TranslateExpressions("ALTER TABLE " + table + " ADD COLUMN " + NoCase(definition, tokens));
                }
            }
            else
                yield return TranslateExpressions("ALTER TABLE " + table + " " + action);
        }

        // A column's type loses its [brackets] (SQLite would keep "nvarchar](255" of "[nvarchar](255)"), and text columns
        // compare and sort without regard to case, as in SQL Server Compact and VistaDB.
        private static string NoCase(string columnDefinition, List<string> tokens)
        {
            Match m = Regex.Match(columnDefinition, @"^(\S+)\s+([^\s(]+)", Options);
            if (!m.Success || Regex.IsMatch(m.Groups[1].Value, @"^(CONSTRAINT|PRIMARY|FOREIGN|UNIQUE|CHECK)$", Options))
                return columnDefinition;
            string type = NameOf(m.Groups[2].Value, tokens);
            columnDefinition = columnDefinition.Substring(0, m.Groups[2].Index) + type + columnDefinition.Substring(m.Groups[2].Index + m.Groups[2].Length);
            if (Regex.IsMatch(columnDefinition, @"\bCOLLATE\b", Options) || !Regex.IsMatch(type, @"^(n?varchar|n?char|n?text|memo|uniqueidentifier)$", Options))
                return columnDefinition;
            return columnDefinition + " COLLATE NOCASE";
        }

        private static string TranslateExpressions(string sql)
        {
            sql = Regex.Replace(sql, @"\bGETDATE\s*\(\s*\)", "(" + Now + ")", Options);
            sql = Regex.Replace(sql, @"\bGETUTCDATE\s*\(\s*\)", "(strftime('%Y-%m-%d %H:%M:%f','now'))", Options);
            sql = Regex.Replace(sql, @"@@IDENTITY\b|\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", Options);
            sql = Regex.Replace(sql, @"@@ROWCOUNT\b", "changes()", Options);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", Options);
            sql = Regex.Replace(sql, @"\bLEN\s*\(", "length(", Options);
            sql = Regex.Replace(sql, @"\bNEWID\s*\(\s*\)",
                "(lower(hex(randomblob(4))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(6))))", Options);
            sql = Regex.Replace(sql, @"\(\s*max\s*\)", "", Options);
            sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.TABLES\b", TablesView, Options);
            sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.COLUMNS\b", ColumnsView, Options);
            sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.TABLE_CONSTRAINTS\b", ConstraintsView, Options);
            sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.INDEXES\b", IndexesView, Options);
            sql = TranslateConvert(sql);
            return TranslateTop(sql);
        }

        // CONVERT(type, x[, style]) -> CAST(x AS type); a datetime becomes the text form that the stand-in stores.
        private static string TranslateConvert(string sql)
        {
            Match m;
            while ((m = Regex.Match(sql, @"\bCONVERT\s*\(", Options)).Success)
            {
                int close = FindClosingParen(sql, m.Index + m.Length);
                List<string> args = SplitTopLevel(sql.Substring(m.Index + m.Length, close - m.Index - m.Length), ',');
                string type = args[0].Trim();
                string value = args.Count > 1 ? args[1].Trim() : "NULL";
                string replacement = Regex.IsMatch(type, @"^(small)?datetime2?$|^date$", Options)
                    ? "strftime('%Y-%m-%d %H:%M:%f', " + value + ")"
                    : "CAST(" + value + " AS " + type + ")";
                sql = sql.Substring(0, m.Index) + replacement + sql.Substring(close + 1);
            }
            return sql;
        }

        // SELECT [DISTINCT] TOP n ... -> SELECT [DISTINCT] ... LIMIT n, placed where that SELECT ends (the closing
        // parenthesis of its subquery or the end of the statement).
        private static string TranslateTop(string sql)
        {
            Regex top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*(?:\(\s*([^()]+?)\s*\)|(\d+|@\w+))(\s+PERCENT)?", Options);
            Match m;
            while ((m = top.Match(sql)).Success)
            {
                string count = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                int end = FindClosingParen(sql, m.Index + m.Length);
                string limit = m.Groups[4].Success ? "" : " LIMIT " + count + (end < sql.Length ? " " : "");
                sql = sql.Substring(0, m.Index) + "SELECT" + m.Groups[1].Value + sql.Substring(m.Index + m.Length, end - m.Index - m.Length).TrimEnd() +
                      limit + sql.Substring(end);
            }
            return sql;
        }

        // The index of the parenthesis that closes the one open at start (or the text's end if none does).
        private static int FindClosingParen(string sql, int start)
        {
            int depth = 0;
            for (int i = start; i < sql.Length; i++)
            {
                if (sql[i] == '(') depth++;
                else if (sql[i] == ')' && depth-- == 0) return i;
            }
            return sql.Length;
        }

        private static List<string> SplitTopLevel(string text, char separator)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '(') depth++;
                else if (text[i] == ')') depth--;
                else if (text[i] == separator && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }
    }
}
