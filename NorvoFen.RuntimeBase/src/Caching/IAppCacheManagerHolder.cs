using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBase.Caching;

/// <summary>
/// Holds the application-wide cache manager and the SQL result cache beside it.
/// </summary>
public interface IAppCacheManagerHolder
{
    AppCacheManager AppCacheManager { get; }

    DataCacheManager SqlCacheManager { get; }

    /// <summary>
    /// When false, callers skip the application cache and read the data again.
    /// </summary>
    bool UseApplicationLevelCaching { get; }
}
