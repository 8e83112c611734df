/*
 * A panel that paints a one-pixel border in the thin border colour around its client area, over a
 * background cleared to the dialog colour. Default padding is 16 on every side and default margin
 * is zero. Outside design mode it enables double-buffered user painting and stores the border
 * colour as ForeColor. BackColor and ForeColor are hidden from the designer but still pass values
 * through to the base.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SolsaRel.Skinning.CustomPanel
{
    public class MyThinBorderColoredPanel : Panel, ISupportInitialize
    {
        protected override Padding DefaultMargin
        {
            get { return new Padding(0, 0, 0, 0); }
        }

        protected override Padding DefaultPadding
        {
            get { return new Padding(16, 16, 16, 16); }
        }

        public MyThinBorderColoredPanel()
        {
            // In design mode none of these styles are set and ForeColor keeps its default.
            if (!DesignModeHelper.IsDesignMode)
            {
                DoubleBuffered = true;
                // Painting background and foreground in one WM_PAINT, with user paint and double
                // buffering, reduces flicker. ResizeRedraw repaints the whole panel on resize, so
                // the border is redrawn at the new edges.
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                UpdateStyles();

                base.ForeColor = SkinHelper.FormElementThinBorderColor;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new Color BackColor { get { return base.BackColor; } set { base.BackColor = value; } }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Color ForeColor { get { return base.ForeColor; } set { base.ForeColor = value; } }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            this.Font = SkinHelper.DialogNormalControlFont;
            // Assigned after base creation so the dialog colour replaces any background the base
            // set.
            BackColor = SkinHelper.DialogBackgroundColor;
        }


        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Clearing with the dialog colour paints over the base background, so the fill never
            // depends on the current BackColor value.
            e.Graphics.Clear(SkinHelper.DialogBackgroundColor);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var pen = SkinHelper.GetUntranslatedPen(SkinHelper.FormElementThinBorderColor);
            var p = this.ClientRectangle;
            // a hack to avoid losing the right and bottom pixels
            p = new Rectangle(p.Location, new Size(p.Width - 1, p.Height - 1));
            e.Graphics.DrawRectangle(pen, p);
        }

        #region ISupportInitialize Members

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        #endregion
    }
}
