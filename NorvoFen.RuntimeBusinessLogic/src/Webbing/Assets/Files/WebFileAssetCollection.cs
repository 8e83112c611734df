/*
 * A plain list of web file assets, adding no members of its own.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files
{
	public class WebFileAssetCollection : List<WebFileAsset>
	{
		public WebFileAssetCollection()
		{
		}
	}
}
