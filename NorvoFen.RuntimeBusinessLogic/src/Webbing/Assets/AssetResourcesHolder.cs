/*
 * Exposes images from the assets resource class as static properties.
 */
using System.Drawing;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
    static internal class AssetResourcesHolder
    {
        #region Wrapper for Assets\Resources.resx

        private static Image _i1;

        /// <summary>
        /// Public Access to the embedded resource
        /// </summary>
        public static Image DefaultWidgetStyleImage
        {
            // Caches the first value read in _i1; the two properties below read AssetResources
            // again on each access.
            get { return _i1 ?? (_i1 = AssetResources.Img_DefaultWidgetStyle); }
        }

        public static Image ImgFormBlue32 => AssetResources.Img_FormBlue32;

        public static Image ImgFormBlue16 => AssetResources.Img_FormBlue16;

        #endregion
    }
}
