namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
	/// <summary>
	/// Retrieval flag for controlling the retrieval of released/unreleased page items
	/// </summary>
	public enum PageItemRetrieveReleaseMode
	{
		/// <summary>
		/// Only released page items
		/// </summary>
		OnlyReleased,
		/// <summary>
		/// Both released and unreleased page items
		/// </summary>
		ReleasedAndUnreleased
	}
}
