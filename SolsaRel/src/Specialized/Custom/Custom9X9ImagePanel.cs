using System.Drawing;
using System.Windows.Forms;

namespace SolsaRel.Specialized.Custom
{
    /// <summary>
    /// Panel whose background is an image cut into nine parts by IntelligentMargins: the corners
    /// keep their size, the edges stretch along one side and the middle in both directions.
    /// </summary>
    public class Custom9X9ImagePanel : Panel
    {
        private Image _image;
        private Padding _margins;

        public Custom9X9ImagePanel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public virtual Image IntelligentBackgroundImage
        {
            get { return _image; }
            set { _image = value; Invalidate(); }
        }

        public virtual Padding IntelligentMargins
        {
            get { return _margins; }
            set { _margins = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (_image == null) return;

            int w = _image.Width, h = _image.Height;
            int[] srcX = { 0, _margins.Left, w - _margins.Right, w };
            int[] srcY = { 0, _margins.Top, h - _margins.Bottom, h };
            Rectangle c = ClientRectangle;
            int[] dstX = { c.Left, c.Left + _margins.Left, c.Right - _margins.Right, c.Right };
            int[] dstY = { c.Top, c.Top + _margins.Top, c.Bottom - _margins.Bottom, c.Bottom };

            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++)
                {
                    var src = Rectangle.FromLTRB(srcX[col], srcY[row], srcX[col + 1], srcY[row + 1]);
                    var dst = Rectangle.FromLTRB(dstX[col], dstY[row], dstX[col + 1], dstY[row + 1]);
                    if (src.Width > 0 && src.Height > 0 && dst.Width > 0 && dst.Height > 0)
                    {
                        e.Graphics.DrawImage(_image, dst, src, GraphicsUnit.Pixel);
                    }
                }
            }
        }
    }
}
