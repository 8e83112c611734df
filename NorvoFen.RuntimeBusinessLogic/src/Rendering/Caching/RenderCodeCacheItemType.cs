/*
 * Kinds of render cache item: Undefined is -1, the others 101 to 103.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.Caching
{
	#region Enum RenderCodeCacheItemType

	public enum RenderCodeCacheItemType
	{
		Undefined = -1,
		PageItem = 101,
		AreaGrid = 102,
		MenuGrid = 103
	}

	#endregion
}
