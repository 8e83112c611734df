/*
 * Null-tolerant helpers: dictionary lookups that return null for a null dictionary or a missing
 * key, a drain for concurrent queues, and append helpers that copy a sequence into a new list.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBase.Sys;

public static class CollectionHelper
{
	/// <summary>
	/// Dequeues until TryDequeue fails, so items enqueued by other threads during the loop may also
	/// be removed.
	/// </summary>
	public static void Clear<T> (this ConcurrentQueue<T> queue)
	{
		while (queue.TryDequeue (out _)) ;
	}

	public static string GetDictionaryString (StringStringDictionary dic, string key)
	{
		return dic != null && dic.TryGetValue (key, out var val) ? val : null;
	}

	public static string GetDictionaryString (Dictionary<string, string> dic, string key)
	{
		return (dic != null && dic.TryGetValue (key, out var val)) ? val : null;
	}

	public static string GetDictionaryString (Dictionary<string, object> dic, string key)
	{
		if ((dic == null) || !dic.TryGetValue (key, out var val))
		{
			return null;
		}

		// A stored null stays null, and any other value becomes its ToString.
		return val == null ? null : val.ToString ();
	}

	public static string GetDictionaryString (Dictionary<int, string> dic, int key)
	{
		return dic != null && dic.TryGetValue (key, out var val) ? val : null;
	}

	/// <summary>
	/// Despite the name, this overload returns the stored object without converting it.
	/// </summary>
	public static object GetDictionaryString (StringObjectDictionary dic, string key)
	{
		return dic != null && dic.TryGetValue (key, out var val) ? val : null;
	}

	/// <summary>
	/// A null first sequence gives null, and a null second one returns the first unchanged.
	/// Otherwise the result is a new list, and neither input is altered.
	/// </summary>
	public static IEnumerable<T> AppendRange<T> (this IEnumerable<T> one, IEnumerable<T> two)
	{
		if (one == null)
		{
			return null;
		}

		if (two == null)
		{
			return one;
		}

		var lst = one.ToList ();
		lst.AddRange (two);
		return lst;
	}

	/// <summary>
	/// The added item may be null, and it always goes last in a new list.
	/// </summary>
	public static IEnumerable<T> Append<T> (this IEnumerable<T> one, T two)
	{
		if (one == null)
		{
			return null;
		}

		var lst = one.ToList ();
		lst.Add (two);
		return lst;
	}
}
