namespace NorvoFen.LegacyRuntimeBase.ThreadPooling
{
	/// <summary>
	/// Passed to a <see cref="ThreadQueueWorkItemCallback"/>; callers derive from it to hand their
	/// own values to the work item.
	/// </summary>
	public class ThreadQueueWorkItemCallbackParameters
	{
		internal ThreadPoolManager ThreadPoolManager { get; set; }

		public object Tag { get; set; }

		/// <summary>
		/// True once the manager that runs the work item is finishing.
		/// </summary>
		public bool WantCancel
		{
			get { return ThreadPoolManager != null && ThreadPoolManager.WantShutDown; }
		}
	}
}
