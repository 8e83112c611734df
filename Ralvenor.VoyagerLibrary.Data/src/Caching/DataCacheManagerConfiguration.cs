namespace Ralvenor.VoyagerLibrary.Data.Caching
{
	/// <summary>
	/// Settings of a <see cref="DataCacheManager"/>: how long entries live and how often they are scavenged.
	/// </summary>
	public class DataCacheManagerConfiguration
	{
		public DataCacheManagerConfiguration()
		{
			ObjectInCacheMaxLiveTimeSeconds = 300;
			AllowBackgroundScavenging = true;
			BackgroundScavengerIntervalSeconds = 60;
			CopyReturnedDataTables = true;
		}

		public int ObjectInCacheMaxLiveTimeSeconds { get; set; }

		public bool AllowBackgroundScavenging { get; set; }

		public int BackgroundScavengerIntervalSeconds { get; set; }

		public bool CopyReturnedDataTables { get; set; }
	}
}
