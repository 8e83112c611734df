/*
 * Holds the parsed stylesheet results for one font URL, one item per font file type.
 */
using System.Linq;
using AngleSharp.Css.Dom;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Local;

public sealed class WebFontFinalGroupModel
{
    public WebFontFinalCssModel[]? CssItems { get; set; }
}

public static class WebFontFinalGroupModelExtensions
{
    /// <summary>
    /// Named after the first CSS item. Null CssItems gives "", but an empty array makes First
    /// throw.
    /// </summary>
    public static string GetCssFileName(this WebFontFinalGroupModel model) =>
        model.CssItems?.First().GetCssFileName() ?? string.Empty;
}
