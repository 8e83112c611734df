/*
 * Finds the font families named in HTML inline styles or in CSS text. For each font-family value
 * it returns only the first family, without quotes. Text of unknown type is classified by a quick
 * character check. HTML is parsed, and the value of every style attribute goes through the same
 * CSS path. BaseUsedFontsController also calls CheckExtractWebFontFamily on its own to compare
 * stored font names.
 */
using AngleSharp.Css.Dom;
using HtmlAgilityPack;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssGradient.Parsing;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;

public static class FontsDetector
{
    public static IEnumerable<string> GetFontFamiliesInText(string text, TextType textType)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return Enumerable.Empty<string>();
        }

        if (textType == TextType.Unknown)
        {
            textType = detectTextType(text);
        }

        if (textType == TextType.Unknown)
        {
            return Enumerable.Empty<string>();
        }

        IEnumerable<string> result;
        switch (textType)
        {
            case TextType.Html:
                result = doDetectFontFamiliesInHtml(text);
                break;
            case TextType.Css:
                result = doDetectFontFamiliesInCss(text);
                break;
            default:
                throw new ArgumentOutOfRangeException("textType", textType, "Unerwarteter Text-Typ beim Schriftarten-Erkennen.");
        }

        return result;
    }

    private static TextType detectTextType(string text)
    {
        // This counts as HTML when a '<' exists and comes before the first '>'. Text without a
        // '<' is never taken as HTML.
        if (text.IndexOf('<') >= 0 && text.IndexOf('<') < text.IndexOf('>'))
        {
            return TextType.Html;
        }

        // Any other text with a colon after the first character counts as CSS. For example,
        // "font-family: Arial" has ':' at index 11. Text with a '<' but no '>' at all fails the
        // HTML test and falls through to this check.
        if (text.IndexOf(':') > 0)
        {
            return TextType.Css;
        }

        return TextType.Unknown;
    }

    private static IEnumerable<string> doDetectFontFamiliesInHtml(string text)
    {
        List<string> result = new List<string>();
        HtmlDocument htmlDocument = new HtmlDocument();
        htmlDocument.LoadHtml(text);
        HtmlNodeCollection htmlNodeCollection = htmlDocument.DocumentNode.SelectNodes("//*[@style]/@style");
        if (htmlNodeCollection == null)
        {
            return result;
        }

        // Families from all style attributes are concatenated, and duplicates are kept.
        htmlNodeCollection.ForEach(delegate (HtmlNode style)
        {
            result.AddRange(doDetectFontFamiliesInCss(style.Attributes["style"].Value));
        });
        return result;
    }

    private static IEnumerable<string> doDetectFontFamiliesInCss(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return Enumerable.Empty<string>();
        }

        // Text without "font", in any case, cannot declare a family, so parsing is skipped.
        if (!text.ContainsNoCase("font"))
        {
            return Enumerable.Empty<string>();
        }

        // Turns encoded quotes, as found in HTML attribute values, back into real quotes before
        // parsing.
        text = text.Replace("&quot;", "\"");
        // Bare declarations have neither brace, so both indexes are -1 and the text gets wrapped.
        // For example, "font-family: Arial" becomes ".dummy { font-family: Arial }", which the
        // parser reads as a style rule.
        if (text.IndexOf('{') >= text.IndexOf('}'))
        {
            text = ".dummy { " + text + " }";
        }

        return checkSplitFallbacks(from r in CssParserWrapper.ParseText(text).Rules.OfType<ICssStyleRule>().Select((ICssStyleRule r) => r.Style?.GetFontFamily())
                                   where !string.IsNullOrEmpty(r)
                                   select r);
    }

    private static IEnumerable<string> checkSplitFallbacks(IEnumerable<string> rawFamilies)
    {
        return from family in rawFamilies.Select(CheckExtractWebFontFamily)
               where !string.IsNullOrEmpty(family)
               select family;
    }

    public static string CheckExtractWebFontFamily(string family)
    {
        if (string.IsNullOrEmpty(family))
        {
            return family;
        }

        // "\"Roboto\", Arial" gives "Roboto". ", Arial" gives "Arial", because the empty first
        // piece is skipped. Null or empty input is returned unchanged.
        IEnumerable<string> source = family.Split(',').Select((string r) => r.Trim(' ', '\t', '\'', '"', '\r', '\n'));
        return source.FirstOrDefault((string s) => !string.IsNullOrWhiteSpace(s))?.Trim();
    }
}
