using System.Collections.Generic;

namespace Ralvenor.VoyagerLibrary.Data.Caching
{
	/// <summary>
	/// What an invalidation dropped and who is to be told; <see cref="Notify"/> tells them outside the cache's lock.
	/// </summary>
	public class DataCacheManagerInvalidateResult
	{
		private readonly IDataCacheManagerNotification[] _notifications;

		public DataCacheManagerInvalidateResult(IDataCacheManagerNotification[] notifications, IList<string> relatedObjectNames)
		{
			_notifications = notifications;
			RelatedObjectNames = relatedObjectNames;
		}

		public IList<string> RelatedObjectNames { get; private set; }

		public void Notify(object sender)
		{
			if (_notifications == null)
				return;

			var args = new InvalidatedDataEventArgs(RelatedObjectNames);
			foreach (var notification in _notifications)
				notification.OnInvalidatedData(sender, args);
		}
	}
}
