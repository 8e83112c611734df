/*
 * Builds the stylesheet link for the web fonts a project uses. It merges actually used and
 * temporarily used fonts and matches each family against the Google font catalogue from the
 * project's provider. It then builds a URL part per match, with variants taken from project
 * attributes, and combines all parts into one CSS URL. CreateWebFontsCssUrl turns that list into a
 * path to fonts/zp-webfonts.css with a version query, and CreateWebFontsHtmlCode wraps it in a
 * link tag. Nothing is cached, so every call recollects usage and rebuilds the URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq.Extensions;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Google;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Rendering
{
  public sealed class WebFontsRenderUrlController
  {
    private readonly WebProject mProject;
    public WebFontsRenderUrlController(WebProject project)
    {
      mProject = project;
    }
    public string CreateWebFontsCssUrl(WebPage pageFrom, RenderingContext renderingContext)
    {
      // The list holds at most one entry. It is empty when no used font matched the catalogue, and
      // then the page gets no font URL at all.
      var all = CreateWebFontsUrlList();
      if (all.Any())
      {
        RenderPageNew.GetRelativeMediaPath(pageFrom, out var relativeMediaPath);
        // The stylesheet path is placed relative to the page's media path, so pages at different
        // depths get different relative links to the same file.
        var rel = ZspPathHelper.CombineVirtual(relativeMediaPath, "fonts", "zp-webfonts.css");
        if (renderingContext.MakeAllRenderedUrlsAbsolute)
        {
          rel = ZspPathHelper.CombineVirtual(mProject.SettingsGeneral.WwwAddressWithProtocol, rel);
        }
        // The query value changes whenever the combined font URL changes, so a new font selection
        // gives a new stylesheet URL.
        var rel2 = all.GetCssUrlVersionHash();
        return rel + "?v=" + rel2;
      }
      return string.Empty;
    }
    public string CreateWebFontsHtmlCode(WebPage pageFrom, RenderingContext renderingContext)
    {
      var url = CreateWebFontsCssUrl(pageFrom, renderingContext);
      if (!string.IsNullOrEmpty(url))
      {
        return @"<link rel=""stylesheet"" href=""" + url + @""" />";
      }
      return string.Empty;
    }
    public WebFontUrlInformation[] CreateWebFontsUrlList()
    {
      var ret = new List<WebFontUrlInformation>();

      var actuallyUsedFonts = new ActuallyUsedFontsController(mProject);
      var tempFonts = new TemporaryUsedFontsController(mProject);
      // Union drops fonts that appear in both sources, using FontUsage's equality.
      var used = actuallyUsedFonts.GetAllWebFontsThatNeedToBeIncluded().Union(tempFonts.GetAllWebFontsThatNeedToBeIncluded());

      // A missing provider or catalogue gives an empty list, so no font matches and the result is
      // an empty array.
      var allFonts = mProject.Context.WebFontsProvider?.AllFonts?.ToList() ?? new List<GoogleFontModel>();
      var parts = new List<PartInformation>();
      used.ForEach(font =>
      {
        var variant = getVariant(font);
        // Fonts not found in the catalogue return a null part and are silently left out.
        var part = getPublicFontUrlPart(allFonts, font, variant, out var model);
        if (!string.IsNullOrEmpty(part))
        {
          parts.Add(new PartInformation
          {
            Usage = font,
            GoogleFont = model,
            Variant = variant,
            Url = part,
          });
        }
      });
      if (parts.Count > 0)
      {
        var combined = combineFullPublicGoogleFontUrl(parts.Select(p => p.Url));
        if (!string.IsNullOrEmpty(combined))
        {
          // Only one entry is made. Its Usage, GoogleFont and Variant come from the first part,
          // and the other fonts are present only inside FullCssUrl.
          var fp = parts.First();
          ret.Add(new WebFontUrlInformation
          {
            FullCssUrl = combined,
            GoogleFont = fp.GoogleFont,
            Variant = fp.Variant,
            Usage = fp.Usage,
          });
        }
      }
      return ret.ToArray();
    }

    #region private

    /// <summary>
    /// The family-specific attribute wins. For example, family "Roboto" first tries
    /// "webfont-variants-Roboto" and then the general "webfont-variants", which may also be empty.
    /// </summary>
    private string getVariant(FontUsage font)
    {
      var overrideName = "webfont-variants-" + font.Family;
      var val = mProject.AttributeManager.GetAttributeValueByName(overrideName);
      if (!string.IsNullOrEmpty(val))
        return val;
      return mProject.AttributeManager.GetAttributeValueByName("webfont-variants");
    }

    static string combineFullPublicGoogleFontUrl(IEnumerable<string> fontParts) => GoogleFontHelper.CombineFullUrl(fontParts);
    static string getPublicFontUrlPart(IList<GoogleFontModel> allFonts, FontUsage font, string variant, out GoogleFontModel model)
    {
      // First tries a case-insensitive exact family match. Only when that fails and the family
      // holds a comma, as a CSS font stack does, is a single web font family extracted and tried.
      var googleFont = allFonts.FirstOrDefault(af => af.Family.EqualsNoCase(font.Family));
      if (googleFont == null)
      {
        if (font.Family?.Contains(',') ?? false)
        {
          var fam = FontsDetector.CheckExtractWebFontFamily(font.Family);
          if (!string.IsNullOrEmpty(fam))
          {
            googleFont = allFonts.FirstOrDefault(af => af.Family.EqualsNoCase(fam));
          }
        }
      }
      model = googleFont;
      if (googleFont != null)
      {
        // The URL part uses the catalogue's spelling of the family, not the spelling in the usage.
        return GoogleFontHelper.MakeUrlPart(googleFont, googleFont.Family, variant);
      }
      return null;
    }

    private sealed class PartInformation
    {
      public FontUsage Usage { get; set; }
      public GoogleFontModel GoogleFont { get; set; }
      public string Variant { get; set; }
      public string Url { get; set; }
    }
    #endregion

    /// <summary>
    /// Unlike CreateWebFontsUrlList, this uses only exact case-insensitive family matches, so
    /// comma-separated stacks find nothing. Variants are also ignored, and the sequence is
    /// evaluated lazily on enumeration.
    /// </summary>
    public IEnumerable<GoogleFontModel> GetAllUsedGoogleFonts()
    {
      var actuallyUsedFonts = new ActuallyUsedFontsController(mProject);
      var tempFonts = new TemporaryUsedFontsController(mProject);
      var used = actuallyUsedFonts.GetAllWebFontsThatNeedToBeIncluded().Union(tempFonts.GetAllWebFontsThatNeedToBeIncluded());
      // A missing provider or catalogue gives an empty list, as in the URL list.
      var allFonts = mProject.Context.WebFontsProvider?.AllFonts ?? new List<GoogleFontModel>();
      return used.Select(font => allFonts.FirstOrDefault(af => af.Family.EqualsNoCase(font.Family)))
        .Where(font => font != null)
        .Select(font => font);
    }
  }

  public sealed class WebFontUrlInformation
  {
    public FontUsage Usage { get; set; }
    public GoogleFontModel GoogleFont { get; set; }
    public string Variant { get; set; }
    public string FullCssUrl { get; set; }
  }

  public static class WebFontUrlInformationExtensions
  {
    /// <summary>
    /// Shares its hash with GetCssFileName and differs only in the ".json" extension. A null URL
    /// gives "0.json".
    /// </summary>
    public static string GetCacheKey(this WebFontUrlInformation information)
      => Math.Abs(information.FullCssUrl?.GetHashCode() ?? 0) + ".json";

    public static string GetCssFileName(this WebFontUrlInformation information) 
      => Math.Abs(information.FullCssUrl?.GetHashCode() ?? 0) + ".css";

    /// <summary>
    /// Sorting makes the hash independent of list order. For example, URLs "b" and "a" both hash
    /// "a;b". A null or empty list gives "0".
    /// </summary>
    public static string GetCssUrlVersionHash(this IEnumerable<WebFontUrlInformation> information)
    {
      if (information == null)
        return "0";
      var all = information.Select(i => i.FullCssUrl)
        .OrderBy(s => s).ToArray();
      if (all.None())
        return "0";
      return Math.Abs(string.Join(";", all).GetHashCode()).ToString();
    }
  }
}
