/*
 * Turns a linear-gradient CSS value into an angle and a list of color stops, and writes such a
 * model back as linear-gradient text. Parsing wraps the value in a one-rule style sheet and reads
 * the first background image through the Alba.CsCss parser. Building can add a vendor prefix and
 * replace the angle with a given number minus the angle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Alba.CsCss;
using Alba.CsCss.Gfx;
using Alba.CsCss.Style;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssGradient.Parsing
{
    public sealed class ParsedCssGradientModel
    {
        public float Angle { get; set; }

        public ParsedCssGradientStopMarkModel[] StopMarks { get; set; }
    }

    public static class ParsedCssGradientStopMarkController
    {
        public static ParsedCssGradientModel ParseStopMarks(string cssLinearGradient)
        {
            // Blank input or input that does not start with "linear-gradient" gives angle 0 and an
            // empty stop array.
            var result = new ParsedCssGradientModel();
            var resultPositions = new List<ParsedCssGradientStopMarkModel>();

            if (!string.IsNullOrWhiteSpace(cssLinearGradient))
            {
                if (cssLinearGradient.Trim().StartsWithNoCase("linear-gradient"))
                {
                    var csssheet = CssParserWrapper.ParseTextLegacy(".dummy { background-image: " + cssLinearGradient + " }");
                    // The value is wrapped in a single rule so that the parser handles it as a
                    // background-image. Single throws unless exactly one rule comes back.
                    CssValueList csslist = csssheet.StyleRules.Single().Declaration.BackgroundImage;
                    var cssvalues = csslist.List;

                    if (cssvalues.Any())
                    {
                        // Only the first background image is used.
                        var cssgradient = cssvalues.First().Gradient;

                        result.Angle = cssgradient.Angle.Angle;
                        resultPositions.AddRange(cssgradient.Stops.Select(stop =>
                            {
                                return new ParsedCssGradientStopMarkModel()
                                {
                                    Color = stop.Color.Color.AsColor(),
                                    PercentagePosition = 100.0f * stop.Location.Float
                                };
                            }));
                    }
                }
            }

            result.StopMarks = resultPositions.ToArray();
            return result;
        }

        public static string BuildStopMarks(ParsedCssGradientModel model, string vendorPrefix = null, int degreeSubtractFrom = 0)
        {
            if (model == null)
            {
                return string.Empty;
            }

            var result = new System.Text.StringBuilder();

            // The angle is truncated to whole degrees, so 45.7 gives 45.
            int degs = (int)model.Angle;
            if (degreeSubtractFrom != 0)
            {
                // With 450, an angle of 45 becomes 405; zero leaves the angle unchanged.
                degs = degreeSubtractFrom - degs;
            }
            result.AppendFormat("{0}linear-gradient(", vendorPrefix ?? string.Empty);
            result.AppendFormat("{0}deg ", degs);

            foreach (var stop in model.StopMarks)
            {
                // Every stop is preceded by ", ". One red stop at 0 therefore gives
                // linear-gradient(90deg , rgba(255, 0, 0, 1)  0%)
                result.Append(", ");
                result.Append(stop.Color.ToCssRgba());
                result.Append(" ");
                // Invariant culture keeps 12.5 as "12.5".
                result.AppendFormat(CultureInfo.InvariantCulture, " {0}%", stop.PercentagePosition);
            }

            result.Append(")");
            return result.ToString().Trim();
        }
    }
}
