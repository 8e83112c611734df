/*
 * Brightens or darkens an image by adding one offset to the red, green and blue channels through a
 * GDI+ colour matrix. SetBrightness records the value, the image width and the image height in the
 * store when the behaviour asks for it, and changes the image only when WantApply allows. Replay
 * reads the stored value back, with a default of 0, and runs the same drawing path.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using NorvoFen.ImageEditing.Core.Store;

namespace NorvoFen.ImageEditing.Core.ImageOperations
{
	/// <summary />
	public class BrightnessImageOperation : BaseImageOperation
	{
		/// <summary />
		public const string StaticInternalName = "brightness";

		/// <summary />
		public BrightnessImageOperation(StoreController storeController)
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
			int brightness = ReadBrightness(information);
			return doSetBrightness(image, brightness);
		}

		/// <summary />
		public override SortSuggestion SortSuggestion => SortSuggestion.AllowDate;

		/// <summary />
		public static int ReadBrightness(ImageOperationStoreInformation information)
		{
			return information.GetInfoInt32(StaticInternalName, 0);
		}

		/// <summary />
		public Image SetBrightness(Image image, int brightness, ImageOperationApplyStoreBehaviour storeOperation)
		{
			if (CheckStore(storeOperation))
			{
				LastStoredOperation = StoreController.StoreImageOperation(new ImageOperationStoreInformation { Operation = this }.AddInfo(StaticInternalName, brightness.ToString(CultureInfo.InvariantCulture)).AddInfo("img-width", image.Width.ToString(CultureInfo.InvariantCulture)).AddInfo("img-height", image.Height.ToString(CultureInfo.InvariantCulture)));
			}
			if (WantApply(storeOperation))
			{
				return doSetBrightness(image, brightness);
			}
			// When the behaviour does not apply, the caller's own image object is returned as is,
			// not a copy.
			return image;
		}

		/// <summary />
		private static Image doSetBrightness(Image image, int brightness)
		{
			// The percentage becomes a fraction of full intensity: 50 gives 0.5, which the
			// matrix's last row adds to each 0 to 1 colour channel, about +127 on an 8-bit scale
			// with results clamped; negative values darken.
			float f = brightness / 100f;
			return adjustImageBrightnessLevel(image, f);
		}

		/// <summary />
		private static ColorMatrix getBrightnessColorMatrix(float factor)
		{
			return new ColorMatrix(
				new[]
				{
					new float[] { 1, 0, 0, 0, 0 },
					new float[] { 0, 1, 0, 0, 0 },
					new float[] { 0, 0, 1, 0, 0 },
					new float[] { 0, 0, 0, 1, 0 },
					new[] { factor, factor, factor, 0, 1 }
				});
		}

		/// <summary>
		/// Source: https://stackoverflow.com/questions/186165/make-an-image-brighter-in-c-sharp
		/// </summary>
		private static Image adjustImageBrightnessLevel(Image image, float factor)
		{
			Bitmap imageOut = new Bitmap(image);
			using (Graphics g = Graphics.FromImage(imageOut))
			{
				// The copy is painted white and the source is drawn over it through the matrix, so
				// transparent source pixels end up over white; the returned Bitmap is new and the
				// caller must dispose it.
				g.FillRectangle(Brushes.White, 0, 0, imageOut.Width, imageOut.Height);
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				ImageAttributes attributes = new ImageAttributes();
				attributes.SetColorMatrix(getBrightnessColorMatrix(factor));
				g.DrawImage(image, new Rectangle(0, 0, imageOut.Width, imageOut.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
				return imageOut;
			}
		}
	}
}
