namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
	/// <summary>
	/// Retrieval flag for retrieving active/inactive pages
	/// </summary>
	public enum PageRetrieveActiveMode
	{
		/// <summary>
		/// Both active and inactive pages
		/// </summary>
		ActiveAndInactive,
		/// <summary>
		/// Active pages only
		/// </summary>
		OnlyActive
	}
}
