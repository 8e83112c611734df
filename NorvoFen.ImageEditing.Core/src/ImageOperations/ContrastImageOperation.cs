/*
 * Adjusts contrast by scaling the red, green and blue channels through a GDI+ color matrix, and
 * records the chosen percentage with the store controller so it can be replayed. SetContrast uses
 * the base class's CheckStore and WantApply to decide whether to record, apply, or both. Replay
 * reads the stored percentage back and applies it without recording. Both paths draw into a new
 * bitmap rather than changing the input image.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using NorvoFen.ImageEditing.Core.Store;

namespace NorvoFen.ImageEditing.Core.ImageOperations
{
	/// <summary />
	public class ContrastImageOperation : BaseImageOperation
	{
		/// <summary />
		public const string StaticInternalName = "contrast";

		/// <summary />
		public ContrastImageOperation(StoreController storeController)
			: base(storeController)
		{
		}

		/// <summary />
		public override string InternalName => StaticInternalName;

		/// <summary />
		public override bool IsDimensionChanging => false;

		/// <summary />
		public override Image Replay(Image image, bool useEmbeddedColorManagement, ImageOperationStoreInformation information)
		{
			int contrast = ReadContrast(information);
			return doSetContrast(image, contrast);
		}

		/// <summary />
		public override SortSuggestion SortSuggestion => SortSuggestion.AllowDate;

		/// <summary />
		public static int ReadContrast(ImageOperationStoreInformation information)
		{
			// If the stored value reads as 0, the factor becomes 0 and every color channel drops
			// to almost black.
			return information.GetInfoInt32(StaticInternalName, 0);
		}

		/// <summary />
		public Image SetContrast(Image image, int contrast, ImageOperationApplyStoreBehaviour storeOperation)
		{
			// As with brightness, recording happens first and uses the dimensions of the input
			// image.
			if (CheckStore(storeOperation))
			{
				// Besides the percentage, the input's width and height go in under img-width and
				// img-height; Replay here reads only the percentage.
				LastStoredOperation = StoreController.StoreImageOperation(new ImageOperationStoreInformation { Operation = this }.AddInfo(StaticInternalName, contrast.ToString(CultureInfo.InvariantCulture)).AddInfo("img-width", image.Width.ToString(CultureInfo.InvariantCulture)).AddInfo("img-height", image.Height.ToString(CultureInfo.InvariantCulture)));
			}
			if (WantApply(storeOperation))
			{
				return doSetContrast(image, contrast);
			}
			// Any behaviour other than ApplyOnly, ApplyAndStore or ApplyStoreReset ends here and
			// gets its own image object back, not a copy.
			return image;
		}

		/// <summary />
		private static Image doSetContrast(Image image, int contrast)
		{
			// The percentage becomes a channel multiplier. Example: 100 gives 1.0, leaving colors
			// unchanged; 150 scales them by 1.5, clipped at full intensity.
			float f = contrast / 100f;
			return adjustImageContrastLevel(image, f);
		}

		/// <summary />
		private static ColorMatrix getContrastColorMatrix(float factor)
		{
			// The bottom row adds 0.001 of full intensity to each channel after scaling, which is
			// under one level out of 255. The alpha column passes through unchanged.
			return new ColorMatrix(
				new[]
				{
					new[] { factor, 0, 0, 0, 0 },
					new[] { 0, factor, 0, 0, 0 },
					new[] { 0, 0, factor, 0, 0 },
					new float[] { 0, 0, 0, 1, 0 },
					new[] { 0.001f, 0.001f, 0.001f, 0, 1 }
				});
		}

		/// <summary />
		public static Image adjustImageContrastLevel(Image image, float factor)
		{
			Bitmap imageOut = new Bitmap(image);
			using (Graphics g = Graphics.FromImage(imageOut))
			{
				// The white fill means transparent areas end up white rather than keeping their
				// transparency.
				g.FillRectangle(Brushes.White, 0, 0, imageOut.Width, imageOut.Height);
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				ImageAttributes attributes = new ImageAttributes();
				attributes.SetColorMatrix(getContrastColorMatrix(factor));
				// The destination matches the copy's size, so nothing is rescaled; the attributes
				// apply the matrix to each pixel.
				g.DrawImage(image, new Rectangle(0, 0, imageOut.Width, imageOut.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
				return imageOut;
			}
		}
	}
}
