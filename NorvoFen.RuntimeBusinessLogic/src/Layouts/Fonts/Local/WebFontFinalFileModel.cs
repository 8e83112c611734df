/*
 * Describes one font file from an @font-face rule and derives its cache key and local file name
 * from the font URL.
 */
using System;
using ZetaShortPaths;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Local
{
  public sealed class WebFontFinalFileModel
  {
    public FontFileType FileType { get; set; }
    public string FontUrl { get; set; }
    public string Source { get; set; }
    public string Family { get; set; }
    public string Style { get; set; }
    public string Weight { get; set; }
    public string UnicodeRange { get; set; }
    public string Stretch { get; set; }
    public string Variant { get; set; }
    public string Features { get; set; }
  }

  public static class WebFontFinalFileModelExtensions
  {
    /// <summary>
    /// The cache key is the raw font URL, so two models with the same URL share one cache entry.
    /// </summary>
    public static string GetCacheKey(this WebFontFinalFileModel model) => model.FontUrl;
    public static string GetFontFileName(this WebFontFinalFileModel information)
    {
      var abf = information.FontUrl;
      var i = abf.LastIndexOfNoCase("/");
      if (i >= 0)
      {
        abf = abf?.Substring(i);
      }
      // This can only be empty when FontUrl is null or empty, since any found slash leaves at
      // least "/". The fallback is then the hash, or "0" for null.
      if (string.IsNullOrEmpty(abf))
        abf = Math.Abs(information.FontUrl?.GetHashCode() ?? 0).ToString();
#pragma warning disable CS0618 // Typ oder Element ist veraltet
      var abg = abf.MakeValidFileName();
#pragma warning restore CS0618 // Typ oder Element ist veraltet
      // An extension is added only when the name has none. For example, "abc" with Woff2 becomes
      // "abc.woff2", while an existing extension is kept even if it disagrees with FileType.
      if (string.IsNullOrEmpty(ZspPathHelper.GetExtension(abg)))
      {
        abg = ZspPathHelper.ChangeExtension(abg, information.FileType.GetFileExtension());
      }
      return abg ?? string.Empty;
    }
  }
}
