using System.Drawing;
using System.Drawing.Imaging;
using NorvoFen.BaseImaging;
using NorvoFen.ImageEditing.Core.MemoryLeaks;

namespace NorvoFen.ImageEditing.Core.Helper
{
	/// <summary>
	/// Hilfsmethoden zum Bilder laden / umwandeln etc.
	/// </summary>
	public static class CoreImageHelper
	{
		#region CloneEnsurePixelFormat
		/// <summary>
		/// Stellt ein, dass ein korrektes PixelFormat zur Verfügung steht
		/// </summary>
		/// <param name="image"></param>
		/// <param name="pixelFormat"></param>
		/// <param name="disposeInput"></param>
		/// <returns></returns>
		public static Bitmap CloneEnsurePixelFormat(this Image image, PixelFormat pixelFormat = PixelFormat.Format32bppArgb, bool disposeInput = false)
		{
			// Already in the format: a clone is returned and the input is not disposed even when
			// disposeInput is set.
			if (image.PixelFormat == pixelFormat)
			{
				return (Bitmap)image.Clone();
			}
			// Conversion works by redrawing into a new bitmap of the same size.
			var result = new Bitmap(image.Width, image.Height, pixelFormat);
			using (var gr = Graphics.FromImage(result))
			{
				// A plain DrawImage with a target rectangle scales by DPI; drawing into the full
				// rectangle keeps the pixel size.
				gr.DrawImage(image, new Rectangle(0, 0, result.Width, result.Height));
			}

			if (disposeInput)
			{
				image.SafeDispose();
			}
			return result;
		} 
		#endregion

		#region LoadImage
		/// <summary>
		/// Lädt das Bild
		/// </summary>
		/// <param name="imageFilePath"></param>
		/// <param name="useEmbeddedColorManagement"></param>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		public static Image LoadImage(string imageFilePath, bool useEmbeddedColorManagement, PixelFormat pixelFormat = PixelFormat.Format32bppArgb)
		{
			var scaler = new ZetaImagingLoaderSaver();
			var image = scaler.LoadImage(new System.IO.FileInfo(imageFilePath), useEmbeddedColorManagement, null);
			// Conversion only when needed; the loaded image is disposed after conversion because
			// it is not returned.
			if (image.PixelFormat != pixelFormat)
			{
				// The loaded image is owned here, so it is safe to let the conversion dispose it.
				return CloneEnsurePixelFormat(image, pixelFormat, true);
			}
			return image;
		} 
		#endregion

		#region SaveImage
		/// <summary>
		/// speichert das Bild ab
		/// </summary>
		/// <param name="image"></param>
		/// <param name="filePath"></param>
		public static void SaveImage(Image image, string filePath)
		{
			var scaler = new ZetaImagingLoaderSaver();
			scaler.SaveImage(new System.IO.FileInfo(filePath), image);
		}
		#endregion
	}
}
