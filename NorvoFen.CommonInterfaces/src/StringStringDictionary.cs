/*
 * Wraps a string dictionary behind IDictionary, with keys matched case-insensitively, and adds
 * copying, merging and per-key computed values. Stored entries live in one inner dictionary.
 * Computed values come from a second map of callbacks, created on first use. GetValue,
 * GetValueOrDefault and the indexer getter check that map first, so a callback shadows any stored
 * value under the same key. Every other member sees only stored entries. Copies carry no
 * callbacks, and Assign replaces only the stored entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NorvoFen.CommonInterfaces
{
    [ComVisible(true)]
    [DebuggerDisplay("Count = {Count}")]
    public sealed class StringStringDictionary :
        ICloneable,
        IDictionary<string, string>
    {
        /// <summary>
        /// Every constructor and Assign build this with OrdinalIgnoreCase, so "Key" and "KEY" name
        /// one entry.
        /// </summary>
        private Dictionary<string, string> _contents;
        /// <summary>
        /// Null until the first SetDynamicKeyLookup call; keys here are matched case-insensitively
        /// too.
        /// </summary>
        private Dictionary<string, Func<string>> _dynamicKeyLookups;

        public StringStringDictionary()
        {
            _contents = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public StringStringDictionary(IDictionary<string, string> copyFrom)
        {
            // A null source gives an empty dictionary. A source holding two keys that differ only
            // in case makes the Dictionary constructor throw ArgumentException.
            _contents = copyFrom == null
                            ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                            : new Dictionary<string, string>(copyFrom, StringComparer.OrdinalIgnoreCase);
        }

        public StringStringDictionary(StringStringDictionary copyFrom)
        {
            // Copies only the other instance's stored entries; its dynamic lookups are not carried
            // over.
            _contents = copyFrom == null
                            ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                            : new Dictionary<string, string>(copyFrom._contents, StringComparer.OrdinalIgnoreCase);
        }

        public void Assign(IDictionary<string, string> copyFrom)
        {
            // Swaps in a fresh copy, so later changes to copyFrom do not show here. Dynamic
            // lookups already set on this instance stay and keep shadowing their keys.
            _contents = copyFrom == null
                            ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                            : new Dictionary<string, string>(copyFrom, StringComparer.OrdinalIgnoreCase);
            return;
        }


        public static implicit operator StringStringDictionary(Dictionary<string, string> input)
        {
            // A null input yields an empty instance, since Assign treats null as empty.
            var result = new StringStringDictionary();
            result.Assign(input);
            return result;
        }

        public static StringStringDictionary FromIDictionary(IDictionary<string, string> input)
        {
            return new StringStringDictionary(input);
        }

        public void Add(string key, string value)
        {
            // Throws if the key already exists, ignoring case: adding "a" after "A" fails.
            _contents.Add(key, value);
        }

        public void Clear()
        {
            _contents.Clear();
        }

        public bool ContainsKey(string key)
        {
            return _contents.ContainsKey(key);
        }

        public bool ContainsValue(string value)
        {
            return _contents.ContainsValue(value);
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _contents.GetEnumerator();
        }

        public string GetValue(string key, string defaultValue = null)
        {
            // A key with a dynamic lookup is computed by it on every read.
            if (_dynamicKeyLookups != null && _dynamicKeyLookups.TryGetValue(key, out var lookup))
            {
                // The callback's result is returned even when it is null, so defaultValue never
                // applies to a key with a dynamic lookup.
                return lookup();
            }

            return _contents.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            return GetValue(key, defaultValue);
        }

        /// <summary>
        /// Reading the key (case-insensitive, like every key here) calls lookup instead of reading
        /// a stored value, so a value that is costly to compute is computed only when asked for.
        /// </summary>
        public void SetDynamicKeyLookup(string key, Func<string> lookup)
        {
            if (_dynamicKeyLookups == null)
            {
                _dynamicKeyLookups = new Dictionary<string, Func<string>>(StringComparer.OrdinalIgnoreCase);
            }

            // A later call for the same key, in any letter case, replaces the earlier callback.
            _dynamicKeyLookups[key] = lookup;
        }

        public void SetValue(string key, string value)
        {
            // Overwrites or adds a stored value, but a dynamic lookup for the same key still wins
            // on read.
            _contents[key] = value;
        }


        public int Count
        {
            // Counts stored entries only; a key that has just a dynamic lookup is not included.
            // Keys, Values and enumeration likewise skip such keys.
            get { return _contents.Count; }
        }

        public string this[string key]
        {
            get { return GetValue(key,null); }
            set { _contents[key] = value; }
        }

        public ICollection<string> Keys
        {
            get { return _contents.Keys; }
        }

        public ICollection<string> Values
        {
            get { return _contents.Values; }
        }


        public bool IsReadOnly
        {
            // The inner Dictionary reports false, so this instance always reports itself as
            // writable.
            get { return ((ICollection<KeyValuePair<string, string>>)_contents).IsReadOnly; }
        }

        public void Remove(string key)
        {
            _contents.Remove(key);
        }

        public object Clone()
        {
            // The clone holds the stored entries only, with no dynamic lookups.
            return new StringStringDictionary(this._contents);
        }

        bool IDictionary<string, string>.Remove(string key)
        {
            return _contents.Remove(key);
        }

        public bool TryGetValue(string key, out string value)
        {
            // Reads stored values only; unlike GetValue, it does not consult dynamic lookups.
            return _contents.TryGetValue(key, out value);
        }

        public void Add(KeyValuePair<string, string> item)
        {
            _contents.Add(item.Key, item.Value);
        }

        public bool Contains(KeyValuePair<string, string> item)
        {
            return ((ICollection<KeyValuePair<string, string>>)_contents).Contains(item);
        }

        public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
        {
            ((IDictionary<string, string>)_contents).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, string> item)
        {
            return ((ICollection<KeyValuePair<string, string>>)_contents).Remove(item);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<string, string>>)_contents).GetEnumerator();
        }

        public void MergeMissingEntriesIntoMyselfFromOther(IDictionary<string, string> other)
        {
            // A null source leaves this dictionary unchanged.
            if (other == null)
            {
                return;
            }

            foreach (var entryOfOther in other)
            {
                // Existing keys keep their values, and a key that differs from one here only in
                // case is skipped. If other holds both "a" and "A" and neither is here, the first
                // one enumerated is added and the second is skipped.
                if (!_contents.ContainsKey(entryOfOther.Key))
                {
                    // not present yet, need to add it.
                    this._contents.Add(entryOfOther.Key,entryOfOther.Value);
                }
            }
        }
    }
}
