/*
 * The parsed form of gradient text: a float angle plus the stop marks that BuildStopMarks turns
 * back into CSS.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssGradient.Parsing
{
    public sealed class ParsedCssGradientModel
    {
        #region AutoProperties (2) 

        public float Angle { get; set; }

        public ParsedCssGradientStopMarkModel[] StopMarks { get; set; }

        #endregion AutoProperties 
    }
}
