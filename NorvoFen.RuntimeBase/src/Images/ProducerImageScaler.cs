/*
 * Fits an image to a bounding box by scaling it to cover the box and then cutting out a centered
 * box-sized region as a new bitmap. Scaling goes through ZetaImagingScaler. Any intermediate
 * scaled image is disposed here, while the input image stays with the caller.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using NorvoFen.BaseImaging;

namespace NorvoFen.RuntimeBase.Images;

public static class ProducerImageScaler
{
	public static Image ScaleAndCropImageBoundingBox(Image image, int boundingBoxWidth, int boundingBoxHeight, bool canEnlarge, bool useEmbeddedColorManagement, ZetaImagingFuncUsageInformation information = null)
	{
		information = (information ?? ZetaImagingFuncUsageInformation.Default);
		Image scaledImage;
		// When a side is short and enlarging is allowed, only one factor is applied: a 100x50
		// image for a 200x200 box scales by 2 to 200x100, and the crop returns 200x100. Without
		// canEnlarge the image is cropped as it is.
		if (image.Width < boundingBoxWidth || image.Height < boundingBoxHeight)
		{
			if (canEnlarge)
			{
				if (image.Width < boundingBoxWidth)
				{
					decimal widthFactor = (decimal)boundingBoxWidth / image.Width;
					scaledImage = new ZetaImagingScaler().ScaleImage(image, Math.Min(boundingBoxWidth, (int)Math.Ceiling(image.Width * widthFactor)), (int)Math.Ceiling(image.Height * widthFactor), information, useEmbeddedColorManagement);
				}
				else
				{
					decimal heightFactor = (decimal)boundingBoxHeight / image.Height;
					scaledImage = new ZetaImagingScaler().ScaleImage(image, (int)Math.Ceiling(image.Width * heightFactor), Math.Min(boundingBoxHeight, (int)Math.Ceiling(image.Height * heightFactor)), information, useEmbeddedColorManagement);
				}
			}
			else
			{
				scaledImage = image;
			}
		}
		else
		{
			decimal widthFactor = (decimal)boundingBoxWidth / image.Width;
			decimal heightFactor = (decimal)boundingBoxHeight / image.Height;
			// The larger factor makes the scaled image cover the box. For 400x300 into 200x200 the
			// factors are 0.5 and 0.667, so the image becomes 267x200 and the crop starts at x =
			// (267 - 200) / 2 = 33.
			if (widthFactor > heightFactor)
			{
				int newWidth = Math.Min(boundingBoxWidth, (int)Math.Ceiling(image.Width * widthFactor));
				int newHeight = (int)Math.Ceiling(image.Height * widthFactor);
				scaledImage = new ZetaImagingScaler().ScaleImage(image, newWidth, newHeight, information, useEmbeddedColorManagement);
			}
			else
			{
				int newWidth = (int)Math.Ceiling(image.Width * heightFactor);
				int newHeight = Math.Min(boundingBoxHeight, (int)Math.Ceiling(image.Height * heightFactor));
				scaledImage = new ZetaImagingScaler().ScaleImage(image, newWidth, newHeight, information, useEmbeddedColorManagement);
			}
		}
		int x = (scaledImage.Width - boundingBoxWidth) / 2;
		int y = (scaledImage.Height - boundingBoxHeight) / 2;
		Rectangle rect = new Rectangle(Math.Max(0, x), Math.Max(0, y), Math.Min(scaledImage.Width, boundingBoxWidth), Math.Min(scaledImage.Height, boundingBoxHeight));
		// Clone needs a Bitmap, hence the cast, and the crop rectangle is clamped to the scaled
		// size.
		Bitmap result = ((Bitmap)scaledImage).Clone(rect, scaledImage.PixelFormat);
		if (!ReferenceEquals(scaledImage, image))
		{
			scaledImage.Dispose();
		}
		return result;
	}
}
