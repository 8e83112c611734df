namespace NorvoFen.LegacyRuntimeBase.ThreadPooling
{
	/// <summary>
	///	A delegate that executes one work item.
	/// </summary>
	/// <remarks>
	///		Be sure to add your work items first to the queue and THEN set
	///		property <see cref="P:ThreadQueue{TQueueState}.AvailableItemsOrStop"/>.
	/// </remarks>
	/// <param name="state">Delegate state passing state.</param>
	public delegate void ThreadQueueWorkItemCallback(ThreadQueueWorkItemCallbackParameters state);
}
