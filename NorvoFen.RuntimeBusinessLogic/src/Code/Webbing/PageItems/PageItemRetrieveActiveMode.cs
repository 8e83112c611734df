namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
	/// <summary>
	/// Retrieval flag for retrieving active/inactive pageitems
	/// </summary>
	public enum PageItemRetrieveActiveMode
	{
		/// <summary>
		/// Both active and inactive PageItems
		/// </summary>
		ActiveAndInactive,
		/// <summary>
		/// Active PageItems only
		/// </summary>
		OnlyActive,
		/// <summary>
		/// Inactive PageItems only
		/// </summary>
		OnlyInactive
	}
}
