namespace NorvoFen.LegacyRuntimeBase.Logging
{
	/// <summary>
	/// Defines behaviour of an progress log target - this is actually the logger window.
	/// </summary>
	public interface IProgressLogTarget
	{
		/// <summary>
		/// Gets the user object of this log target
		/// </summary>
		IProgressLogTargetUser User
		{
			get;
			// The target keeps this reference to ask the user object about process state.
			set;
		}

		/// <summary>
		/// Tells the user object to check asynchronous stop processing
		/// </summary>
		void CheckAsyncStopProcessing();

		/// <summary>
		/// Changes the status label in log window.
		/// </summary>
		/// <param name="text">The new status text.</param>
		void SetProgressText(string text);

		/// <summary>
		/// Sets the overall completion text, unlike SetProgressText, which sets the per-step status
		/// label.
		/// </summary>
		void SetCompleteProgressText(string text);
	}
}
