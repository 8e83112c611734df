// Missing class of this part (its only callers are in the upgrade of NorvoFen.Upgrading.NewConverterRuntime): an image asset whose file can't be read.
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

public sealed class ImageAssetReadException : Exception
{
	public ImageAssetReadException(int imageID, string imageName, string filePath, string reason, Exception innerException = null)
		: base($"Das Bild '{imageName}' (ID {imageID}, Datei '{filePath}') {reason}.", innerException)
	{
	}

	/// <summary>
	/// The first ImageAssetReadException in the exception or its inner exceptions, else null.
	/// </summary>
	public static ImageAssetReadException Find(Exception exception)
	{
		for (var e = exception; e != null; e = e.InnerException)
		{
			if (e is ImageAssetReadException found) return found;
		}

		return null;
	}
}
