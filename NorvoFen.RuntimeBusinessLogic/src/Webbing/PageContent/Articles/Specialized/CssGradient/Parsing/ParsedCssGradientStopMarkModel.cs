/*
 * Holds one parsed gradient stop: its color and its position in percent.
 */
using System.Drawing;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssGradient.Parsing
{
    public sealed class ParsedCssGradientStopMarkModel
    {
        public Color Color { get; set; }

        public float PercentagePosition { get; set; }
    }
}
