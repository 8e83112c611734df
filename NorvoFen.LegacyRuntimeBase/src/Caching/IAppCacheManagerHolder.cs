using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.LegacyRuntimeBase.Caching
{
	/// <summary>
	/// Defines an interface that provides access to an application cache manager
	/// </summary>
	public interface IAppCacheManagerHolder
	{
		/// <summary>
		/// Gets the app cache manager.
		/// </summary>
		AppCacheManager AppCacheManager
		{
			// The application-wide cache, kept apart from the SQL result cache below.
			get;
		}

		/// <summary>
		/// Gets the SQL cache manager.
		/// </summary>
		DataCacheManager SqlCacheManager
		{
			// Cache for SQL query results, managed separately from the application cache.
			get;
		}

		/// <summary>
		/// Gets a value indicating whether [use application level caching].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [use application level caching]; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		///		When developing components this property can be useful
		///		to disable application level caching by hand. This
		///		is normally only required when working with non-local
		///		databases and developing user interface part.
		///	</remarks>
		bool UseApplicationLevelCaching
		{
			// When false, callers should skip the application cache and read the data again.
			get;
		}
	}
}
