/*
 * Wraps the AngleSharp.Css and Alba.CsCss parsers. Any parser exception is rethrown as a new
 * Exception that wraps it, with Data entries naming the parser and holding the input text.
 */
using System;
using AngleSharp.Css.Dom;
using AngleSharp.Css.Parser;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssGradient.Parsing
{
    internal static class CssParserWrapper
    {
        public static ICssStyleSheet ParseText(string text)
        {
            try
            {
                var parser = new CssParser();
                return parser.ParseStyleSheet(text);
            }
            catch (Exception ex)
            {
                // The original exception stays reachable as InnerException.
                var ex2 = new Exception("Fehler beim CSS-Parsen.", ex);
                ex2.Data["Method"] = "AngleSharp.Css";
                ex2.Data["Text"] = text;
                throw ex2;
            }
        }

        public static Alba.CsCss.Style.CssStyleSheet ParseTextLegacy(string text)
        {
            try
            {
                var parser = new Alba.CsCss.Style.CssLoader();
                // ParseSheet needs a sheet URI and a base URI; the same fixed pair is passed on
                // every call.
                var uri = new Uri("http://example.com/sheet.css");
                var baseUri = new Uri("http://example.com/");
                // Null text is parsed as an empty sheet.
                return parser.ParseSheet(text ?? string.Empty, uri, baseUri);
            }
            catch (Exception ex)
            {
                var ex2 = new Exception("Fehler beim CSS-Parsen.", ex);
                ex2.Data["Method"] = "Alba.Css";
                ex2.Data["Text"] = text;
                throw ex2;
            }
        }
    }
}
