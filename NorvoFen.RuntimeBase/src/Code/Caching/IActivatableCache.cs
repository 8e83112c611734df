using Zeta.EnterpriseLibrary.Data.Caching;

namespace NorvoFen.RuntimeBase.Code.Caching {
	/// <summary>
	/// Provides methods to control an activatable cache, which can be regarded
	/// as caching database but only if activated.
	/// </summary>
	/// <seealso cref="IActivatableCache"/>
	/// <seealso cref="DataCacheManager"/>
	/// <seealso cref="InMemoryOnlyDataCacheProvider"/>
	/// <seealso cref="CenteralizedDataCacheManager"/>
	/// <seealso cref="MruDictionaryCache{TKey,TValue}"/>
	/// <seealso cref="DataCacheManagerStatusInformation"/>
	public interface IActivatableCache {
		/// <summary>
		/// Gets a status information object which provides details about the
		/// cache and its current assignment and usage in bytes
		/// and other properties.
		/// </summary>
		DataCacheManagerStatusInformation StatusInformation { get; }

		/// <summary>
		/// Gets or sets a boolean value that indicates whether the cache is
		/// currently active, that means cache queries are sent into the cache.
		/// </summary>
		bool IsCacheActive { get; set; }

		/// <summary>
		/// Clears the cache.
		/// </summary>
		void ClearCache();
	}

}
