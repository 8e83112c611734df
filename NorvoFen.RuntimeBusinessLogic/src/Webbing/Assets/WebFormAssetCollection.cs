using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
    /// <summary>
    /// Allows the storing of a set of <see cref="WebFormAsset"/>s.
    /// </summary>
    /// <remarks>Add any type safe operations as you need.</remarks>
    public class WebFormAssetCollection : List<WebFormAsset>
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="WebFormAssetCollection"/> class.
        /// </summary>
        public WebFormAssetCollection()
            : base()
        {
        }
    }
}
