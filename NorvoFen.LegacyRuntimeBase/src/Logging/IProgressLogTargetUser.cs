namespace NorvoFen.LegacyRuntimeBase.Logging
{
	/// <summary>
	/// Describes the "user" of a logger window - useful to get  process status informations
	/// </summary>
	public interface IProgressLogTargetUser
	{
		#region PROPERTIES

		/// <summary>
		/// Determines if we want to keep the output window open for debugging after process has completed
		/// </summary>
		bool KeepOutputWindowOpenAtEnd
		{
			// When true, the log window should stay open after the process ends instead of
			// closing.
			get;
		}

		#endregion PROPERTIES
	}
}
