// Stand-in for the maker's Ralvenor.EnterpriseLibrary (DumpBuilder): builds indented text dumps of objects for logs.
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Ralvenor.EnterpriseLibrary.Common
{
    public class DumpBuilder
    {
        private readonly StringBuilder _text = new StringBuilder();
        private readonly int _indentLevel;
        private readonly bool _deep;

        public DumpBuilder(int indentLevel, bool deep, Type type)
        {
            _indentLevel = indentLevel;
            _deep = deep;
            _text.Append(indent(indentLevel)).Append('[').Append(type == null ? "null" : type.FullName).AppendLine("]");
        }

        public void AddLine(string name, object value)
        {
            _text.Append(indent(_indentLevel + 1)).Append(name).Append(": ").AppendLine(format(value, _indentLevel + 1, _deep));
        }

        public override string ToString()
        {
            return _text.ToString();
        }

        public static string Dump(object o)
        {
            return Dump(o, true);
        }

        /// <summary>
        /// Dumps an <see cref="IDumpable"/> through its own Dump, a data table row by row, and any
        /// other object through its public readable properties.
        /// </summary>
        public static string Dump(object o, bool deep)
        {
            if (o == null)
            {
                return "null";
            }
            var dumpable = o as IDumpable;
            if (dumpable != null)
            {
                return dumpable.Dump(0, deep);
            }
            var table = o as DataTable;
            if (table != null)
            {
                return dumpTable(table);
            }
            var type = o.GetType();
            if (type.IsPrimitive || o is string || o is decimal || o is DateTime || o is Guid || type.IsEnum)
            {
                return format(o, 0, deep);
            }
            var builder = new DumpBuilder(0, deep, type);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                object value;
                try
                {
                    value = property.GetValue(o, null);
                }
                catch (TargetInvocationException x)
                {
                    value = "(" + x.InnerException.GetType().Name + ")";
                }
                builder.AddLine(property.Name, value);
            }
            return builder.ToString();
        }

        private static string dumpTable(DataTable table)
        {
            var text = new StringBuilder();
            text.Append("[DataTable ").Append(table.TableName).Append(", ").Append(table.Rows.Count).AppendLine(" rows]");
            foreach (DataRow row in table.Rows)
            {
                var version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Default;
                text.Append("  ").Append(row.RowState).Append(':');
                foreach (DataColumn column in table.Columns)
                {
                    text.Append(' ').Append(column.ColumnName).Append('=').Append(format(row[column, version], 0, false));
                }
                text.AppendLine();
            }
            return text.ToString();
        }

        private static string format(object value, int indentLevel, bool deep)
        {
            if (value == null || value is DBNull)
            {
                return "null";
            }
            var dumpable = value as IDumpable;
            if (dumpable != null && deep)
            {
                return Environment.NewLine + dumpable.Dump(indentLevel + 1, true);
            }
            var formattable = value as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            var list = value as ICollection;
            if (list != null && !(value is string))
            {
                return value.GetType().Name + " (" + list.Count + " items)";
            }
            return value.ToString();
        }

        private static string indent(int level)
        {
            return new string(' ', Math.Max(0, level) * 2);
        }
    }
}
