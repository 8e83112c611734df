/*
 * One gradient stop: a System.Drawing color together with its position along the gradient as a
 * float percentage.
 */
using System.Drawing;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssGradient.Parsing
{
    public sealed class ParsedCssGradientStopMarkModel
    {
        #region AutoProperties (2) 

        public Color Color { get; set; }

        public float PercentagePosition { get; set; }

        #endregion AutoProperties 
    }
}
