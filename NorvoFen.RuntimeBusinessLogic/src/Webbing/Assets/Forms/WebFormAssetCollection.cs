/*
 * A plain list of web form assets, adding no members of its own.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms
{
	public class WebFormAssetCollection : List<WebFormAsset>
	{
		public WebFormAssetCollection()
		{
		}
	}
}
