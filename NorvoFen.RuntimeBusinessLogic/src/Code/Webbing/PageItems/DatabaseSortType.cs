namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
	/// <summary>
	/// Database sorting types
	/// </summary>
	public enum DatabaseSortType
	{
		/// <summary>
		/// Ascending from first to last
		/// </summary>
		Ascending,
		/// <summary>
		/// Descending from last to first
		/// </summary>
		Descending,
		/// <summary>
		/// Manual sort order 
		/// </summary>
		Manually
	}
}
