using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Svg;

namespace SolsaRel.Skinning.CustomPictureBox
{
    /// <summary>
    /// Shows a vector image at DrawImageSize, centred, on ImageBackColor; the image is drawn in
    /// ImageForeColor. The DevExpress stand-in's SvgImage carries no drawing, so only the
    /// background is painted.
    /// </summary>
    public class MySimpleSvgPictureControl : Control
    {
        public MySimpleSvgPictureControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }

        public SvgImage SvgImage { get; set; }

        public Size DrawImageSize { get; set; }

        public Color ImageBackColor { get; set; }

        public Color ImageForeColor { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var bounds = new Rectangle(
                (ClientSize.Width - DrawImageSize.Width) / 2,
                (ClientSize.Height - DrawImageSize.Height) / 2,
                DrawImageSize.Width,
                DrawImageSize.Height);
            e.Graphics.FillRectangle(SkinHelper.GetUntranslatedBrush(ImageBackColor), bounds);
        }
    }
}
