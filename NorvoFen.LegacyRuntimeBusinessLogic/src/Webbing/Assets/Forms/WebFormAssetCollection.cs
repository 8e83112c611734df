/*
 * Plain list type for holding WebFormAsset instances.
 */
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms
{
    public class WebFormAssetCollection : List<WebFormAsset>
    {
    }
}
