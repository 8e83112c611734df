/*
 * A WinForms panel that paints a gradient bar with its stop marks and turns mouse and key input
 * into stop-mark actions. The shared state is the `_infos` list of stop-mark wrappers, kept in
 * ascending percentage-position order. The painters and every hit test read it, together with the
 * current Width. Mouse events are hit-tested against that list and handed to a HitTestController,
 * and arrow keys move between marks through the same controller. Adding, editing and deleting
 * marks change the list, repaint at once and then raise NeedUpdateUI, while Height is pinned to a
 * fixed total height.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using SolsaRel.Skinning;
using SolsaRel.Specialized.Gradient.GradientSelection.BackendBase;
using SolsaRel.Specialized.Gradient.GradientSelection.BackendInfos;
using SolsaRel.Specialized.Gradient.GradientSelection.BackendPainters;
using SolsaRel.Specialized.Gradient.GradientSelection.BackendViewInfos;
using SolsaRel.Specialized.Gradient.GradientSelection.Configuration;
using SolsaRel.Skinning.CustomTextEdit;

namespace SolsaRel.Specialized.Gradient.GradientSelection.Frontend
{
    [Designer(
        typeof(MySingleLineInputCustomerDesigner)
        )]
    public partial class GradientSelectionControl : Panel
    {
        /// <summary>
        /// Win32 WM_SETFOCUS message id, intercepted in WndProc.
        /// </summary>
        private const int WMSetfocus = 0x0007;

        private readonly HitTestController _hitTestController;

        /// <summary>
        /// Stays null until AddStopMarks or AddNewStopMark runs; SortStopMarks and DeleteStopMark
        /// use it without a null check, so a list must exist before they are called.
        /// </summary>
        private List<BackendStopMarkWrapper> _infos;

        public GradientSelectionControl()
        {
            // Custom styles apply only at runtime; in the designer the panel keeps default
            // painting and OnPaint draws just a dashed outline.
            if (!DesignModeHelper.IsDesignMode)
            {
                DoubleBuffered = true;
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.StandardDoubleClick, true);
                SetStyle(ControlStyles.StandardClick, true);
                SetStyle(ControlStyles.Selectable, true);
                UpdateStyles();
                Enabled = true;
                Visible = true;
                TabStop = true;
            }

            // Goes through the hiding Height property below, which stores TotalHeight whatever
            // value is assigned.
            Height = BackendDimensions.DimensionInfos.TotalHeight;
            BackColor = SkinHelper.DialogBackgroundColor;
            // The controller keeps a reference to this control and is created last, once size and
            // colors are set.
            _hitTestController = new HitTestController(this);
        }

        protected override Padding DefaultMargin
        {
            // A zero margin lets layout place the control flush against its neighbours.
            get { return new Padding(0, 0, 0, 0); }
        }

        public void SelectAndFocus()
        {
            Select();
            Focus();
        }

        /// <summary>
        /// Replaces any existing list; each wrapper starts in state None with no tag, and passing
        /// no marks leaves an empty list that SelectFirst then skips.
        /// </summary>
        public void AddStopMarks(params GradientStopMark[] infos)
        {
            _infos = infos.Select(info => new BackendStopMarkWrapper
                                              {
                                                  UnderlyingStopMark = info,
                                                  State = StopMarkState.None,
                                                  Tag = null
                                              }).ToList();
            // Sorting comes before SelectFirst so that the first mark selected is the one with the
            // lowest position.
            SortStopMarks();
            SelectFirst();
        }

        /// <summary>
        /// Returns the underlying marks in the current list order, and an empty array rather than
        /// null when no list exists yet.
        /// </summary>
        public GradientStopMark[] GetStopMarks()
        {
            if (_infos != null)
            {
                return _infos.Select(i => i.UnderlyingStopMark).ToArray();
            }
            return new GradientStopMark[0];
        }

        protected override void OnPaintBackground(PaintEventArgs args)
        {
            base.OnPaintBackground(args);
            // Fills only the clip rectangle with the skin's dialog color, so partial repaints stay
            // cheap.
            args.Graphics.FillRectangle(SkinHelper.GetUntranslatedBrush(SkinHelper.DialogBackgroundColor), args.ClipRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (DesignModeHelper.IsDesignMode)
            {
                using (HatchBrush hb = new HatchBrush(HatchStyle.DashedVertical, SystemColors.ControlDark))
                {
                    using (Pen pen = new Pen(hb))
                    {
                        Rectangle rect;
                        {
                            Rectangle cr = ClientRectangle;
                            // Client area minus padding, shrunk by one pixel so the pen's right
                            // and bottom edges stay visible: 200x40 with no padding gives
                            // 1,1,198,38, drawn out to x=199 and y=39.
                            rect = new Rectangle(cr.Left + Padding.Left,
                                                 ClientRectangle.Top + Padding.Top,
                                                 ClientRectangle.Width - Padding.Horizontal,
                                                 ClientRectangle.Height - Padding.Vertical);
                        }
                        rect.Inflate(-1, -1);
                        e.Graphics.DrawRectangle(pen, rect);
                    }
                }
            }
            else
            {
                // The gradient is drawn first and the marks on top of it; both painters receive
                // the list, which may still be null.
                GradientPainter.Paint(e.Graphics, e.ClipRectangle, Width, _infos);
                AllStopMarksPainter.Paint(e.Graphics, e.ClipRectangle, Width, _infos);
            }
        }


        protected override void WndProc(ref Message m)
        {
            // WM_SETFOCUS is answered by selecting the control and is not passed to the base
            // window procedure.
            if (m.Msg == WMSetfocus)
            {
                Select();

                m.Result = IntPtr.Zero;
            }
            else base.WndProc(ref m);
        }

        public event EventHandler NeedUpdateUI;

        internal void NotifyNeedUpdateUI()
        {
            // Copying the delegate keeps a handler that unsubscribes between the check and the
            // call from causing a null invocation.
            EventHandler tmp = NeedUpdateUI;
            if (tmp != null)
                tmp(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every command key is also fed to OnKeyDown, because arrow keys are otherwise taken by
        /// dialog navigation before KeyDown is raised. A key handled there is consumed; for the
        /// others the dialog keeps its own handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var keyArgs = new KeyEventArgs(keyData);
            OnKeyDown(keyArgs);
            if (keyArgs.Handled)
                return true;

            return base.ProcessCmdKey(ref msg, keyData);
        }
    }

    public partial class GradientSelectionControl
    {
        /// <summary>
        /// Reports 0 while no list exists.
        /// </summary>
        public int ElementCount
        {
            get
            {
                if (_infos != null)
                {
                    return _infos.Count;
                }
                return 0;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Each mouse handler hit-tests the point against the current marks and Width and
            // passes the result on; the controller decides what changes.
            HitTestResult hitTestResult = FullViewInfo.HitTest(e.Location, _infos, Width);
            _hitTestController.NotifyMouseMove(hitTestResult);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _hitTestController.NotifyMouseLeave();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // A left click selects and focuses the control before the hit result is forwarded, so
            // arrow keys work right after clicking.
            if (e.Button == MouseButtons.Left)
            {
                Select();
                Focus();
            }
            HitTestResult hitTestResult = FullViewInfo.HitTest(e.Location, _infos, Width);
            _hitTestController.NotifyMouseClick(hitTestResult, e.Button);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            if (e.Button == MouseButtons.Left)
            {
                Select();
                Focus();
            }
            HitTestResult hitTestResult = FullViewInfo.HitTest(e.Location, _infos, Width);
            _hitTestController.NotifyMouseDoubleClick(hitTestResult, e.Button);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            HitTestResult hitTestResult = FullViewInfo.HitTest(e.Location, _infos, Width);
            _hitTestController.NotifyMouseDown(hitTestResult, e.Button);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            HitTestResult hitTestResult = FullViewInfo.HitTest(e.Location, _infos, Width);
            _hitTestController.NotifyMouseUp(hitTestResult);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Arrows are handled only with two or more marks; otherwise Handled stays false and
            // ProcessCmdKey lets the dialog use the key. Each call passes a fresh array copy of
            // the list.
            if (_infos != null && _infos.Count > 1)
            {
                if (e.KeyCode == Keys.Left)
                {
                    _hitTestController.KeyboardGoLeft(_infos.ToArray());
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Right)
                {
                    _hitTestController.KeyboardGoRight(_infos.ToArray());
                    e.Handled = true;
                }
            }
        }

        public void SelectFirst()
        {
            if (_infos != null)
            {
                if (_infos.Count > 0)
                {
                    // With a sorted list, the first array element is the mark with the lowest
                    // position.
                    _hitTestController.KeyboardGoFirst(_infos.ToArray());
                }
            }
        }

        /// <summary>
        /// Any assigned value is ignored and TotalHeight is stored instead; the attributes keep the
        /// property out of designer serialization, the property grid and IntelliSense.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new int Height
        {
            get
            {
                return BackendDimensions.DimensionInfos.TotalHeight;
            }
            set
            {
                base.Height = BackendDimensions.DimensionInfos.TotalHeight;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Size MinimumSize
        {
            get
            {
                // The minimum width is 10 and the maximum 16384, and both heights equal
                // TotalHeight, so only the width can change.
                return new Size(10, BackendDimensions.DimensionInfos.TotalHeight);
            }
            set
            {
                base.MinimumSize = new Size(10, BackendDimensions.DimensionInfos.TotalHeight);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Size MaximumSize
        {
            get
            {
                return new Size(16384, BackendDimensions.DimensionInfos.TotalHeight);
            }
            set
            {
                base.MaximumSize = new Size(16384, BackendDimensions.DimensionInfos.TotalHeight);
            }
        }
    }

    public partial class GradientSelectionControl
    {
        /// <summary>
        /// Removes every wrapper that IsEqualTo reports as equal, not just the first one found.
        /// Invalidate followed by Update repaints synchronously before subscribers are notified.
        /// </summary>
        internal void DeleteStopMark(BackendStopMarkWrapper stopMark)
        {
            _infos.RemoveAll(i => i.IsEqualTo(stopMark));
            Invalidate();
            Update();
            NotifyNeedUpdateUI();
        }

        public event EventHandler<DoEditStopMarkEventArgs> DoEditStopMark;

        /// <summary>
        /// Raises DoEditStopMark with the underlying mark; a handler may replace args.StopMark or
        /// set Handled. The wrapper adopts args.StopMark when Handled is set or WasChanged reports
        /// a difference, and only then repaints and notifies.
        /// </summary>
        internal void EditStopMark(BackendStopMarkWrapper stopMark)
        {
            DoEditStopMarkEventArgs args = new DoEditStopMarkEventArgs(stopMark.UnderlyingStopMark);
            EventHandler<DoEditStopMarkEventArgs> tmp = DoEditStopMark;
            if (tmp != null)
                tmp(this, args);

            if (args.Handled || stopMark.WasChanged(args.StopMark))
            {
                stopMark.UnderlyingStopMark = args.StopMark;
                Invalidate();
                Update();
                NotifyNeedUpdateUI();
            }
        }

        /// <summary>
        /// Creates the list if needed and adds a black mark at the given position, with no range
        /// check here. Sorting places it in order: marks at 0 and 100 plus a new mark at 50 become
        /// 0, 50, 100.
        /// </summary>
        public void AddNewStopMark(float percentagePosition)
        {
            if (_infos == null)
                _infos = new List<BackendStopMarkWrapper>();
            _infos.Add(new BackendStopMarkWrapper
                           {
                               UnderlyingStopMark = new GradientStopMark
                                                        {
                                                            Color = Color.Black,
                                                            PercentagePosition = percentagePosition
                                                        }
                           });
            SortStopMarks();
            Invalidate();
            Update();

            NotifyNeedUpdateUI();
        }

        public void SortStopMarks()
        {
            // Sorts ascending by PercentagePosition using float CompareTo. List.Sort is not
            // stable, so marks sharing a position may swap places.
            _infos.Sort((x, y) => x.UnderlyingStopMark.PercentagePosition.CompareTo(y.UnderlyingStopMark.PercentagePosition));
        }
    }
}
