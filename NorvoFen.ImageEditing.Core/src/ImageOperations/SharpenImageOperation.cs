using System;
using System.Drawing;
using System.Drawing.Imaging;
using NorvoFen.ImageEditing.Core.Store;
using GDIPlusX.GDIPlus11.Effects;
using System.Globalization;
using NorvoFen.ImageEditing.Core.Helper;

namespace NorvoFen.ImageEditing.Core.ImageOperations
{
	/// <summary>
	/// Intelligently Sharpens and Smoothes an Image
	/// </summary>
	public class SharpenImageOperation : BaseImageOperation
	{
		/// <summary>
		/// Factory key for recorded sharpen operations.
		/// </summary>
		public const string StaticInternalName = "sharpen";

		#region Constructor
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="storeController">store controller</param>
		public SharpenImageOperation(StoreController storeController)
			: base(storeController)
		{
		}
		#endregion

		#region InternalName
		/// <summary>
		/// returns <see cref="StaticInternalName"/>
		/// </summary>
		public override string InternalName
		{
			get { return StaticInternalName; }
		}
		#endregion

		#region IsDimensionChanging
		/// <inheritdoc />
		public override bool IsDimensionChanging
		{
			get { return false; }
		}
		#endregion


		#region Replay
		/// <inheritdoc />
		public override Image Replay(Image image, bool useEmbeddedColorManagement, ImageOperationStoreInformation information)
		{
			// Negative factors smooth and positive ones sharpen; the sign has to survive storage.
			var factor = ReadFactor(information);
			var imageSharped = doSharpenIntelligent(image, factor);
			return imageSharped;
		}
		#endregion

		#region SortSuggestion
		/// <inheritdoc />
		public override SortSuggestion SortSuggestion
		{
			get { return SortSuggestion.AllowDate; }
		}
		#endregion

		/// <summary>
		/// reads the factor
		/// </summary>
		/// <param name="information"></param>
		/// <returns></returns>
		public static int ReadFactor(ImageOperationStoreInformation information)
		{
			return information.GetInfoInt32("factor");
		}

		/// <summary>
		/// do sharpening operation
		/// </summary>
		/// <param name="image"></param>
		/// <param name="factor">value between -100 ... +100</param>
		/// <param name="storeOperation">store operation in store</param>
		/// <returns></returns>
		public Image Sharpen(Image image, int factor, ImageOperationApplyStoreBehaviour storeOperation)
		{
			// persist operation
			if (CheckStore(storeOperation))
			{
				// KEY "factor" => sharpen factor
				this.LastStoredOperation = this.StoreController.StoreImageOperation(new ImageOperationStoreInformation() { Operation = this }.AddInfo("factor", factor.ToString(CultureInfo.InvariantCulture))
					.AddInfo("img-width", image.Width.ToString(CultureInfo.InvariantCulture))
					.AddInfo("img-height", image.Height.ToString(CultureInfo.InvariantCulture))
				);
			}

			if (WantApply(storeOperation))
			{
				var imageSharped = doSharpenIntelligent(image, factor);
				return imageSharped;
			}

			return image;
		}

		/// <summary>
		/// executes an intelligend sharpening or smoothing operation
		/// </summary>
		/// <param name="image">source image</param>
		/// <param name="imageQuality"></param>
		/// <returns></returns>
		private static Image doSharpenIntelligent(Image image, int imageQuality)
		{
			// Works on a copy so the input image is left unchanged; a null image reaches the
			// effect calls as null.
			var bitmap = (Bitmap)image?.Clone();
			var clonedBitmap = bitmap;

			// Factor 0 goes to the sharpen path with strength 0.
			if (imageQuality < 0)
			{
				bitmap = doSmooth(bitmap, Math.Abs(imageQuality));
			}
			else
			{
				bitmap = doSharpen(bitmap, Math.Abs(imageQuality));
			}

			clonedBitmap?.Dispose();



			return bitmap;
		}

		/// <summary>
		/// smoothe image
		/// </summary>
		/// <param name="b"></param>
		/// <param name="fac"></param>
		/// <returns></returns>
		private static Bitmap doSmooth(Bitmap b, int fac)
		{

			var sourceBitmap = b;

			// The blur radius is the raw absolute factor, e.g. -30 gives radius 30, unlike
			// sharpen, which scales to 0..1.
			var blurEffect = new BlurEffect(fac, false);
			blurEffect.ForceLegacy = true;
			var blurImage = sourceBitmap.CloneWithEffect(blurEffect);

			// Brings the effect output to 32bpp ARGB and disposes the effect image, since
			// disposeInput is true.
			blurImage = CoreImageHelper.CloneEnsurePixelFormat(blurImage, PixelFormat.Format32bppArgb, true);
			return blurImage;
		}

		/// <summary>
		/// do image sharpening
		/// </summary>
		/// <param name="b"></param>
		/// <param name="fac"></param>
		/// <returns></returns>
		private static Bitmap doSharpen(Bitmap b, int fac)
		{

			// Scales the factor to 0..1, e.g. 50 gives 0.5, so the effect gets amount 100 and 50.
			var fac2 = fac / 100f;
			var sourceBitmap = b;

			var sharpenEffect = new SharpenEffect(200 * fac2, 100 * fac2);
			sharpenEffect.ForceLegacy = true;
			// The clone passed in as b is not disposed here.
			var blurImage = sourceBitmap.CloneWithEffect(sharpenEffect);

			blurImage = CoreImageHelper.CloneEnsurePixelFormat(blurImage, PixelFormat.Format32bppArgb, true);
			return blurImage;
		}
	}
}
