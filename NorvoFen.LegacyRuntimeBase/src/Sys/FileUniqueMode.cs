namespace NorvoFen.LegacyRuntimeBase.Sys
{
	/// <summary>
	///	Describes the id generation mode.
	/// </summary>
	public enum FileUniqueMode
	{
		/// <summary>
		///	Database file copies for example
		/// </summary>
		RealLookup = 0,
		/// <summary>
		///	Files in www for example
		/// </summary>
		JustUnique = 1
	}
}
