namespace NorvoFen.ImageEditing.Core.ImageOperations
{
	/// <summary>
	/// suggested way of ordering stored image operations
	/// </summary>
	public enum SortSuggestion
	{
		/// <summary>
		/// order by date
		/// </summary>
		AllowDate = 0,

		/// <summary>
		/// order by operation type
		/// </summary>
		TypeOrder = 1,
	}
}
