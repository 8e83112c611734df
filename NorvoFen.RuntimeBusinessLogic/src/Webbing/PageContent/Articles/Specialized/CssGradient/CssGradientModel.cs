/*
 * Holds the parts of a gradient selection and composes them into CSS. The gradient text is parsed
 * into an angle and color stops by ParsedCssGradientStopMarkController, then rebuilt as four
 * vendor-prefixed background-image declarations and one unprefixed one. These are followed by
 * background-color, background-repeat and background-size when those parts are set. TrimAll
 * normalises the parts in place before PutModel stores them.
 */
using System;
using System.Drawing;
using System.Linq;
using Alba.CsCss.Gfx;
using AngleSharp.Css.Dom;
using AngleSharp.Css.Parser;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssGradient.Parsing;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssGradient
{
    public sealed class CssGradientModel
    {
        public string Color { get; set; }

        public string Gradient { get; set; }

        public string Size { get; set; }

        public string Repeat { get; set; }
    }

    public static class CssGradientModelExtensions
    {
        /// <summary>
        /// Declarations come in the order gradient, color, repeat, size, and a null model gives an
        /// empty string.
        /// </summary>
        public static string AsString(this CssGradientModel model)
        {
            var result = new System.Text.StringBuilder();
            result.AppendLineIfNonEmpty(getBackground(model));
            result.AppendLineIfNonEmpty(getBackgroundColor(model));
            result.AppendLineIfNonEmpty(getBackgroundRepeat(model));
            result.AppendLineIfNonEmpty(getBackgroundSize(model));
            return result.ToString().Trim();
        }

        public static ParsedCssGradientModel GetStopMarks(this CssGradientModel model)
        {
            // A null or blank gradient gives a parsed model with angle 0 and no stops.
            return ParsedCssGradientStopMarkController.ParseStopMarks(model?.Gradient);
        }

        public static void TrimAll(this CssGradientModel model)
        {
            if (model != null)
            {
                model.Color = model.Color.TrimIntelligent();
                model.Gradient = model.Gradient.TrimIntelligent();
                model.Size = model.Size.TrimIntelligent();
                model.Repeat = model.Repeat.TrimIntelligent();
            }
        }

        private static string getBackground(CssGradientModel model)
        {
            var result = new System.Text.StringBuilder();
            bool some = false;

            if (!string.IsNullOrWhiteSpace(model?.Gradient))
            {
                // Parsed once, and the same angle and stops feed all five declarations.
                var m = ParsedCssGradientStopMarkController.ParseStopMarks(model.Gradient.Trim());
                appendLinearGradient(result, m, "-webkit-", 0);
                appendLinearGradient(result, m, "-moz-", 0);
                appendLinearGradient(result, m, "-o-", 0);
                appendLinearGradient(result, m, "-ms-", 0);
                // The unprefixed declaration uses 450 minus the parsed angle, while the prefixed
                // ones keep the angle. A parsed angle of 90 gives "90deg" for each prefix and
                // "360deg" unprefixed.
                appendLinearGradient(result, m, string.Empty, 450);
                some = true;
            }

            if (!some)
            {
                return string.Empty;
            }
            return result.ToString().Trim() + ";";
        }

        private static void appendLinearGradient(System.Text.StringBuilder result, ParsedCssGradientModel model, string vendorPrefix, int degreeSubtractFrom)
        {
            // Each call writes one "background-image: ...; " declaration followed by a line break.
            result.Append("background-image: ");
            result.Append(ParsedCssGradientStopMarkController.BuildStopMarks(model, vendorPrefix, degreeSubtractFrom));
            result.AppendLine("; ");
        }

        /// <summary>
        /// This and the two helpers below it each return one "property: value;" declaration from
        /// the trimmed part, or an empty string when the part is blank.
        /// </summary>
        private static string getBackgroundRepeat(CssGradientModel model)
        {
            if (!string.IsNullOrWhiteSpace(model?.Repeat))
            {
                return "background-repeat: " + model.Repeat.Trim() + ";";
            }
            return string.Empty;
        }

        private static string getBackgroundSize(CssGradientModel model)
        {
            if (!string.IsNullOrWhiteSpace(model?.Size))
            {
                return "background-size: " + model.Size.Trim() + ";";
            }
            return string.Empty;
        }

        private static string getBackgroundColor(CssGradientModel model)
        {
            if (!string.IsNullOrWhiteSpace(model?.Color))
            {
                return "background-color: " + model.Color.Trim() + ";";
            }
            return string.Empty;
        }
    }
}
