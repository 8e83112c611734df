/*
 * Holds the four raw parts of a CSS background setting as plain strings: color, gradient text,
 * size and repeat.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssGradient
{
    public sealed class CssGradientModel
    {
        #region AutoProperties (4) 

        public string Color { get; set; }

        public string Gradient { get; set; }

        public string Size { get; set; }

        public string Repeat { get; set; }

        #endregion AutoProperties 
    }
}
