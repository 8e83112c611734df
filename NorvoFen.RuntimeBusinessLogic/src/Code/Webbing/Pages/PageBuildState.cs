namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
	/// <summary>
	/// Set a page build state, this is used when saving to mark changed pages for publishing, 1 for changed pages, 0 default (already built) for builded pages.
	/// </summary>
	public enum PageBuildState:int
	{
		/// <summary>
		/// Built is zero, so an unset or default value counts as built.
		/// </summary>
		Changed=1,
		Built=0,

	}
}
