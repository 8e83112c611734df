namespace Ralvenor.VoyagerLibrary.Data.Caching
{
	/// <summary>
	/// Whether a query reads from and stores into the data cache.
	/// </summary>
	public enum DataCacheUsage
	{
		Default = 0,
		UseCache = 1,
		BypassCache = 2
	}
}
