using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using NorvoFen.BaseImaging;

namespace NorvoFen.RuntimeBase.Images;

public static class ProducerImageScaler
{
	/// <summary>
	/// Scales so the image covers the box, then crops the centre to the box size. Example: 400x300
	/// into 200x200 uses factor 2/3, scales to 267x200 and crops from x 33. The caller owns the
	/// result, and the input is never disposed.
	/// </summary>
	public static Image ScaleAndCropImageBoundingBox(Image image, int boundingBoxWidth, int boundingBoxHeight, bool canEnlarge, bool useEmbeddedColorManagement, ZetaImagingFuncUsageInformation information = null)
	{
		information = (information ?? ZetaImagingFuncUsageInformation.Default);
		Image image2;
		// Enlarging uses only the width factor when the width falls short, so 100x50 into 200x200
		// becomes 200x100 and stays 100 high. Without canEnlarge the image is only cropped.
		if (image.Width < boundingBoxWidth || image.Height < boundingBoxHeight)
		{
			if (canEnlarge)
			{
				if (image.Width < boundingBoxWidth)
				{
					decimal num = (decimal)boundingBoxWidth / image.Width;
					image2 = new ZetaImagingScaler().ScaleImage(image, Math.Min(boundingBoxWidth, (int)Math.Ceiling(image.Width * num)), (int)Math.Ceiling(image.Height * num), information, useEmbeddedColorManagement);
				}
				else
				{
					decimal num2 = (decimal)boundingBoxHeight / image.Height;
					image2 = new ZetaImagingScaler().ScaleImage(image, (int)Math.Ceiling(image.Width * num2), Math.Min(boundingBoxHeight, (int)Math.Ceiling(image.Height * num2)), information, useEmbeddedColorManagement);
				}
			}
			else
			{
				image2 = image;
			}
		}
		else
		{
			decimal num3 = (decimal)boundingBoxWidth / image.Width;
			decimal num4 = (decimal)boundingBoxHeight / image.Height;
			if (num3 > num4)
			{
				// Math.Min absorbs ceiling overshoot from decimal rounding.
				int newWidth2 = Math.Min(boundingBoxWidth, (int)Math.Ceiling(image.Width * num3));
				int newHeight2 = (int)Math.Ceiling(image.Height * num3);
				image2 = new ZetaImagingScaler().ScaleImage(image, newWidth2, newHeight2, information, useEmbeddedColorManagement);
			}
			else
			{
				int newWidth3 = (int)Math.Ceiling(image.Width * num4);
				int newHeight3 = Math.Min(boundingBoxHeight, (int)Math.Ceiling(image.Height * num4));
				image2 = new ZetaImagingScaler().ScaleImage(image, newWidth3, newHeight3, information, useEmbeddedColorManagement);
			}
		}
		int x = (image2.Width - boundingBoxWidth) / 2;
		int y = (image2.Height - boundingBoxHeight) / 2;
		Rectangle rect = new Rectangle(Math.Max(0, x), Math.Max(0, y), Math.Min(image2.Width, boundingBoxWidth), Math.Min(image2.Height, boundingBoxHeight));
		Bitmap result = ((Bitmap)image2).Clone(rect, image2.PixelFormat);
		if (!ReferenceEquals(image2, image))
		{
			image2.Dispose();
		}
		return result;
	}
}
