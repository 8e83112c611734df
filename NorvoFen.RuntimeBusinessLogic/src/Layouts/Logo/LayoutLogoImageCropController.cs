/*
 * Crops an image into a temporary file whose name is "ZP-Logo-" followed by a new GUID, so
 * repeated crops get distinct names. ImageCropFileController does the cropping itself.
 */
using System;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Logo;

public static class LayoutLogoImageCropController
{
	public static FileInfo CreateTemporaryCroppedImage(FileInfo sourceFilePath, int targetWidth, int targetHeight, decimal cropZoom, int cropPanX, int cropPanY, bool loadImagesWithColorProfile)
	{
		ArgumentNullException.ThrowIfNull(sourceFilePath, "sourceFilePath");
		return ImageCropFileController.CreateTemporaryCroppedImage(sourceFilePath, $"ZP-Logo-{Guid.NewGuid()}", targetWidth, targetHeight, cropZoom, cropPanX, cropPanY, loadImagesWithColorProfile, false);
	}
}
