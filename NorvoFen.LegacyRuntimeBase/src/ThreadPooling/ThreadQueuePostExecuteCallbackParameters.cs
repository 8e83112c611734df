namespace NorvoFen.LegacyRuntimeBase.ThreadPooling
{
	/// <summary>
	/// Passed to a <see cref="ThreadQueuePostExecuteCallback"/> after its work item ran.
	/// </summary>
	public class ThreadQueuePostExecuteCallbackParameters
	{
		public object Tag { get; set; }
	}
}
