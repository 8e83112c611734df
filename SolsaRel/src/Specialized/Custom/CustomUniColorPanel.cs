using System.Windows.Forms;

namespace SolsaRel.Specialized.Custom
{
    /// <summary>
    /// Panel painted in its one back colour, double buffered and redrawn on resize.
    /// </summary>
    public class CustomUniColorPanel : Panel
    {
        public CustomUniColorPanel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }
    }
}
