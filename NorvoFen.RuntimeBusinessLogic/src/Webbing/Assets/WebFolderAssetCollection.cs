using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
	/// <summary>
	/// Enthält eine Sammlung von Ordner-Assets.
	/// </summary>
	public class WebFolderAssetCollection : List<WebFolderAsset>
	{
	}
}
