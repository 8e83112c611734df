/*
 * A named list of RawImageAsset objects that adds no members of its own.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
    public class RawImageAssetCollection : List<RawImageAsset>
    {
    }
}
