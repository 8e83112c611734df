/*
 * Gets and puts scaled images by key; a lookup also receives the source image path and a color
 * profile flag.
 */
using System.Drawing;

namespace NorvoFen.RuntimeBusinessLogic.Common;

public interface IGenericImageCachingContext
{
    Image GetScaledImageFromCache(string key, string originatingImageFilePath, bool loadImagesWithColorProfile);

    void PutScaledImageToCache(string key, Image image);
}
