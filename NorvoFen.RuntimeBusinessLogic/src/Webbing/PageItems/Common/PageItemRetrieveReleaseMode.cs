namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common
{
	/// <summary>
	/// Distinguishes between which items (released, non-released) shall be retrieved.
	/// </summary>
	public enum PageItemRetrieveReleaseMode
	{
		/// <summary>
		/// Retrieve only released objects.
		/// </summary>
		OnlyReleased,

		/// <summary>
		/// Just retrieve all objects, released or unreleased.
		/// </summary>
		ReleasedAndUnreleased
	};
}
