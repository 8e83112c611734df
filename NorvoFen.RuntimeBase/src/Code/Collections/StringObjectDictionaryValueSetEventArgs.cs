/*
 * Carries a string key and an object value for a dictionary value being set; both are fixed at
 * construction and can only be read.
 */
using System;

namespace NorvoFen.RuntimeBase.Code.Collections
{
	public class StringObjectDictionaryValueSetEventArgs : EventArgs
	{
		private readonly string _key;
		private readonly object _value;

		public StringObjectDictionaryValueSetEventArgs(string key, object value)
		{
			this._key = key;
			this._value = value;
		}

		public string Key
		{
			get { return this._key; }
		}

		public object Value
		{
			get { return this._value; }
		}
	}
}
