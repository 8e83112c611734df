using System.Windows.Forms;
using SolsaRel.Specialized.Custom;

namespace SolsaRel.Specialized.CustomControls
{
    /// <summary>
    /// The bar that NotifyBarController fills and slides in: a strip of fixed height whose
    /// background image (set from the icon's context) is stretched over its width.
    /// </summary>
    public class GeneralNotifyBar : Custom9X9ImagePanel
    {
        public const int FinalHeight = 42;

        public GeneralNotifyBar()
        {
            IntelligentMargins = new Padding(2, 2, 2, 2);
            Height = FinalHeight;
            TabStop = false;
        }
    }
}
