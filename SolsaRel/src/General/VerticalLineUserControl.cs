/*
 * A control that is always 2 pixels wide and draws a single vertical line down its left edge over
 * a transparent fill. At run time it uses double-buffered user painting with skin colors from
 * SkinHelper. In design mode it keeps the default styles and paints with system colors and
 * short-lived brushes and pens.
 */
#region

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning;

#endregion

namespace SolsaRel.General
{
    public class VerticalLineUserControl : Control
    {
        public VerticalLineUserControl()
        {
            // In design mode the double-buffered user-paint setup below is skipped.
            if (DesignModeHelper.IsDesignMode)
                return;

            // Together these styles route all painting through the paint handlers into a buffer.
            // ResizeRedraw repaints the whole line when the height changes.
            DoubleBuffered = true;
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();

            Enabled = true;
            Visible = true;
            TabStop = false;
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color BackColor
        {
            get { return Color.Transparent; }
            set { base.BackColor = Color.Transparent; }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Size MinimumSize
        {
            // The minimum and maximum getters return fixed sizes whatever was set, so layout keeps
            // the control 2 pixels wide with a height between 2 and 16384.
            get { return new Size(2, 2); }
            set { base.MinimumSize = value; }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Size MaximumSize
        {
            get { return new Size(2, 16384); }
            set { base.MaximumSize = value; }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool TabStop
        {
            get { return false; }
            set { base.TabStop = false; }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            clear(e.Graphics);
        }

        /// <summary>
        /// Fills the client area with BackColor, which is always transparent. Design mode uses a
        /// brush it disposes at once; run time uses a brush from SkinHelper.
        /// </summary>
        private void clear(Graphics g)
        {
            if (DesignModeHelper.IsDesignMode)
            {
                using (var green = new SolidBrush(BackColor))
                {
                    g.FillRectangle(green, ClientRectangle);
                }
            }
            else
            {
                g.FillRectangle(SkinHelper.GetUntranslatedBrush(BackColor), ClientRectangle);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            clear(e.Graphics);
            // Only the left pixel column is drawn, from top to bottom: in the dark system control
            // color in design mode and in the skin's top line color at run time.
            if (DesignModeHelper.IsDesignMode)
            {
                using (var p = new Pen(SystemColors.ControlDark))
                {
                    e.Graphics.DrawLine(p, ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Left, ClientRectangle.Bottom);
                }
            }
            else
            {
                e.Graphics.DrawLine(SkinHelper.GetUntranslatedPen(SkinHelper.LineColorTop), ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Left, ClientRectangle.Bottom);
            }
        }
    }
}
