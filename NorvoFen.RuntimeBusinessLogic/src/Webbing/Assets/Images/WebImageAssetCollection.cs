/*
 * A list of WebImageAsset items that adds nothing to List<T> beyond its empty, copying and
 * capacity constructors.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
	public class WebImageAssetCollection : List<WebImageAsset>
	{
		public WebImageAssetCollection()
		{
		}

		public WebImageAssetCollection(IEnumerable<WebImageAsset> collection)
			: base(collection)
		{
		}

		public WebImageAssetCollection(int capacity)
			: base(capacity)
		{
		}
	}
}
