/*
 * A single-line panel that paints a gradient from sorted stop marks. While the cursor is over it,
 * it overlays an edit button and an optional delete button, and a left click raises WantEdit or
 * WantDelete. Painting, clicking and tooltips all go through doHitTest, which reads the current
 * cursor position instead of event arguments, so mouse move and leave only need to invalidate.
 * Tooltips are delayed: showToolTip records a target and restarts a System.Timers.Timer, and the
 * Elapsed handler moves back to the UI thread and shows the hint only if the cursor is still over
 * the same region.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using System.Timers;
using System.Windows.Forms.Design;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using Ralvenor.VoyagerLibrary.WinForms.Common;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomTextEdit;
using SolsaRel.Skinning.CustomTextEdit.Normal;
using SolsaRel.Specialized.Gradient.GradientSelection.Configuration;
using SolsaRel.Specialized.Gradient.GradientSelection.Frontend;

namespace SolsaRel.Specialized.Gradient.GradientEnterSingleLine
{
    [Designer(typeof(MySingleLineInputCustomerDesigner))]
    public class GradientEnterSingleLineControl : Panel
    {
        /// <summary>
        /// Stop marks sorted ascending by PercentagePosition; stays null until AddStopMarks is
        /// called, and the gradient helper is then given null.
        /// </summary>
        private List<GradientStopMark> _infos;
        private Color _backgroundColor;
        /// <summary>
        /// Makes sure the parent form's Leave handler is attached only once; it is set only after a
        /// form is found, so visibility changes that happen before parenting try again.
        /// </summary>
        private bool _connected;

        public GradientEnterSingleLineControl()
        {
            // Tooltip controller and timer are created only outside design mode; in design mode
            // OnPaint draws just a placeholder outline.
            if (!DesignModeHelper.IsDesignMode)
            {
                DoubleBuffered = true;
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                // With double-click interpretation off, a fast second click is not turned into a
                // double-click, so each click raises its own MouseClick.
                SetStyle(ControlStyles.StandardDoubleClick, false);
                SetStyle(ControlStyles.StandardClick, true);
                SetStyle(ControlStyles.Selectable, true);
                UpdateStyles();

                Enabled = true;
                Visible = true;
                TabStop = true;
                Cursor = Cursors.Hand;
                initiToolTipStuff();
            }

            // 30 matches the fixed height reported by MinimumSize and MaximumSize.
            Height = 30;
            BackColor = SkinHelper.DialogBackgroundColor;
        }

        [Description("Wird ausgelöst, wenn Benutzer den Verlauf bearbeiten möchte.")]
        public event EventHandler WantEdit;

        [Description("Wird ausgelöst, wenn Benutzer den Verlauf löschen möchte.")]
        public event EventHandler WantDelete;

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (!_connected)
            {
                // FindForm returns null while the control is not yet on a form; the next
                // visibility change then retries.
                var frm = FindForm();
                if (frm != null)
                {
                    _connected = true;
                    frm.Leave += form_Leave;
                }
            }
        }

        private void form_Leave(object sender, EventArgs e)
        {
            toolTipHandleFormLeave();
        }

        private void notifyWantEdit()
        {
            hideAllToolTips();

            // Copying the delegate to a local before the null check keeps a concurrent unsubscribe
            // from nulling it between check and call.
            var handler = WantEdit;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }

            // Repaint so the hover highlight reflects where the cursor is after the handlers have
            // run.
            Invalidate();
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);

            hideAllToolTips();
        }

        private void notifyWantDelete()
        {
            hideAllToolTips();

            var handler = WantDelete;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }

            Invalidate();
        }

        protected override Padding DefaultMargin
        {
            get { return MyTextEdit.DefMargin; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override Size MaximumSize
        {
            // The getter always reports width up to 16384 and height 30, whatever was passed to
            // the setter, which keeps the height fixed.
            get { return new Size(16384, 30); }
            set { base.MaximumSize = value; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Size MinimumSize
        {
            // Same fixed-height rule for the lower bound: at least 10 wide, exactly 30 high.
            get { return new Size(10, 30); }
            set { base.MinimumSize = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (DesignModeHelper.IsDesignMode)
            {
                doDrawDesignModePlaceholders(e.Graphics);
                return;
            }

            // One hit test per paint is shared by every drawing step so they agree. Order matters:
            // gradient first, translucent strip on it, buttons on the strip, border last on top.
            var hit = doHitTest();

            doDrawGradient(e.Graphics, hit);

            doDrawButtonsBackground(e.Graphics, hit);
            doDrawButtons(e.Graphics, hit);

            doDrawBorder(e.Graphics, hit);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            showHideToolTips();

            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            showHideToolTips();

            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            if (e.Button.HasFlag(MouseButtons.Left))
            {
                var hit = doHitTest();

                switch (hit)
                {
                    case HitLocation.OutsideControl:
                        break;

                    case HitLocation.Inside:
                    case HitLocation.ButtonEdit:
                        notifyWantEdit();
                        break;

                    case HitLocation.ButtonDelete:
                        notifyWantDelete();
                        break;

                    // Only reached for a HitLocation value without a case here.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        [DefaultValue(true)]
        public bool DeleteButtonVisible
        {
            get { return _deleteButtonVisible; }
            set
            {
                _deleteButtonVisible = value;
                Invalidate();
            }
        }

        private Point _prevMousePosition = Point.Empty;
        private bool _deleteButtonVisible = true;

        /// <summary>
        /// Null infos makes ToList throw. The list is copied, so later changes to the caller's
        /// sequence do not show. No Invalidate happens here, so the caller must trigger a repaint.
        /// </summary>
        public void AddStopMarks(IEnumerable<GradientStopMark> infos, Color backgroundColor)
        {
            _infos = infos.ToList();
            // List.Sort is not stable, so marks with equal positions may change order.
            _infos.Sort((x, y) => x.PercentagePosition.CompareTo(y.PercentagePosition));
            _backgroundColor = backgroundColor;
        }

        private void doDrawDesignModePlaceholders(
            Graphics graphics
            )
        {
            using (var brush = new HatchBrush(HatchStyle.DashedVertical, SystemColors.ControlDark))
            {
                using (var pen = new Pen(brush))
                {
                    // Area inside Padding, shrunk by one pixel so the one-pixel pen stays within
                    // it.
                    var borderRect = new Rectangle(
                        ClientRectangle.Left + Padding.Left, ClientRectangle.Top + Padding.Top,
                        ClientRectangle.Width - Padding.Horizontal, ClientRectangle.Height - Padding.Vertical);
                    borderRect.Inflate(-1, -1);

                    graphics.DrawRectangle(pen, borderRect);
                }
            }
        }

        private void doDrawGradient(Graphics graphics, HitLocation hit)
        {
            GradientDrawingHelper.DrawGradient(
                graphics, ClientRectangle, _infos == null ? null : _infos.ToArray(), _backgroundColor);
        }

        private void doDrawButtonsBackground(
            Graphics graphics, HitLocation hit)
        {
            if (hit == HitLocation.OutsideControl)
            {
                return;
            }

            // The strip starts one button gap left of the edit button. Example: Height 30, image
            // width 16 gives gap 7; with Width 200 the edit button sits at 154, so the strip
            // covers 147 to 200.
            var startLeft = getEditButtonRect(false).Left - getButtonDistance();
            var s = new Rectangle(startLeft, 0, Width - startLeft, Height);
            // Half-transparent white (alpha 128) so the gradient stays visible under the buttons.
            var backgroundBrush = SkinHelper.GetUntranslatedBrush(Color.FromArgb(128, Color.White));
            graphics.FillRectangle(backgroundBrush, s);
        }

        private void doDrawButtons(Graphics graphics, HitLocation hit)
        {
            if (hit == HitLocation.OutsideControl)
            {
                return;
            }

            var editImage = SkinningResourcesHolder.X57;
            var editRect = getEditButtonRect(false);
            var editColor =
                (hit == HitLocation.ButtonEdit) ?
                SkinHelper.IconSelectedColor : SkinHelper.IconNormalColor;
            // The button icon takes the selected colour only when the cursor is over that button's
            // widened hit area.
            var editAttributes = ImageColorizer.GetColoredAttributes(editColor);
            graphics.DrawImage(editImage, editRect, 0, 0, editImage.Width, editImage.Height,
                               GraphicsUnit.Pixel, editAttributes);

            if (_deleteButtonVisible)
            {
                var deleteImage = SkinningResourcesHolder.X58;
                var deleteRect = getDeleteButtonRect(false);
                var deleteColor =
                    (hit == HitLocation.ButtonDelete) ?
                    SkinHelper.IconSelectedColor : SkinHelper.IconNormalColor;
                var deleteAttributes = ImageColorizer.GetColoredAttributes(deleteColor);
                graphics.DrawImage(
                    deleteImage, deleteRect, 0, 0, deleteImage.Width, deleteImage.Height,
                    GraphicsUnit.Pixel, deleteAttributes);
            }
        }

        private void doDrawBorder(Graphics graphics, HitLocation hit)
        {
            var hovered = (hit != HitLocation.OutsideControl);
            var borderColor =
                hovered ?
                    SkinHelper.DialogTextBoxHoverBorderColor :
                    SkinHelper.DialogTextBoxNormalBorderColor;
            // One is subtracted because DrawRectangle covers width+1 by height+1 pixels and would
            // otherwise clip the right and bottom edges.
            var borderRect = new Rectangle(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width - 1,
                                           ClientRectangle.Height - 1);

            graphics.DrawRectangle(SkinHelper.GetUntranslatedPen(borderColor), borderRect);
        }

        private int getButtonDistance()
        {
            var editImage = SkinningResourcesHolder.X57;
            // Gap that centres the image vertically; it also serves as the horizontal spacing
            // between the buttons and from the right edge.
            var distance = (Height - editImage.Width) / 2;
            return distance;
        }

        /// <summary>
        /// With the delete button visible, the edit button sits two gaps and two images from the
        /// right edge (154 in the Width 200 example). With it hidden, the edit button takes the
        /// rightmost slot that delete would use.
        /// </summary>
        private Rectangle getEditButtonRect(bool forHitTesting)
        {
            if (_deleteButtonVisible)
            {
                var editImage = SkinningResourcesHolder.X57;
                var distance = getButtonDistance();

                var editLocation =
                    new Point(
                        Width - distance - editImage.Width - distance - editImage.Width,
                        (Height - editImage.Width) / 2);

                var e = new Rectangle(editLocation, editImage.Size);
                if (forHitTesting)
                {
                    return makeHitTestButtonRect(e);
                }
                return e;
            }
            return coreGetDeleteButtonRect(forHitTesting);
        }

        private Rectangle getDeleteButtonRect(bool forHitTesting)
        {
            if (!_deleteButtonVisible)
            {
                // An empty rectangle contains no point, so doHitTest can never report ButtonDelete
                // while it is hidden.
                return Rectangle.Empty;
            }

            return coreGetDeleteButtonRect(forHitTesting);
        }

        private Rectangle coreGetDeleteButtonRect(bool forHitTesting)
        {
            var deleteImage = SkinningResourcesHolder.X58;
            var distance = (Height - deleteImage.Width) / 2;

            // Rightmost slot: one gap from the right edge (200-7-16 = 177 in the example).
            var deleteLocation =
                new Point(
                    Width - distance - deleteImage.Width,
                    (Height - deleteImage.Width) / 2);

            var d = new Rectangle(deleteLocation, deleteImage.Size);
            if (forHitTesting)
            {
                return makeHitTestButtonRect(d);
            }
            return d;
        }

        /// <summary>
        /// Widens a button to the full control height and by half a gap on each side, with integer
        /// division. For gap 7: left moves by 7/2=3 and width grows by 14/2=7. The edit area
        /// becomes 151–174 and the delete area 174–197 in the example, adjacent without overlap.
        /// </summary>
        private Rectangle makeHitTestButtonRect(Rectangle rectangle)
        {
            return new Rectangle(
                rectangle.Left - getButtonDistance() / 2, 0,
                rectangle.Width + 2 * getButtonDistance() / 2, Height);
        }

        private HitLocation doHitTest()
        {
            // Control.MousePosition is in screen coordinates; converting it lets this be called
            // from paint and timer code with no mouse event at hand.
            var mousePosition = PointToClient(MousePosition);
            if (!ClientRectangle.Contains(mousePosition))
            {
                return HitLocation.OutsideControl;
            }

            // Edit is checked before delete; when delete is hidden, both rectangles would be the
            // same slot, and edit wins.
            var editRect = getEditButtonRect(true);
            if (editRect.Contains(mousePosition))
            {
                return HitLocation.ButtonEdit;
            }

            var deleteRect = getDeleteButtonRect(true);
            if (deleteRect.Contains(mousePosition))
            {
                return HitLocation.ButtonDelete;
            }

            return HitLocation.Inside;
        }

        [DefaultValue(true)]
        public bool UseToolTips { get; set; } = true;

        #region Tootip-Zeug (siehe auch in GradientSelection-Control)

        /// <summary>
        /// The timer waits the controller's InitialDelay. System.Timers.Timer raises Elapsed on a
        /// worker thread, which is why the handler marshals back to the control.
        /// </summary>
        private void initiToolTipStuff()
        {
            UseToolTips = true;

            _toolTipController = new ToolTipController();
            _mouseMoveTimer = new System.Timers.Timer(_toolTipController.InitialDelay);
            _mouseMoveTimer.Elapsed += mouseMoveTimer_Elapsed;
        }

        private void showHideToolTips()
        {
            if (!UseToolTips)
            {
                return;
            }

            var hit = doHitTest();
            switch (hit)
            {
                case HitLocation.OutsideControl:
                    // Resetting the previous location makes re-entry count as a change, so the
                    // tooltip is scheduled again.
                    _prevToolTipHitLocation = HitLocation.OutsideControl;
                    _toolTipController.HideHint();
                    return;

                case HitLocation.Inside:
                    showToolTip(hit, "Bearbeiten");
                    return;

                case HitLocation.ButtonEdit:
                    showToolTip(hit, "Bearbeiten");
                    return;

                case HitLocation.ButtonDelete:
                    showToolTip(hit, "Löschen");
                    return;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void showToolTip(HitLocation hit, string text)
        {
            // Restarts only when the region changed or the cursor moved beyond the wasMoved
            // tolerance. Small jitter therefore keeps the running countdown instead of postponing
            // the hint again and again.
            if (_prevToolTipHitLocation != hit || wasMoved(_prevMousePosition, MousePosition))
            {
                _toolTipController.HideHint();

                _prevToolTipHitLocation = hit;
                _prevMousePosition = MousePosition;

                _showToolTipHit = hit;
                _showToolTipText = text;
                _showToolTipPosition = MousePosition;

                // Stop followed by Start restarts the full delay from now.
                _mouseMoveTimer.Stop();
                _mouseMoveTimer.Start();
            }
        }

        private void mouseMoveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first makes each scheduled tooltip fire at most once despite the timer's
            // auto-reset.
            _mouseMoveTimer.Stop();
            FormHelper.SyncOrAsyncInvoke(this, AsyncMode.WaitForFinish, new MethodInvoker(() =>
            {
                // Runs on the UI thread and tests again, so no hint appears if the cursor has left
                // the region during the delay.
                if (doHitTest() == _showToolTipHit)
                {
                    _toolTipController.ShowHint(_showToolTipText, _showToolTipPosition);
                }
            }));
        }

        private static bool wasMoved(Point prevMousePosition, Point mousePosition)
        {
            // Each position becomes a 6×6 square. Example: prev (100,100) gives x 97–103. Now
            // (105,100) gives 102–108, which intersects, so not moved. At (106,100) the left edge
            // 103 equals prev's exclusive right edge, so there is no intersection and it counts as
            // moved. Any coordinate change of 6 or more is movement.
            var prev = makeRect(prevMousePosition, 3);
            var now = makeRect(mousePosition, 3);
            var b = !prev.IntersectsWith(now);
            return b;
        }

        private static Rectangle makeRect(Point point, int corona)
        {
            return new Rectangle(point.X - corona, point.Y - corona, corona * 2, corona * 2);
        }

        private void hideAllToolTips()
        {
            // Stopping the timer too keeps a pending countdown from popping up a hint after the
            // click or focus loss.
            _mouseMoveTimer.Stop();
            _toolTipController.HideHint();
        }

        private void toolTipHandleFormLeave()
        {
            hideAllToolTips();
        }

        private ToolTipController _toolTipController;
        /// <summary>
        /// Region that last scheduled a tooltip; compared in showToolTip to detect region changes.
        /// </summary>
        private HitLocation _prevToolTipHitLocation;
        private System.Timers.Timer _mouseMoveTimer;

        /// <summary>
        /// Snapshot of what the pending timer should show, read on the UI thread when it elapses.
        /// </summary>
        private string _showToolTipText;
        private Point _showToolTipPosition;
        private HitLocation _showToolTipHit;

        #endregion
    }
}
