namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
	/// <summary>
	/// Defines the PageItem's meta info during the publishing process
	/// </summary>
	public enum PageItemMetaInfo
	{
		/// <summary>
		/// Unknown or not set
		/// </summary>
		Unknown,
		/// <summary>
		/// SiteMap
		/// </summary>
		SiteMap=2,
		/// <summary>
		/// In contents table
		/// </summary>
		Toc,
		/// <summary>
		/// Form
		/// </summary>
		Form,
		/// <summary>
		/// Overview
		/// </summary>
		Overview=6
	}
}
