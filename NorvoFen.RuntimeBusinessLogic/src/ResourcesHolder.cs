/*
 * Caches six images from the generated resource class in static fields. Each property loads its
 * image on first access and returns the same instance on later reads. The getters use the
 * null-coalescing pattern with no lock.
 */
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic
{
    using System.Drawing;

    #region internal class ResourcesHolder
    internal static class ResourcesHolder
    {
        #region private static  Image _i1;
        /// <summary>
        /// These backing caches are null until the matching property is first read. _i1 to _i6 map,
        /// in order, to the six properties below.
        /// </summary>
        private static Image _i1;
        #endregion
        #region private static  Image _i2;
        private static Image _i2;
        #endregion
        #region private static  Image _i3;
        private static Image _i3;
        #endregion
        #region private static  Image _i4;
        private static Image _i4;
        #endregion
        #region private static  Image _i5;
        private static Image _i5;
        #endregion
        #region private static  Image _i6;
        private static Image _i6;
        #endregion

        #region public static Image LargeStyleArticleImage
        public static Image LargeStyleArticleImage
        {
            // If the resource accessor returns null, the field stays null, so the next read asks
            // the resource class again instead of caching the null.
            get { return _i1 ?? (_i1 = Resources.Img_LargeStyleArticle); }
        }
        #endregion
        #region public static Image SmallStyleArticleImage
        public static Image SmallStyleArticleImage
        {
            get { return _i2 ?? (_i2 = Resources.Img_SmallStyleArticle); }
        }
        #endregion
        #region public static Image SmallErrorImage
        public static Image SmallErrorImage
        {
            get { return _i3 ?? (_i3 = Resources.small_error); }
        }
        #endregion
        #region public static Image SmallOkImage
        public static Image SmallOkImage
        {
            get { return _i4 ?? (_i4 = Resources.small_ok); }
        }
        #endregion
        #region public static Image ShopImageNone
        public static Image ShopImageNone
        {
            get { return _i5 ?? (_i5 = Resources.image_placeholder_grey); }
        }
        #endregion
        #region public static Image ItemTemplateImage
        public static Image ItemTemplateImage
        {
            get { return _i6 ?? (_i6 = Resources.Img_ItemTemplate); }
        }
        #endregion
    }
    #endregion
}
