/*
 * Maps each FontFileType to its @font-face format() name and to its file extension. Both switches
 * cover the same five members and throw ArgumentOutOfRangeException for any other value.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Local
{
  public static class FontFileTypeExtensions
  {
    /// <summary>
    /// The result goes inside src: url(...) format(...). For example, Eot gives "embedded-opentype"
    /// and Ttf gives "truetype".
    /// </summary>
    public static string GetCssFormatName(this FontFileType type)
    {
      switch (type)
      {
        case FontFileType.Eot:
          return "embedded-opentype";
        case FontFileType.Ttf:
          return "truetype";
        case FontFileType.Svg:
          return "svg";
        case FontFileType.Woff:
          return "woff";
        case FontFileType.Woff2:
          return "woff2";
        default:
          throw new ArgumentOutOfRangeException(nameof(type), type, null);
      }
    }
    /// <summary>
    /// The returned extensions include the leading dot, e.g. Woff2 gives ".woff2".
    /// </summary>
    public static string GetFileExtension(this FontFileType type)
    {
      switch (type)
      {
        case FontFileType.Eot:
          return ".eot";
        case FontFileType.Ttf:
          return ".ttf";
        case FontFileType.Svg:
          return ".svg";
        case FontFileType.Woff:
          return ".woff";
        case FontFileType.Woff2:
          return ".woff2";
        default:
          throw new ArgumentOutOfRangeException(nameof(type), type, null);
      }
    }
  }
}
