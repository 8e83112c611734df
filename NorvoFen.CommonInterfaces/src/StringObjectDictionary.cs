using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NorvoFen.CommonInterfaces
{
    /// <summary>
    /// The values of an article, page, container, paragraph or asset by field name. Keys compare
    /// with ordinal ignore-case, like StringStringDictionary, so "Width" and "WIDTH" are one field.
    /// </summary>
    [ComVisible(true)]
    public sealed class StringObjectDictionary :
        Dictionary<string, object>,
        ICloneable
    {
        public StringObjectDictionary()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Copies the entries, so later changes to either side are not seen by the other. A null
        /// source gives an empty table.
        /// </summary>
        public StringObjectDictionary(IDictionary<string, object> copyFrom)
            : base(copyFrom ?? new Dictionary<string, object>(), StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Like StringStringDictionary, reading a missing key returns null rather than throwing.
        /// </summary>
        public new object this[string key]
        {
            get { return TryGetValue(key, out var value) ? value : null; }
            set { base[key] = value; }
        }

        public object GetValue(string key)
        {
            return this[key];
        }

        /// <summary>
        /// Adds only when no key matching it ignoring case is present; an existing value stays.
        /// </summary>
        public bool TryAdd(string key, object value)
        {
            if (ContainsKey(key))
            {
                return false;
            }

            Add(key, value);
            return true;
        }

        /// <summary>
        /// A shallow copy: a new table with the same value objects.
        /// </summary>
        public object Clone()
        {
            return new StringObjectDictionary(this);
        }
    }
}
