/*
 * Holds string values by key for the lifetime of one page render, in a thread-safe dictionary. Set
 * overwrites, Remove ignores missing keys, and Clear empties every entry.
 */
#region Using Directives

using System.Collections.Concurrent;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core
{
	public sealed class PageLifetimeRenderStorage
	{
		#region Fields
		readonly ConcurrentDictionary<string, string?> _storage = new ConcurrentDictionary<string, string?>();
		#endregion

		#region Public Functions
		/// <summary>
		/// Uses the fallback only when the key is absent. A key stored with a null value returns
		/// null, not the fallback.
		/// </summary>
		public string? Get(string key, string? fallback)
		{
			if (!_storage.TryGetValue(key, out string? value))
				return fallback;

			return value;
		}

		public void Set(string key, string value) => _storage[key] = value;

		public void Remove(string key) => _storage.TryRemove(key, out string? _);

		public void Clear() => _storage.Clear();
		#endregion
	}
}
