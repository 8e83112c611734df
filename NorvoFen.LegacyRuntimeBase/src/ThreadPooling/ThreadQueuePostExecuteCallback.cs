namespace NorvoFen.LegacyRuntimeBase.ThreadPooling
{
	/// <summary>
	///	Defines method just after executed and deleted a work item from queue.
	/// </summary>
	/// <param name="state"></param>
	public delegate void ThreadQueuePostExecuteCallback(ThreadQueuePostExecuteCallbackParameters state);
}
