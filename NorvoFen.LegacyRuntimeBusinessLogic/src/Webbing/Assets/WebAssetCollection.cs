/*
 * A named list of assets with no behavior beyond List.
 */
using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets
{
	public class WebAssetCollection : List<WebAsset>
	{}
}
