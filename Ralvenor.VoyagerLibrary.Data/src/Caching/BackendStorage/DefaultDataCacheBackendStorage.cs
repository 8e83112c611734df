using System.Collections.Generic;
using System.Linq;

namespace Ralvenor.VoyagerLibrary.Data.Caching.BackendStorage
{
	/// <summary>
	/// Keeps the cache entries in memory, in a dictionary.
	/// </summary>
	public class DefaultDataCacheBackendStorage : DataCacheBackendStorageBase
	{
		private readonly Dictionary<string, DataItemHolder<object>> _items = new Dictionary<string, DataItemHolder<object>>();

		public override int TotalItemsInCacheCount
		{
			get { return _items.Count; }
		}

		public override bool SupportsCleanupOldEntries
		{
			get { return true; }
		}

		public override bool GetDataTable(string sql, out DataItemHolder<object> dataHolder)
		{
			return _items.TryGetValue(sql, out dataHolder);
		}

		public override void SetDataTable(string sql, DataItemHolder<object> dataHolder)
		{
			_items[sql] = dataHolder;
		}

		public override void Clear()
		{
			_items.Clear();
		}

		public override int InvalidateData(IList<string> relatedObjectNames)
		{
			return removeWhere(item => item.HasRelatedObjectNamesMatch(relatedObjectNames));
		}

		public override int CleanupOldEntries()
		{
			return removeWhere(item => item.CheckIfRemove(Owner));
		}

		private int removeWhere(System.Func<DataItemHolder<object>, bool> predicate)
		{
			var keys = _items.Where(pair => predicate(pair.Value)).Select(pair => pair.Key).ToList();
			foreach (var key in keys)
				_items.Remove(key);
			return keys.Count;
		}
	}
}
