/*
 * Converts between a CSS linear-gradient string and a ParsedCssGradientModel holding an angle and
 * colour stops. ParseStopMarks wraps the gradient in a one-rule stylesheet and lets the Alba.CsCss
 * parser read it. BuildStopMarks writes the model back as gradient text, optionally with a vendor
 * prefix and a mirrored angle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Alba.CsCss.Style;
using JetBrains.Annotations;
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssGradient.Parsing
{
    public static class ParsedCssGradientStopMarkController
    {
        public static ParsedCssGradientModel ParseStopMarks(string cssLinearGradient)
        {
            var model = new ParsedCssGradientModel();
            var stopMarks = new List<ParsedCssGradientStopMarkModel>();

            // Input that does not start with "linear-gradient" after trimming, compared
            // case-insensitively, yields a model with no stop marks and a default angle.
            if (string.IsNullOrWhiteSpace(cssLinearGradient) is false
                && cssLinearGradient.Trim().StartsWithNoCase("linear-gradient"))
            {
                // The parser reads whole sheets, so the value goes into a background-image
                // declaration of a single dummy rule; Single() below relies on that one rule.
                var fakeSheet = string.Format(".dummy {{ background-image: {0} }}", cssLinearGradient);

                var cssLoader = new CssLoader();
                var cssSheet = cssLoader.ParseSheet(
                    fakeSheet,
                    new Uri("http://example.com/sheet.css"),
                    new Uri("http://example.com/"));

                var firstRule = cssSheet.StyleRules.Single();
                var backgroundImageList = firstRule.Declaration.BackgroundImage.List
                    .ToList();


                if (backgroundImageList.Any())
                {
                    var linearGradient = backgroundImageList.First().Gradient;

                    model.Angle = linearGradient.Angle.Angle;

                    stopMarks.AddRange(
                        from stop in linearGradient.Stops
                        select new ParsedCssGradientStopMarkModel
                                   {
                                       // Stop locations come as fractions and are scaled to
                                       // percent, e.g. 0.25 becomes 25.
                                       Color = stop.Color.Color.AsColor(),
                                       PercentagePosition = stop.Location.Float*100
                                   });
                }
            }

            model.StopMarks = stopMarks.ToArray();
            return model;
        }

        public static string BuildStopMarks(ParsedCssGradientModel model, string vendorPrefix = null, int degreeSubtractFrom = 0)
        {
            if (model == null)
                return string.Empty;

            var sb = new StringBuilder();

            // The cast truncates the angle, e.g. 45.7 becomes 45. A non-zero degreeSubtractFrom
            // mirrors it: 90 minus 45 gives 45, and 90 minus 180 gives -90.
            var angle = (int) model.Angle;
            if (degreeSubtractFrom != 0)
                angle = degreeSubtractFrom - angle;

            sb.AppendFormat("{0}linear-gradient(", vendorPrefix ?? string.Empty);
            sb.AppendFormat("{0}deg ", angle);

            // Each stop adds a leading comma, the ToCssRgba colour and its percentage in invariant
            // culture, so 12.5 prints as 12.5 in any locale; only the ends of the whole string are
            // trimmed.
            foreach (var stopMark in model.StopMarks)
            {
                sb.Append(", ");
                sb.Append(stopMark.Color.ToCssRgba());
                sb.Append(" ");
                sb.AppendFormat(CultureInfo.InvariantCulture, " {0}%", stopMark.PercentagePosition);
            }
            sb.Append(")");

            return sb.ToString().Trim();
        }
    }
}
