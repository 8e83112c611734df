using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
    /// <summary>
    /// Collection of RawFileAsset objects.
    /// </summary>
    public class RawFileAssetCollection : List<RawFileAsset>
    {
    }
}
