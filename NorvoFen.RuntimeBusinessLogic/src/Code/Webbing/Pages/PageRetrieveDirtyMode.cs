namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
	/// <summary>
	/// Retrieval flag for controlling the retrieval of dirty pages
	/// </summary>
	public enum PageRetrieveDirtyMode
	{
		/// <summary>
		/// Only dirty pages
		/// </summary>
		OnlyDirty,
		/// <summary>
		/// Both dirty and clean pages
		/// </summary>
		DirtyAndClean
	}
}
