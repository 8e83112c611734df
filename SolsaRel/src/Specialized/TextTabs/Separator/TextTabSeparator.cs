using System.Drawing;
using System.Windows.Forms;

namespace SolsaRel.Specialized.TextTabs.Separator
{
    /// <summary>
    /// The thin line between two tab buttons: the owner's separator image, or a one-pixel line in
    /// its separator colour.
    /// </summary>
    public class TextTabSeparator : Control
    {
        private readonly TextTabsBaseControl _owner;

        public TextTabSeparator(TextTabsBaseControl owner)
        {
            _owner = owner;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            Width = owner.Dimensions.SeparatorImage != null ? owner.Dimensions.SeparatorImage.Width : 1;
            BackColor = owner.Dimensions.BackColor;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var image = _owner.Dimensions.SeparatorImage;
            if (image != null)
            {
                e.Graphics.DrawImage(image, ClientRectangle);
            }
            else
            {
                using (var brush = new SolidBrush(_owner.Dimensions.SeparatorColor))
                {
                    e.Graphics.FillRectangle(brush, new Rectangle(0, 0, 1, Height));
                }
            }
        }
    }
}
