using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
	{
	/// <summary>
	/// WebFileAsset collection.
	/// </summary>
	public class WebFileAssetCollection : List<WebFileAsset>
		{
		}
	}
