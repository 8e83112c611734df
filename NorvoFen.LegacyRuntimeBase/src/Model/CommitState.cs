namespace NorvoFen.LegacyRuntimeBase.Model
{
	/// <summary>
	/// This enum tells actual value state if a database row
	/// has been modified or not.
	/// </summary>
	///	<remarks>States must not be altered!</remarks>
	public enum CommitState
	{
		/// <summary>
		/// This entry has been unmodified.
		/// </summary>
		Unmodified = 0,
		/// <summary>
		///	This entry has been modified.
		/// </summary>
		Modified = 1
	}
}
