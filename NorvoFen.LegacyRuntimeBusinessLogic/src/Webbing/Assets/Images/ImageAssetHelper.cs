/*
 * Saves an image to a file, choosing the encoder from the file extension. For JPEG files it
 * applies the project's global thumbnail_jpeg_encoder_quality attribute when set. Any existing
 * file at the destination is removed first, and its folder is created if needed.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images
{
	using LegacyRuntimeBase.Sys;
	using Projects;
	using ZetaLongPaths;

	public static class ImageAssetHelper
	{
		public static void CheckSaveImage(WebProject webProject, Image image, ZlpFileInfo destinationFilePath)
		{
			ZlpDirectoryInfo destinationDir = destinationFilePath.Directory;
			ProducerFileHelper.CheckCreateFolder(destinationDir);
			ZlpSafeFileOperations.SafeDeleteFile(destinationFilePath.FullName);

			string originalFilePath = destinationFilePath.FullName;
			// The format comes only from the extension. An image saved to a .png path therefore
			// takes the non-JPEG branch, whatever its source format.
			ImageFormat format = ImageHelper.GetImageFormatFromFileExtension(destinationFilePath.Extension);

			#region thumbnail jpeg encoder quality

			if (Equals(format, ImageFormat.Jpeg))
			{
				object jpegQualityAttributeValue = webProject.AttributeManager.LookupGlobalAttributeValue(@"thumbnail_jpeg_encoder_quality");
				// A missing or unconvertible attribute gives -1, which means default encoder
				// settings. Values above 100 are capped, e.g. 150 becomes 100, while 0 is used as
				// is.
				long quality = ConvertHelper.ToInt64(jpegQualityAttributeValue, -1);
				if (quality >= 0)
				{
					quality = Math.Min(quality, 100);
					System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
					// There is a single parameter: the quality, passed as a long value.
					EncoderParameters myEncoderParameters = new EncoderParameters(1);
					EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, quality);
					myEncoderParameters.Param[0] = myEncoderParameter;
					ImageHelper.SaveImage(image, originalFilePath, myEncoderParameters);
				}
				else
				{
					ImageHelper.SaveImage(image, originalFilePath);
				}
			}
			else
			{
				ImageHelper.SaveImage(image, originalFilePath);
			}

			#endregion
		}
	}
}
