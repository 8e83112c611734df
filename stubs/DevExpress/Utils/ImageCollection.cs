// Stand-in for DevExpress.Utils.ImageCollection: a list of images, plus the image-list helpers that callers use.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;

namespace DevExpress.Utils
{
    public class ImageCollection : Component
    {
        public List<Image> Images { get; } = new List<Image>();
        public Size ImageSize { get; set; } = new Size(16, 16);

        public static bool IsImageListImageExists(object images, int index)
        {
            if (index < 0) return false;
            if (images is ImageList il) return index < il.Images.Count;
            if (images is ImageCollection ic) return index < ic.Images.Count;
            return false;
        }

        public static Image GetImageListImage(object images, int index)
        {
            if (!IsImageListImageExists(images, index)) return null;
            return images is ImageList il ? il.Images[index] : ((ImageCollection)images).Images[index];
        }

        public static Size GetImageListSize(object images)
            => images is ImageList il ? il.ImageSize : images is ImageCollection ic ? ic.ImageSize : Size.Empty;

        public static void DrawImageListImage(GraphicsCache cache, object images, int index, Rectangle bounds, ImageAttributes attributes)
        {
            var img = GetImageListImage(images, index);
            if (img == null) return;
            if (attributes == null) cache.Graphics.DrawImage(img, bounds);
            else cache.Graphics.DrawImage(img, bounds, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attributes);
        }

        public static void DrawImageListImage(GraphicsCache cache, object images, int index, Rectangle bounds, bool enabled)
            => DrawImageListImage(cache, images, index, bounds, null);
    }
}
