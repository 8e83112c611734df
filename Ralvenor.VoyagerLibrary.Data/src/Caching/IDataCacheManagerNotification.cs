using System;

namespace Ralvenor.VoyagerLibrary.Data.Caching
{
	/// <summary>
	/// Is told by a <see cref="DataCacheManager"/> when cached data was dropped or scavenged.
	/// </summary>
	public interface IDataCacheManagerNotification
	{
		void OnInvalidatedData(object sender, InvalidatedDataEventArgs args);

		void OnScavenged(object sender, EventArgs args);
	}
}
