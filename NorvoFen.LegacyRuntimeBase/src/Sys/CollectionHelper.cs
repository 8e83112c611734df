/*
 * Lookup helpers that return the value stored for a key, or null when the dictionary is null or
 * lacks the key, so callers need no ContainsKey check of their own. The Dictionary<string, object>
 * overload turns a stored value into text with ToString and keeps null for a stored null, while
 * the StringObjectDictionary overload returns the stored object as is.
 */
#region using

using System.Collections.Generic;
using NorvoFen.CommonInterfaces;

#endregion

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	public static class CollectionHelper
	{
		public static string GetDictionaryString (StringStringDictionary dic, string key)
		{
			if (dic != null && dic.ContainsKey (key))
				return dic[key];
			return null;
		}

		public static string GetDictionaryString (Dictionary<string, string> dic, string key)
		{
			if (dic != null && dic.ContainsKey (key))
				return dic[key];
			return null;
		}

		public static string GetDictionaryString (Dictionary<string, object> dic, string key)
		{
			if (dic != null && dic.ContainsKey (key))
			{
				object obj = dic[key];
				if (obj != null)
					return obj.ToString ();
				return null;
			}
			return null;
		}

		public static string GetDictionaryString (Dictionary<int, string> dic, int key)
		{
			if (dic != null && dic.ContainsKey (key))
				return dic[key];
			return null;
		}

		public static object GetDictionaryString (StringObjectDictionary dic, string key)
		{
			if (dic != null && dic.ContainsKey (key))
				return dic[key];
			return null;
		}
	}
}
