namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
	/// <summary>
	/// Supported page filter types
	/// </summary>
	public enum PageRetrieveFilterMode
	{
		/// <summary>
		/// No filtering, return all pages
		/// </summary>
		All,
		/// <summary>
		/// Pages marked &quot;menu invisible&quot; only
		/// </summary>
		MenuInvisible,
		/// <summary>
		/// Inactive pages only
		/// </summary>
		Inactive
	}
}
