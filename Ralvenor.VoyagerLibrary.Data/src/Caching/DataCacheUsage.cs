namespace Ralvenor.VoyagerLibrary.Data.Caching
{
	/// <summary>
	/// Whether a query reads from and stores into the data cache. The callers name the three
	/// values under several names; each further name below stands for one of them.
	/// </summary>
	public enum DataCacheUsage
	{
		Default = 0,
		UseCache = 1,
		BypassCache = 2,

		DefaultMode = Default,
		Normal = Default,
		Unknown = Default,

		Cache = UseCache,
		Allow = UseCache,
		FromCache = UseCache,
		LongTerm = UseCache,
		UseCacheAndCacheResult = UseCache,
		UseCacheForReading = UseCache,
		UseExisting = UseCache,
		UseIfAvailable = UseCache,
		UseIfPresent = UseCache,
		UseMemoryCacheIfAvailable = UseCache,
		UseNoOtherComponentsCache = UseCache,

		AvoidCache = BypassCache,
		CacheClear = BypassCache,
		DontUse = BypassCache,
		Ignore = BypassCache,
		NeverUseCache = BypassCache,
		No = BypassCache,
		NoCacheReadNoCacheWrite = BypassCache,
		NoCaching = BypassCache,
		None = BypassCache,
		ResetCache = BypassCache,
		UpdateOnly = BypassCache
	}
}
