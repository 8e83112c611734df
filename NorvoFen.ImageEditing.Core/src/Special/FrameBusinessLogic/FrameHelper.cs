/*
 * Sets the alpha channel of an image from a mask image, after scaling the mask to the target size.
 * ChangeAlpha builds the scaled mask, hands it with the target to CropImageOperation's channel
 * transfer, and disposes the temporary mask afterwards.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using NorvoFen.ImageEditing.Core.ImageOperations;

namespace NorvoFen.ImageEditing.Core.Special.FrameBusinessLogic
{
	internal static class FrameHelper
	{
		#region alpha image operations

		/// <summary />
		public static void ChangeAlpha(Image imageToModify, Image alphaImage, int marginLeft, int marginTop, int marginRight, int marginBottom, bool invers)
		{
			using (Image alphaScaled = alphaScaleImage(alphaImage, imageToModify.Size, marginLeft, marginTop, marginRight, marginBottom))
			{
				alphaOverlayImage(imageToModify, alphaScaled, invers);
			}
		}

		/// <summary />
		private static void alphaOverlayImage(Image imageToModify, Image alphaImage, bool invers)
		{
			if (invers)
			{
				// Both images are cast to Bitmap, so imageToModify must be a Bitmap; invers
				// selects the Invers variant of the transfer.
				CropImageOperation.TransferOneARgbChannelFromOneBitmapToAnotherInvers((Bitmap)alphaImage, (Bitmap)imageToModify, CropImageOperation.ChannelARgb.Alpha, CropImageOperation.ChannelARgb.Alpha);
				return;
			}
			CropImageOperation.TransferOneARgbChannelFromOneBitmapToAnother((Bitmap)alphaImage, (Bitmap)imageToModify, CropImageOperation.ChannelARgb.Alpha, CropImageOperation.ChannelARgb.Alpha);
		}

		/// <summary />
		private static Image alphaScaleImage(Image alphaImage, Size size, int marginLeft, int marginTop, int marginRight, int marginBottom)
		{
			// A mask that already has the right size is cloned rather than reused, because
			// ChangeAlpha disposes whatever this returns.
			if (alphaImage.Size == size)
			{
				return (Image)alphaImage.Clone();
			}
			Bitmap output = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(output))
			{
				// Nine-part scaling keeps the mask's margin bands at their pixel size and
				// stretches only the rest, onto a new 32-bit ARGB bitmap.
				ScaledImageDrawHelper.DrawImage(
					g,
					alphaImage,
					new Padding
					{
						Bottom = marginBottom,
						Left = marginLeft,
						Right = marginRight,
						Top = marginTop
					},
					new Rectangle(0, 0, size.Width + 1, size.Height + 1));
				return output;
			}
		}

		#endregion alpha image operations
	}
}
