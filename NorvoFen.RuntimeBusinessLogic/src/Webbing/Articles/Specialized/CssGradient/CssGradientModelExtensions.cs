/*
 * Turns a CssGradientModel into CSS declaration text and also offers trimming and stop-mark
 * parsing. AsString joins up to four parts in a fixed order: background-image lines from the
 * gradient, then background-color, background-repeat and background-size. Any part whose property
 * is blank is left out. The gradient text is parsed into an angle and stop marks by
 * ParsedCssGradientStopMarkController. It is then rebuilt five times: once for each of four vendor
 * prefixes and once without a prefix.
 */
using System.Text;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssGradient.Parsing;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssGradient
{
    public static class CssGradientModelExtensions
    {
        #region Public Methods (4) 

        public static string AsString(this CssGradientModel model)
        {
            var result = new StringBuilder();

            result.AppendLineIfNonEmpty(getBackground(model));
            result.AppendLineIfNonEmpty(getBackgroundColor(model));
            result.AppendLineIfNonEmpty(getBackgroundRepeat(model));
            result.AppendLineIfNonEmpty(getBackgroundSize(model));

            // Trim removes surrounding whitespace such as the final line break, so a model whose
            // parts are all blank gives an empty string.
            return result.ToString().Trim();
        }

        /// <summary>
        /// Parses the Gradient property thus returning stop marks list, angle...
        /// </summary>
        public static ParsedCssGradientModel GetStopMarks(this CssGradientModel model)
        {
            // Passes the Gradient text as it is, whereas getBackground trims it before parsing.
            return ParsedCssGradientStopMarkController.ParseStopMarks(model.Gradient);
        }

        public static void TrimAll(this CssGradientModel model)
        {
            // A null model is left alone; null properties go straight to TrimIntelligent, and its
            // handling decides what they become.
            if (model != null)
            {
                model.Color = model.Color.TrimIntelligent();
                model.Gradient = model.Gradient.TrimIntelligent();
                model.Size = model.Size.TrimIntelligent();
                model.Repeat = model.Repeat.TrimIntelligent();
            }
        }

        #endregion Public Methods 

        #region Private Methods (4) 

        private static string getBackground(CssGradientModel model)
        {
            var result = new StringBuilder();
            bool any = false;
            // Null or whitespace-only gradient text produces no background-image lines, so the
            // method returns an empty string instead of a lone semicolon.
            if (!string.IsNullOrWhiteSpace(model.Gradient))
            {
                var parsed = ParsedCssGradientStopMarkController.ParseStopMarks(model.Gradient.Trim());

                // The four prefixed lines pass 0 as degreeSubtractFrom, while the unprefixed line
                // passes 450; BuildStopMarks uses that value when it writes the angle.
                appendLinearGradient(result, parsed, "-webkit-", 0);
                appendLinearGradient(result, parsed, "-moz-", 0);
                appendLinearGradient(result, parsed, "-o-", 0);
                appendLinearGradient(result, parsed, "-ms-", 0);
                appendLinearGradient(result, parsed, string.Empty, 450);

                any = true;
            }

            if (!any)
            {
                return string.Empty;
            }

            // Trim strips the last line break and space before the closing semicolon is added.
            return result.ToString().Trim() + ";";
        }

        /// <summary>
        /// Writes one background-image declaration whose value comes from BuildStopMarks for the
        /// given prefix, such as "-moz-", and ends the line with "; ".
        /// </summary>
        private static void appendLinearGradient(StringBuilder result, ParsedCssGradientModel model, string vendorPrefix, int degreeSubtractFrom)
        {
            result.Append("background-image: ");
            result.Append(ParsedCssGradientStopMarkController.BuildStopMarks(model, vendorPrefix, degreeSubtractFrom));
            result.AppendLine("; ");
        }

        /// <summary>
        /// This helper and the two below return an empty string for blank input, so
        /// AppendLineIfNonEmpty skips them and no empty declaration is written.
        /// </summary>
        private static string getBackgroundRepeat(CssGradientModel model)
        {
            if (!string.IsNullOrWhiteSpace(model.Repeat))
            {
                return "background-repeat: " + model.Repeat.Trim() + ";";
            }
            else
            {
                return string.Empty;
            }
        }

        private static string getBackgroundSize(CssGradientModel model)
        {
            if (!string.IsNullOrWhiteSpace(model.Size))
            {
                return "background-size: " + model.Size.Trim() + ";";
            }
            else
            {
                return string.Empty;
            }
        }

        private static string getBackgroundColor(CssGradientModel model)
        {
            if (!string.IsNullOrWhiteSpace(model.Color))
            {
                return "background-color: " + model.Color.Trim() + ";";
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion Private Methods 
    }
}
