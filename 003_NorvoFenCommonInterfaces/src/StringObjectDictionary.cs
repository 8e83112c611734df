using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NorvoFen.CommonInterfaces
{
    /// <summary>
    /// The values of an article, page, container, paragraph or asset by field name: a Dictionary
    /// whose keys compare with ordinal ignore-case, like StringStringDictionary, so "Width" and
    /// "WIDTH" are one field.
    /// </summary>
    [ComVisible(true)]
    [DebuggerDisplay("Count = {Count}")]
    public sealed class StringObjectDictionary :
        ICloneable,
        IDictionary<string, object>
    {
        private readonly Dictionary<string, object> _contents;

        public StringObjectDictionary()
        {
            _contents = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies the entries, so later changes to either side are not seen by the other. A null
        /// source gives an empty table.
        /// </summary>
        public StringObjectDictionary(IDictionary<string, object> copyFrom)
        {
            _contents = copyFrom == null
                            ? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                            : new Dictionary<string, object>(copyFrom, StringComparer.OrdinalIgnoreCase);
        }

        public void Add(string key, object value)
        {
            _contents.Add(key, value);
        }

        /// <summary>
        /// Adds only when no key matching it ignoring case is present; an existing value stays.
        /// </summary>
        public bool TryAdd(string key, object value)
        {
            if (_contents.ContainsKey(key))
            {
                return false;
            }

            _contents.Add(key, value);
            return true;
        }

        public void Clear()
        {
            _contents.Clear();
        }

        public bool ContainsKey(string key)
        {
            return _contents.ContainsKey(key);
        }

        public bool ContainsValue(object value)
        {
            return _contents.ContainsValue(value);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _contents.GetEnumerator();
        }

        public object GetValue(string key)
        {
            return this[key];
        }

        public int Count
        {
            get { return _contents.Count; }
        }

        public object this[string key]
        {
            // Like StringStringDictionary, reading a missing key returns null rather than throwing.
            get { return _contents.TryGetValue(key, out var value) ? value : null; }
            set { _contents[key] = value; }
        }

        public ICollection<string> Keys
        {
            get { return _contents.Keys; }
        }

        public ICollection<object> Values
        {
            get { return _contents.Values; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(string key)
        {
            return _contents.Remove(key);
        }

        /// <summary>
        /// A shallow copy: a new table with the same value objects.
        /// </summary>
        public object Clone()
        {
            return new StringObjectDictionary(_contents);
        }

        public bool TryGetValue(string key, out object value)
        {
            return _contents.TryGetValue(key, out value);
        }

        public void Add(KeyValuePair<string, object> item)
        {
            _contents.Add(item.Key, item.Value);
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            return ((ICollection<KeyValuePair<string, object>>)_contents).Contains(item);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, object>>)_contents).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            return ((ICollection<KeyValuePair<string, object>>)_contents).Remove(item);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
