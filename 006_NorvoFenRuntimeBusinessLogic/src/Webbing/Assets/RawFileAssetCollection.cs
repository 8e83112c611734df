using System.Collections.Generic;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
    /// <summary>
    /// Collection of RawFileAsset objects.
    /// </summary>
    public class RawFileAssetCollection : List<RawFileAsset>
    {
    }
}
