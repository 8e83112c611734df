/*
 * Gives access to two cache managers: an in-memory one and one for SQL data.
 */
using Ralvenor.VoyagerLibrary.Common.InMemoryCaching;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBase.Caching;

public interface ICachingEnvironment
{
    MemCacheManager MemCacheManager
    {
        get;
    }

    DataCacheManager SqlCacheManager
    {
        get;
    }
}
