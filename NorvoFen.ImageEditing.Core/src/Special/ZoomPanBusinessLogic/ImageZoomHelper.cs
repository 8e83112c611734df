/*
 * Zooms images with high-quality bicubic resampling, optionally padding edges first so that
 * resampling at those edges reads mirrored pixels. CalculatBorderProtection flags the sides a crop
 * rectangle lies within 4 pixels of. ZoomImage turns those flags into a padded copy through
 * make9X9Image, scales only the original area of it and disposes the copy. ZoomAndCropAndSizeImage
 * chains that zoom with a crop of the requested rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using NorvoFen.BaseImaging;

namespace NorvoFen.ImageEditing.Core.Special.ZoomPanBusinessLogic
{
	internal static class ImageZoomHelper
	{
		/// <summary>
		/// Width in pixels of the mirrored padding added around each protected side before zooming.
		/// </summary>
		private const int kEEP_BY_EDGES_SIZE = 30;

		/// <summary>
		/// Example: for a 200x100 source and rectangle (2, 50, 198, 40), X 2 gives Left and Right
		/// 200 + 4 over width 200 gives Right, while Y 50 and Bottom 90 + 4 give nothing, so the
		/// result is Left | Right.
		/// </summary>
		public static ZoomBorderProtection CalculatBorderProtection(Rectangle sourceRectangle, Size sourceSize)
		{
			ZoomBorderProtection dir = ZoomBorderProtection.None;
			if (sourceRectangle.X <= 4)
			{
				dir |= ZoomBorderProtection.Left;
			}
			if (sourceRectangle.Y <= 4)
			{
				dir |= ZoomBorderProtection.Top;
			}
			if (sourceSize.Width < sourceRectangle.Right + 4)
			{
				dir |= ZoomBorderProtection.Right;
			}
			if (sourceSize.Height < sourceRectangle.Bottom + 4)
			{
				dir |= ZoomBorderProtection.Bottom;
			}
			return dir;
		}

		/// <summary>
		/// Builds a bitmap mirrorSize larger on every side and fills the band of each flagged side,
		/// and each corner next to a flagged side, with source pixels mirrored across that edge;
		/// unflagged bands stay transparent.
		/// </summary>
		private static Image make9X9Image(Image image, int mirrorSize, ZoomBorderProtection borderProtection)
		{
			Bitmap res = new Bitmap(image.Width + (2 * mirrorSize), image.Height + (2 * mirrorSize));
			try
			{
				if (image.HorizontalResolution > 0) // new bitmaps under Mono report 0 dpi, which SetResolution refuses
					res.SetResolution(image.HorizontalResolution, image.VerticalResolution);
				using (Graphics graphic1 = Graphics.FromImage(res))
				using (Bitmap image1 = new Bitmap(image))
				{
					Rectangle rectangle = new Rectangle(0, 0, image1.Width, image1.Height);
					if (image.HorizontalResolution > 0) // new bitmaps under Mono report 0 dpi, which SetResolution refuses
						image1.SetResolution(image.HorizontalResolution, image.VerticalResolution);
					// Each step flips the working copy, draws one band from the flipped pixels and
					// flips back, so later steps start from the original orientation; a 180 degree
					// turn mirrors a corner across both edges, a single-axis flip mirrors a strip.
					if (borderProtection.HasFlag(ZoomBorderProtection.Left) || borderProtection.HasFlag(ZoomBorderProtection.Top))
					{
						image1.RotateFlip(RotateFlipType.Rotate180FlipNone);
						graphic1.DrawImage(image1, new Rectangle(0, 0, mirrorSize, mirrorSize), new Rectangle(image1.Width - mirrorSize, image1.Height - mirrorSize, mirrorSize, mirrorSize), GraphicsUnit.Pixel);
						image1.RotateFlip(RotateFlipType.Rotate180FlipNone);
					}
					if (borderProtection.HasFlag(ZoomBorderProtection.Top))
					{
						image1.RotateFlip(RotateFlipType.RotateNoneFlipY);
						graphic1.DrawImage(image1, new Rectangle(mirrorSize, 0, image1.Width, mirrorSize), new Rectangle(0, image1.Height - mirrorSize, image1.Width, mirrorSize), GraphicsUnit.Pixel);
						image1.RotateFlip(RotateFlipType.RotateNoneFlipY);
					}
					if (borderProtection.HasFlag(ZoomBorderProtection.Right) || borderProtection.HasFlag(ZoomBorderProtection.Top))
					{
						image1.RotateFlip(RotateFlipType.Rotate180FlipNone);
						graphic1.DrawImage(image1, new Rectangle(image1.Width + mirrorSize, 0, mirrorSize, mirrorSize), new Rectangle(0, image1.Height - mirrorSize, mirrorSize, mirrorSize), GraphicsUnit.Pixel);
						image1.RotateFlip(RotateFlipType.Rotate180FlipNone);
					}
					if (borderProtection.HasFlag(ZoomBorderProtection.Left))
					{
						image1.RotateFlip(RotateFlipType.RotateNoneFlipX);
						graphic1.DrawImage(image1, new Rectangle(0, mirrorSize, mirrorSize, image1.Height), new Rectangle(image1.Width - mirrorSize, 0, mirrorSize, image1.Height), GraphicsUnit.Pixel);
						image1.RotateFlip(RotateFlipType.RotateNoneFlipX);
					}
					// The centre is drawn from the untouched source at offset mirrorSize, which is
					// where ZoomImage later samples from.
					graphic1.DrawImage(image, new Rectangle(mirrorSize, mirrorSize, image1.Width, image1.Height), rectangle, GraphicsUnit.Pixel);
					if (borderProtection.HasFlag(ZoomBorderProtection.Right))
					{
						image1.RotateFlip(RotateFlipType.RotateNoneFlipX);
						graphic1.DrawImage(image1, new Rectangle(image1.Width + mirrorSize, mirrorSize, mirrorSize, image1.Height), new Rectangle(0, 0, mirrorSize, image1.Height), GraphicsUnit.Pixel);
						image1.RotateFlip(RotateFlipType.RotateNoneFlipX);
					}
					if (borderProtection.HasFlag(ZoomBorderProtection.Left) || borderProtection.HasFlag(ZoomBorderProtection.Bottom))
					{
						image1.RotateFlip(RotateFlipType.Rotate180FlipNone);
						graphic1.DrawImage(image1, new Rectangle(0, image1.Height + mirrorSize, mirrorSize, mirrorSize), new Rectangle(image1.Width - mirrorSize, 0, mirrorSize, mirrorSize), GraphicsUnit.Pixel);
						image1.RotateFlip(RotateFlipType.Rotate180FlipNone);
					}
					if (borderProtection.HasFlag(ZoomBorderProtection.Bottom))
					{
						image1.RotateFlip(RotateFlipType.RotateNoneFlipY);
						graphic1.DrawImage(image1, new Rectangle(mirrorSize, image1.Height + mirrorSize, image1.Width, mirrorSize), new Rectangle(0, 0, image1.Width, mirrorSize), GraphicsUnit.Pixel);
						image1.RotateFlip(RotateFlipType.RotateNoneFlipY);
					}
					if (borderProtection.HasFlag(ZoomBorderProtection.Right) || borderProtection.HasFlag(ZoomBorderProtection.Bottom))
					{
						image1.RotateFlip(RotateFlipType.Rotate180FlipNone);
						graphic1.DrawImage(image1, new Rectangle(image1.Width + mirrorSize, image1.Height + mirrorSize, mirrorSize, mirrorSize), new Rectangle(0, 0, mirrorSize, mirrorSize), GraphicsUnit.Pixel);
						image1.RotateFlip(RotateFlipType.Rotate180FlipNone);
					}
				}
			}
			catch (Exception)
			{
				// On failure the half-built bitmap is disposed before rethrowing, so the caller
				// never receives it.
				res.Dispose();
				throw;
			}
			return res;
		}

		/// <summary>
		/// The imaging scaler's zoom-and-crop: zooms the whole image, then cuts cropRectangle (in
		/// zoomed coordinates) out at its own size. Parts of the rectangle outside the zoomed image
		/// stay transparent.
		/// </summary>
		public static Image ZoomAndCropAndSizeImage(this ZetaImagingScaler scaler, Image image, float zoomFactor, ZoomBorderProtection borderProtection, Rectangle cropRectangle, ZetaImagingFuncUsageInformation information, bool useEmbeddedColorManagement)
		{
			// The crop size also serves as the rounding target for the zoom, and the zoomed
			// intermediate is disposed once the crop returns.
			using (Image zoomed = ZoomImage(image, zoomFactor, borderProtection, cropRectangle.Size))
			{
				return ImageCropHelper.CropImageAndSize(zoomed, cropRectangle, cropRectangle.Size);
			}
		}

		public static Image ZoomImage(Image image, float zoomFactor, ZoomBorderProtection borderProtection, Size idealSizeForRounding)
		{
			Image imageKeepByEdges = borderProtection == ZoomBorderProtection.None ? image : make9X9Image(image, kEEP_BY_EDGES_SIZE, borderProtection);
			try
			{
				// The zoomed size is truncated and kept at least 1, then RoundTolerant raises a
				// dimension exactly one short of the ideal: width 333 at zoom 1.5 gives 499.5,
				// truncated to 499, and an ideal of 500 makes it 500.
				Size newSize = new Size((int)Math.Max(1, (image.Width * zoomFactor)), (int)Math.Max(1, (image.Height * zoomFactor))).RoundTolerant(idealSizeForRounding);
				Rectangle destSize = new Rectangle(0, 0, newSize.Width, newSize.Height);
				Bitmap imageOut = new Bitmap(destSize.Width, destSize.Height);
				if (image.HorizontalResolution > 0) // new bitmaps under Mono report 0 dpi, which SetResolution refuses
					imageOut.SetResolution(image.HorizontalResolution, image.VerticalResolution);
				using (Graphics grfx = Graphics.FromImage(imageOut))
				{
					grfx.CompositingQuality = CompositingQuality.HighQuality;
					grfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
					grfx.SmoothingMode = SmoothingMode.HighQuality;
					grfx.PixelOffsetMode = PixelOffsetMode.HighQuality;
					// The source rectangle starts at the padding offset and covers only the
					// original image, so no padding appears in the output, while the mirrored
					// bands lie right outside it for the interpolation at the edges.
					grfx.DrawImage(imageKeepByEdges, new RectangleF(0, 0, destSize.Width, destSize.Height), new RectangleF(borderProtection == ZoomBorderProtection.None ? 0 : kEEP_BY_EDGES_SIZE, borderProtection == ZoomBorderProtection.None ? 0 : kEEP_BY_EDGES_SIZE, image.Width, image.Height), GraphicsUnit.Pixel);
					return imageOut;
				}
			}
			finally
			{
				// The padded copy is disposed only when it was made here; the caller's image is
				// never disposed.
				if (borderProtection != ZoomBorderProtection.None)
				{
					imageKeepByEdges.Dispose();
				}
			}
		}
	}
}
