/*
 * Backpack info kinds: unknown, page, article, asset; asset is 5.
 */
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Misc
{
	public enum BackpackInfoType
	{
		Unknown = 0,

		Page = 1,
		Article = 2,
		
		Asset = 5
	}
}
