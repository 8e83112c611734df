/*
 * Holds one fetched font stylesheet with its source URL, font type and font files, and names its
 * local CSS file from a hash of that URL.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Local
{
  public sealed class WebFontFinalCssModel
  {
    public FontFileType FileType { get; set; }
    public string OriginalCss { get; set; }
    public string OriginalCssUrl { get; set; }
    public WebFontFinalFileModel[] Files { get; set; }
  }

  public static class WebFontFinalCssModelExtensions
  {
    /// <summary>
    /// A null URL gives "0.css". The name comes from string.GetHashCode, which can differ between
    /// processes on .NET Core.
    /// </summary>
    public static string GetCssFileName(this WebFontFinalCssModel model)
    => Math.Abs(model.OriginalCssUrl?.GetHashCode() ?? 0) + ".css";
  }
}
