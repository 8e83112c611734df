using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Specialized.Custom;

namespace SolsaRel.Skinning.CustomForm
{
    /// <summary>
    /// One-pixel line under a dialog's title, in the top line colour.
    /// </summary>
    public class FormTopHorizontalLine : CustomUniColorPanel
    {
        public FormTopHorizontalLine()
        {
            BackColor = SkinHelper.LineColorTop;
            Dock = DockStyle.Top;
            Height = 1;
            TabStop = false;
        }

        public override Size MinimumSize
        {
            get { return new Size(0, 1); }
            set { base.MinimumSize = value; }
        }

        public override Size MaximumSize
        {
            get { return new Size(16384, 1); }
            set { base.MaximumSize = value; }
        }
    }
}
