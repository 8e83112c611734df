/*
 * Maps an image file extension to the extension a web output should use, with a leading dot, and
 * falls back to png for anything not in the map.
 */
using System;
using System.Collections.Generic;

namespace NorvoFen.ImageEditing.Core.Special.ZoomPanBusinessLogic
{
  public static class FileTypeHelper
  {
    private static readonly Dictionary<string, string> ImageTypesMap = new Dictionary<string, string>
    {
      {"bmp", "png"},
      {"gif", "gif"},
      {"jpg", "jpg"},
      {"jpeg", "jpg"},
      {"png", "png"},
      {"webp", "webp"},
      {"tiff", "png"},
      {"tif", "png"},
      {"emf", "png"},
      {"wmf", "png"},
      {"ico", "png"}
    };

    public static string GetBestWebTypeForFileType(string extension)
    {
      if (extension is null)
        throw new ArgumentNullException(nameof(extension));

      // Dots are trimmed from both ends and case is folded, so ".JPEG" becomes "jpeg" and returns
      // ".jpg", while an unmapped "svg" returns ".png".
      extension = extension.Trim('.').ToLowerInvariant();

      extension = ImageTypesMap.TryGetValue(extension, out var webType) ? webType : "png";

      if (string.IsNullOrEmpty(extension))
        extension = "png";

      return "." + extension;
    }
  }
}
