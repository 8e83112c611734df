namespace NorvoFen.LegacyRuntimeBase.ThreadPooling
{
	/// <summary>
	/// Signals <see cref="P:ThreadQueue{TQueueState}.WantCancelThreadQueueWorkItem"/>.
	/// </summary>
	/// <returns>Return true if processing must be stopped.</returns>
	public delegate bool WantCancelThreadQueueWorkItemAction();
}
