/*
 * Loads four images from the project resources on first access. Each is cached in a static field,
 * so later calls return the same Image instance.
 */
using System.Drawing;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic {
    internal static class ResourcesHolder {
        private static Image _i1;
        private static Image _i2;
        private static Image _i3;
        private static Image _i4;

        public static Image Img_LargeStyleArticle {
            get { return _i1 ?? (_i1 = Resources.Img_LargeStyleArticle); }
        }

        public static Image Img_SmallStyleArticle {
            get { return _i2 ?? (_i2 = Resources.Img_SmallStyleArticle); }
        }

        public static Image small_error {
            get { return _i3 ?? (_i3 = Resources.small_error); }
        }

        public static Image small_ok {
            get { return _i4 ?? (_i4 = Resources.small_ok); }
        }
    }
}
