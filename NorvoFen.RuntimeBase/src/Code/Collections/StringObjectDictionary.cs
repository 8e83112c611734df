/*
 * Wraps a Hashtable as a non-generic IDictionary whose string-keyed members pass every key through
 * StringStringDictionary.ToLowerInvariant before storing or looking it up, so Add, ContainsKey,
 * Remove and both sides of the string indexer agree on one key form. The object-keyed IDictionary
 * members, the copy constructor and Clone hand keys to the table unchanged. Only the string
 * indexer's setter raises ValueSet, passing the normalised key.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBase.Code.Collections
{
	[ComVisible(true)]
	public class StringObjectDictionary : IDictionary, ICloneable
	{
		/// <summary>
		/// Sole store behind every member; Clone replaces it on the new instance.
		/// </summary>
		private Hashtable _contents;

		#region Implementation
		public StringObjectDictionary()
		{
			_contents = new Hashtable();
		}

		public StringObjectDictionary(IDictionary copyFrom)
		{
		    if (copyFrom == null)
		    {
		        _contents = new Hashtable();
		        return;
		    }
			// Entries are copied with their keys as given, without the normalisation the string
			// members apply.
			_contents = new Hashtable(copyFrom);
		}
		#endregion

		public virtual void Add(string key, object value)
		{
			_contents.Add(StringStringDictionary.ToLowerInvariant(key), value);
		}

		public virtual void Clear()
		{
			_contents.Clear();
		}

		public virtual bool ContainsKey(string key)
		{
			return _contents.ContainsKey(StringStringDictionary.ToLowerInvariant(key));
		}

		public virtual bool ContainsValue(object value)
		{
			return _contents.ContainsValue(value);
		}
	    
		public virtual void CopyTo(Array array, int index)
		{
			_contents.CopyTo(array, index);
		}


		public virtual IEnumerator GetEnumerator()
		{
			return _contents.GetEnumerator();
		}

		public virtual void Remove(string key)
		{
			_contents.Remove(StringStringDictionary.ToLowerInvariant(key));
		}

		public object GetValue(string key)
		{
			return this[key];
		}

		public virtual int Count
		{
			get { return _contents.Count; }
		}

		public virtual bool IsSynchronized
		{
			get { return _contents.IsSynchronized; }
		}

		public virtual object this[string key]
		{
			get { return _contents[StringStringDictionary.ToLowerInvariant(key)]; }
			set
			{
				// A null key is ignored: nothing is stored and ValueSet is not raised.
				if (key != null)
				{
					string lowerKey = StringStringDictionary.ToLowerInvariant(key);
					_contents[lowerKey] = value;
					// Raised after the store, so handlers that read the dictionary already see the
					// new value.
					var args = new StringObjectDictionaryValueSetEventArgs(lowerKey, value);
					OnValueSet(args);
				}
			}
		}

		public virtual ICollection Keys
		{
			get { return _contents.Keys; }
		}

		public virtual object SyncRoot
		{
			get { return _contents.SyncRoot; }
		}

		public virtual ICollection Values
		{
			get { return _contents.Values; }
		}

		public event EventHandler<StringObjectDictionaryValueSetEventArgs> ValueSet;

		protected virtual void OnValueSet(StringObjectDictionaryValueSetEventArgs args)
		{
			var handler = ValueSet;
			if (handler != null)
				handler(this, args);
		}

		public bool Contains(object key)
		{
			return _contents.Contains(key);
		}

		public bool IsFixedSize
		{
			get { return _contents.IsFixedSize; }
		}

		public bool IsReadOnly
		{
			get { return _contents.IsReadOnly; }
		}

		public void Remove(object key)
		{
			_contents.Remove(key);
		}

		public object this[object key]
		{
			get { return _contents[key]; }
			set { _contents[key] = value; }
		}

		public object Clone()
		{
			// Hashtable.Clone is shallow, so the copy shares value objects with this one, and its
			// ValueSet starts with no handlers.
			return new StringObjectDictionary { _contents = _contents.Clone() as Hashtable };
		}

		public void Add(object key, object value)
		{
			_contents.Add(key, value);
		}

		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			return _contents.GetEnumerator();
		}
	}
}
