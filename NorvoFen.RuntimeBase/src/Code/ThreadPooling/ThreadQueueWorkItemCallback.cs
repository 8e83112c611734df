namespace NorvoFen.RuntimeBase.Code.ThreadPooling {
	/// <summary>
	/// Delegate for Thread interpretion
	/// </summary>
	/// <param name="state"></param>
	public delegate void ThreadQueueWorkItemCallback(ThreadQueueWorkItemCallbackParameters state);
}
