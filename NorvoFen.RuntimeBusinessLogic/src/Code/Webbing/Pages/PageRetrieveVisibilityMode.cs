namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
	/// <summary>
	/// Retrieval flag for controlling pages visibility
	/// </summary>
	public enum PageRetrieveVisibilityMode
	{
		/// <summary>
		/// Only visible pages
		/// </summary>
		OnlyVisible,
		/// <summary>
		/// Both visible and invisible pages
		/// </summary>
		VisibleAndInvisible
	}
}
