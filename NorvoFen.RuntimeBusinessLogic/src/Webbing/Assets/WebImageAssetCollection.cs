using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
	/// <summary>
	/// A collectino of <see cref="WebImageAsset"/>.
	/// </summary>
	public class WebImageAssetCollection : List<WebImageAsset>
	{
	}
}
