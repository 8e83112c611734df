// Stand-in for the maker's Ralvenor.VoyagerLibrary: writes an object's state as indented "name: value" lines (for logs and error messages).
namespace Ralvenor.VoyagerLibrary.Common
{
    using System;
    using System.Data;
    using System.Text;

    public class DumpBuilder
    {
        private readonly StringBuilder _text = new StringBuilder();
        private readonly int _indentLevel;
        private readonly bool _deep;

        public DumpBuilder(int indentLevel, bool deep, Type type)
        {
            _indentLevel = indentLevel;
            _deep = deep;
            _text.Append(indent(indentLevel)).AppendLine($"[{type?.FullName}]");
        }

        private static string indent(int level) => new string(' ', 4 * Math.Max(0, level));

        /// <summary>Adds "name: value"; with "deep", a dumpable value adds its own lines, one level further in.</summary>
        public void AddLine(string name, object value)
        {
            if (_deep && value is IDumpable dumpable)
            {
                _text.Append(indent(_indentLevel + 1)).AppendLine($"{name}:");
                _text.Append(dumpable.Dump(_indentLevel + 2, true));
            }
            else
            {
                _text.Append(indent(_indentLevel + 1)).AppendLine($"{name}: {(value == null ? "(null)" : value is DBNull ? "(DBNull)" : value)}");
            }
        }

        public override string ToString() => _text.ToString();

        public static string Dump(object value) => Dump(value, false);

        /// <summary>A dumpable object dumps itself; a data row gives its columns; anything else its text.</summary>
        public static string Dump(object value, bool deep)
        {
            switch (value)
            {
                case null:
                    return "(null)";
                case IDumpable dumpable:
                    return dumpable.Dump(0, deep);
                case DataRow row:
                    var builder = new DumpBuilder(0, deep, row.GetType());
                    foreach (DataColumn column in row.Table.Columns) builder.AddLine(column.ColumnName, row[column]);
                    return builder.ToString();
                default:
                    return value.ToString();
            }
        }
    }
}
