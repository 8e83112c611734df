/*
 * Shows a fixed-height white preview of a search-result-style snippet: an underlined title, an
 * address line and a wrapped description, each in its own color and font. Initialize stores the
 * three texts and repaints at once. OnPaint draws a one-pixel border, insets 8 pixels and passes
 * the texts to drawLines. drawLines stacks them top to bottom by shrinking one shared bounds
 * rectangle. In the designer, built-in sample text is painted instead.
 */
#region

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning;

#endregion

namespace SolsaRel.Specialized.Custom {
    public class GooglePreviewControl : Control {
        private const string DummyLine1 = "Ralvenor Producer";
        private const string DummyLine2 = "www.cms-preview.example";
        private const string DummyLine3And4 =
            "Mit Ralvenor Producer, dem Desktop CMS für Windows, können Firmen und Agenturen professionelle Websites für sich oder andere erstellen.";
        /// <summary>
        /// Height in pixels that Height, MinimumSize and MaximumSize all pin the control to.
        /// </summary>
        public const int MyHeight = 88;
        private string _line1;
        private string _line2;
        private string _line3And4;

        protected override Padding DefaultPadding {
            get { return new Padding(0, 0, 0, 0); }
        }

        public GooglePreviewControl() {
            // Double-buffering styles are set only outside the designer, and UpdateStyles applies
            // them.
            if(!DesignModeHelper.IsDesignMode) {
                DoubleBuffered = true;
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.UserPaint
                         | ControlStyles.OptimizedDoubleBuffer, true);
                UpdateStyles();
            }

            BackColor = Color.White;

            // Goes through the new Height property, whose setter ignores the value and writes
            // MyHeight to base.Height.
            Height = MyHeight;
        }

        /// <summary>
        /// Hides the base Height from the designer and the property grid; the setter discards any
        /// value, so the height cannot change.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new int Height { get { return MyHeight; } set { base.Height = MyHeight; } }

        /// <summary>
        /// Together with MaximumSize this allows widths from 10 to 16384 while the height stays at
        /// MyHeight.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override Size MinimumSize { get { return new Size(10, MyHeight); } set { base.MinimumSize = new Size(10, MyHeight); }}

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Size MaximumSize { get { return new Size(16384, MyHeight); } set { base.MaximumSize = new Size(16384, MyHeight); } }

        /// <summary>
        /// Null or whitespace texts are allowed; drawLines skips them.
        /// </summary>
        public void Initialize(string line1, string line2, string line3And4) {
            _line1 = line1;
            _line2 = line2;
            _line3And4 = line3And4;

            Refresh();
        }

        protected override void OnPaintBackground(PaintEventArgs e) {
            base.OnPaintBackground(e);

            // A transparent BackColor keeps the base background; any other BackColor is overridden
            // with white.
            if(BackColor == Color.Transparent) return;
            e.Graphics.Clear(Color.White);
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);

            e.Graphics.Clear(Color.White);

            using(var thinPen = new Pen(SkinHelper.FormElementThinBorderColor)) {
                var rectangle = ClientRectangle;
                // DrawRectangle's outline reaches one pixel past the given size, so shrinking by
                // one keeps the right and bottom edges inside the control.
                rectangle.Width -= 1;
                rectangle.Height -= 1;
                e.Graphics.DrawRectangle(thinPen, rectangle);
            }

            var rect = ClientRectangle;
            // For a 300x88 control the text area becomes 284x72, starting at (8,8).
            rect.Inflate(-8, -8);

            if(DesignModeHelper.IsDesignMode) {
                drawLines(e.Graphics, rect, DummyLine1, DummyLine2, DummyLine3And4);
                return;
            }
            drawLines(e.Graphics, rect, _line1, _line2, _line3And4);
        }

        /// <summary>
        /// Each drawLine call moves bounds below what it drew, so a skipped empty line leaves no
        /// gap and the following lines move up.
        /// </summary>
        private static void drawLines(IDeviceContext graphics, Rectangle bounds, string line1, string line2, string line3And4) {
            if(!string.IsNullOrWhiteSpace(line1)) {
                drawLine(graphics, ref bounds, line1, Color.FromArgb(30, 15, 190),
                    new Font("Segoe UI", 17, FontStyle.Underline, GraphicsUnit.Pixel), false, -5, -6);
            }

            if(!string.IsNullOrWhiteSpace(line2)) {
                drawLine(graphics, ref bounds, line2, Color.FromArgb(0, 102, 33), new Font("Segoe UI", 14, GraphicsUnit.Pixel), false, 0, 1);
            }

            if(!string.IsNullOrWhiteSpace(line3And4)) {
                drawLine(graphics, ref bounds, line3And4, Color.FromArgb(68, 68, 68), new Font("Segoe UI", 13, GraphicsUnit.Pixel), true, 0, 0);
            }
        }

        /// <summary>
        /// Draws the text offset by distTop, then advances bounds by the measured height plus
        /// distBottom. If the measured height is 19 and distBottom is 1, bounds.Y moves down 20 and
        /// the height shrinks by 20.
        /// </summary>
        private static void drawLine(IDeviceContext graphics, ref Rectangle bounds, string text, Color color, Font font, bool allowMultiLine,
                                     int distTop, int distBottom) {
            // The font is disposed here, so each caller passes a fresh Font.
            using(font) {
                TextFormatFlags format = TextFormatFlags.NoPadding | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.EndEllipsis |
                                         (allowMultiLine ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine);
                // Measured without a width limit, so the advance is one line's height even when
                // WordBreak wraps; only the last text is drawn multi-line.
                var textSize = TextRenderer.MeasureText(text, font);

                // A negative distTop, as with the title's -5, lifts the text into the padding and
                // adds 5 to the height available.
                var textBounds = new Rectangle(bounds.X, bounds.Y + distTop, bounds.Width, bounds.Height - distTop);
                TextRenderer.DrawText(graphics, text, font, textBounds, color, format);

                bounds = new Rectangle(bounds.X, bounds.Y + textSize.Height + distBottom, bounds.Width, bounds.Height - (textSize.Height + distBottom));
            }
        }
    }
}
