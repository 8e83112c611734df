/*
 * A named list of asset categories, as the asset manager returns them.
 */
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets
{
	public class WebAssetCategoryCollection : List<WebAssetCategory>
	{}
}
