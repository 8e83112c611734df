using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBase.Properties;

namespace NorvoFen.RuntimeBase.Code.Caching {
	/// <summary>
	/// Gives information about how the backend database is accessed.
	/// </summary>
	public enum BackendAccessMode {
		/// <summary>
		/// Direct access to the backend database.
		/// </summary>
		[LocalizableDescription("Str_Description_DirectDatabase", typeof(Resources))]
		DirectDatabase,

		/// <summary>
		/// Cached access to the backend database.
		/// </summary>
		/// <remarks>
		/// Used to implement the content delivery API of Producer with low
		/// database activity.
		/// </remarks>
		/// <seealso cref="IActivatableCache"/>
		/// <seealso cref="CachingDataBase"/>
		/// <seealso cref="DataCacheManager"/>
		/// <seealso cref="InMemoryOnlyDataCacheProvider"/>
		/// <seealso cref="CenteralizedDataCacheManager"/>
		/// <seealso cref="MruDictionaryCache{TKey,TValue}"/>
		/// <seealso cref="DataCacheManagerStatusInformation"/>
		[LocalizableDescription("Str_Description_Cached", typeof(Resources))]
		Cached
	}
}
