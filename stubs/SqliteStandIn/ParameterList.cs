// Stand-in: the parameter collection of the SQL Server Compact and VistaDB stand-in commands; names match with or without "@".

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace SqliteStandIn
{
    internal sealed class ParameterList : DbParameterCollection
    {
        private readonly List<DbParameter> _items = new List<DbParameter>();

        public static string Normalize(string name) =>
            string.IsNullOrEmpty(name) || name[0] == '@' || name[0] == ':' || name[0] == '$' ? name : "@" + name;

        public override int IndexOf(string parameterName) =>
            _items.FindIndex(p => string.Equals(Normalize(p.ParameterName), Normalize(parameterName), StringComparison.OrdinalIgnoreCase));

        public override int Add(object value)
        {
            _items.Add((DbParameter)value);
            return _items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values) Add(value);
        }

        public override void Clear() => _items.Clear();
        public override bool Contains(object value) => _items.Contains((DbParameter)value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        public override int Count => _items.Count;
        public override IEnumerator GetEnumerator() => _items.GetEnumerator();
        protected override DbParameter GetParameter(int index) => _items[index];
        protected override DbParameter GetParameter(string parameterName) => _items[IndexOf(parameterName)];
        public override int IndexOf(object value) => _items.IndexOf((DbParameter)value);
        public override void Insert(int index, object value) => _items.Insert(index, (DbParameter)value);
        public override bool IsFixedSize => false;
        public override bool IsReadOnly => false;
        public override bool IsSynchronized => false;
        public override void Remove(object value) => _items.Remove((DbParameter)value);
        public override void RemoveAt(int index) => _items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => _items.RemoveAt(IndexOf(parameterName));
        protected override void SetParameter(int index, DbParameter value) => _items[index] = value;
        protected override void SetParameter(string parameterName, DbParameter value) => _items[IndexOf(parameterName)] = value;
        public override object SyncRoot => _items;
    }
}
