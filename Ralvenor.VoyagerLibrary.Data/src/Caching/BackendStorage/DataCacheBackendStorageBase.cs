using System.Collections.Generic;

namespace Ralvenor.VoyagerLibrary.Data.Caching.BackendStorage
{
	/// <summary>
	/// Where a <see cref="DataCacheManager"/> keeps its entries, keyed by the SQL text.
	/// </summary>
	public abstract class DataCacheBackendStorageBase
	{
		public DataCacheManager Owner { get; set; }

		public abstract int TotalItemsInCacheCount { get; }

		public abstract bool SupportsCleanupOldEntries { get; }

		public abstract bool GetDataTable(string sql, out DataItemHolder<object> dataHolder);

		public abstract void SetDataTable(string sql, DataItemHolder<object> dataHolder);

		public abstract void Clear();

		/// <summary>Removes the entries that depend on one of the names; returns how many.</summary>
		public abstract int InvalidateData(IList<string> relatedObjectNames);

		/// <summary>Removes the entries older than the owner's maximum age; returns how many.</summary>
		public abstract int CleanupOldEntries();
	}
}
