using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images
{
    /// <summary>
    ///   Holds a collection of WebImageAssets
    /// </summary>
    public class WebImageAssetCollection : List<WebImageAsset>
    {
    }
}
