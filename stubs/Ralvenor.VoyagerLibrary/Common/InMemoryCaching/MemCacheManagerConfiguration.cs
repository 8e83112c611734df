// Stand-in for the maker's Ralvenor.VoyagerLibrary: the settings of a MemCacheManager (the defaults are all that callers use).
namespace Ralvenor.VoyagerLibrary.Common.InMemoryCaching
{
    public class MemCacheManagerConfiguration
    {
    }
}
