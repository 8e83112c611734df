/*
 * Picks the User-Agent string used when requesting web fonts of a given font file type. Each
 * type's agent comes from a persisted setting keyed "googleFonts.userAgentFor." plus the type
 * name, or else from a built-in fallback string. A null type, or one missing from the table, gets
 * the default agent. The per-type table is built once when the class initializes, while
 * DefaultUserAgent re-reads its setting on every access.
 */
using System;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core; 

using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Local;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;

public static class WebFontsUserAgentController
{
    /// <summary>
    /// This expression property looks up the persisted setting afresh on each get, unlike the
    /// cached table below.
    /// </summary>
    public static string DefaultUserAgent => getDefaultUserAgentForFontFileType(null, "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; WOW64; Trident/4.0; SLCC2; Media Center PC 6.0; InfoPath.2; MS-RTC LM 8)");
   
    /// <summary>
    /// Static field filled once during class initialization, so per-type settings stored later are
    /// not seen by this process.
    /// </summary>
    private static readonly FontTypeUserAgentInfo[] _infos = [
        new FontTypeUserAgentInfo
        {
            FileType= FontFileType.Eot, UserAgent = getDefaultUserAgentForFontFileType(FontFileType.Eot, "Mozilla/5.0 (compatible; MSIE 8.0; Windows NT 6.1; Trident/4.0; GTB7.4; InfoPath.2; SV1; .NET CLR 3.3.69573; WOW64; en-US)")
        },
        new FontTypeUserAgentInfo
        {
            FileType= FontFileType.Ttf, UserAgent = getDefaultUserAgentForFontFileType(FontFileType.Ttf, "Mozilla/5.0 (Macintosh; U; Intel Mac OS X 10_6_8; de-at) AppleWebKit/533.21.1 (KHTML, like Gecko) Version/5.0.5 Safari/533.21.1")
        },
        new FontTypeUserAgentInfo
        {
            FileType= FontFileType.Svg, UserAgent = getDefaultUserAgentForFontFileType(FontFileType.Svg,"Mozilla/5.0(iPad; U; CPU iPhone OS 3_2 like Mac OS X; en-us) AppleWebKit/531.21.10 (KHTML, like Gecko) Version/4.0.4 Mobile/7B314 Safari/531.21.10gin_lib.cc")
        },
        new FontTypeUserAgentInfo
        {
            FileType= FontFileType.Woff, UserAgent = getDefaultUserAgentForFontFileType(FontFileType.Woff,"Mozilla/5.0 (iPad; CPU OS 6_0 like Mac OS X) AppleWebKit/536.26 (KHTML, like Gecko) Version/6.0 Mobile/10A5355d Safari/8536.25")
        },
        new FontTypeUserAgentInfo
        {
            FileType= FontFileType.Woff2, UserAgent = getDefaultUserAgentForFontFileType(FontFileType.Woff2,"Mozilla/5.0 (Macintosh; Intel Mac OS X 10_15_7) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/106.0.0.0 Safari/537.36")
        },
    ];

    /// <summary>
    /// By default returns only Woff2; passing false returns every value declared in FontFileType.
    /// </summary>
    internal static FontFileType[] GetAllFontFileTypes(bool onlyModernBrowsers = true)
    {
        if (!onlyModernBrowsers)
          return Enum.GetValues<FontFileType>();

      return [FontFileType.Woff2];
    }

    internal static string GetUserAgentForFontFileType(FontFileType? fontFileType)
    {
      if (fontFileType == null)
          return DefaultUserAgent;

      // A type missing from the table, or one with an empty agent, falls back to the default
      // agent.
      var ret = _infos.FirstOrDefault(f => f.FileType == fontFileType)?.UserAgent;  
      if (!string.IsNullOrEmpty(ret))
          return ret;  

      return DefaultUserAgent;
    }

    private static string getDefaultUserAgentForFontFileType(FontFileType? fontFileType, string fallback)
    {
        // The key uses the enum name, so FontFileType.Woff2 gives
        // "googleFonts.userAgentFor.Woff2".
        var key = fontFileType == null ? "googleFonts.userAgentFor.default" : $"googleFonts.userAgentFor.{fontFileType}";

      // A missing or empty stored value leads to the fallback string.
      var ret = ConvertHelper.ToString(PersistanceHelper.RestoreValue(key));
      if (!string.IsNullOrEmpty(ret))
          return ret;

      return fallback;
    }
  }
