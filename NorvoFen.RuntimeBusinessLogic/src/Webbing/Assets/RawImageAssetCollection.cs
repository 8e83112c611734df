/*
 * A list of RawImageAsset objects; the only constructor just calls the base List constructor.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
  public class RawImageAssetCollection : List<RawImageAsset>
  {
    #region CTOR

    public RawImageAssetCollection()
      : base()
    {
    }

    #endregion
  }
}
