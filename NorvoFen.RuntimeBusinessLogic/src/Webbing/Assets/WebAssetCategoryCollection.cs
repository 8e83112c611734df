/*
 * Plain list of asset categories with no members of its own.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets;

using System.Collections.Generic;

public class WebAssetCategoryCollection : List<WebAssetCategory>
{
}
