/*
 * Draws a single horizontal row of selectable color swatches, one per BaseVariantInfo, with an
 * optional plus icon after the last one. Mouse clicks, right clicks, Ctrl-clicks and, when
 * AllowKeyboard is on, the Left and Right keys all turn a pixel position or a key into a variant
 * index, and selection changes go through SetActiveVariant. Every variant slot is the normal frame
 * image's width plus DistanceX, so hit testing, painting and GetPlusRect all rely on that same
 * spacing. The lazily built UICache holds the skin images, and the frame image fixes the control's
 * height and minimum width. Each public event is suppressed while EventsPaused is true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.Utils;
using SolsaRel.General;
using SolsaRel.Skinning;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.Configuration;
using SolsaRel.Specialized.ImageEditor.ImageSelection;

namespace SolsaRel.Specialized.LayoutDesigner.VariantSelectionBase
    {
    public class NewWebsiteVariantHorizontalSelectionControl : Control, IEventPausable
        {
        /// <summary>
        /// Both paddings are the same, so the color area keeps its size whether or not a swatch is
        /// selected or hovered.
        /// </summary>
        private static readonly Padding ColorPaddingNormal = new Padding(5);
        private static readonly Padding ColorPaddingSelected = new Padding(5);
        /// <summary>
        /// Gap in pixels between two swatches; each slot is the frame width plus this value.
        /// </summary>
        private const int DistanceX = 1;
        /// <summary>
        /// Gap in pixels between the last swatch and the plus icon, used in place of DistanceX.
        /// </summary>
        private const int DistancePlusX = 5;

        /// <summary>
        /// Win32 WM_SETFOCUS message id, intercepted in WndProc.
        /// </summary>
        private const int WMSetfocus = 0x0007;

        private readonly ToolTipController _toolTip;

        private bool _allowKeyboard;
        private const int StartOffsetX = 0;
        private const int StartOffsetY = 0;

        /// <summary>
        /// Index into _variants of the selected swatch, or -1 when nothing is selected.
        /// </summary>
        private int _activeVariantIndex = -1;
        /// <summary>
        /// True while the pointer is over the plus icon; it picks the hover image for the icon when
        /// painting.
        /// </summary>
        private bool _hoverAdd;
        /// <summary>
        /// Index of the swatch whose tooltip is currently shown, or -1; it keeps the same hint from
        /// being shown again on every mouse move.
        /// </summary>
        private int _hoverIndex = -1;

        private UICache _uiCache;

        private readonly List<BaseVariantInfo> _variants = new List<BaseVariantInfo>();

        public NewWebsiteVariantHorizontalSelectionControl()
            {
            // In design mode no styles are set and no tooltip controller is created, so _toolTip
            // stays null there.
            if (!DesignModeHelper.IsDesignMode)
                {
                DoubleBuffered = true;
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.StandardDoubleClick, false);
                SetStyle(ControlStyles.StandardClick, true);

                UpdateStyles();

                Enabled = true;
                Visible = true;
                TabStop = true;

                _toolTip = new ToolTipController();
                _toolTip.ConfigureMetrics();

                AddIconToolTipText = SkinningResources.SR_New;
                }
            ShowAddIcon = true;
            }

        #region IEventPausable Members

        public bool EventsPaused { get; set; }

        #endregion

        /// <summary>
        /// Created on first use, so the skin images load only once the control needs them.
        /// </summary>
        private UICache uiCache
            {
            get { return _uiCache ?? (_uiCache = new UICache(this)); }
            }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedIndex
            {
            [DebuggerStepThrough]
            get { return _activeVariantIndex; }
            }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AllowKeyboard
            {
            [DebuggerStepThrough]
            get { return _allowKeyboard; }
            [DebuggerStepThrough]
            set
                {
                _allowKeyboard = value;
                // Turning this on makes the control focusable and a tab stop, which WndProc and
                // OnKeyDown depend on for keyboard navigation.
                if (value)
                    {
                    SetStyle(ControlStyles.Selectable, true);
                    TabStop = true;
                    UpdateStyles();
                    }
                else
                    {
                    SetStyle(ControlStyles.Selectable, false);
                    TabStop = false;
                    UpdateStyles();
                    }
                }
            }

        public bool ShowAddIcon { [DebuggerStepThrough]
        get; [DebuggerStepThrough]
        set; }

        protected string AddIconToolTipText { [DebuggerStepThrough]
        get; [DebuggerStepThrough]
        set; }

        /// <summary>
        /// Always false in design mode, whatever the index holds.
        /// </summary>
        public bool HasSelectedVariant
            {
            [DebuggerStepThrough]
            get
                {
                if (DesignModeHelper.IsDesignMode) return false;

                return _activeVariantIndex >= 0;
                }
            }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int VariantCount
            {
            [DebuggerStepThrough]
            get { return _variants.Count; }
            }

        /// <summary>
        /// The minimum size is one frame image, so the control never shrinks below a single swatch.
        /// </summary>
        public override Size MinimumSize
            {
            [DebuggerStepThrough]
            get { return new Size(uiCache.VariantenRahmen.Width, uiCache.VariantenRahmen.Height); }
            [DebuggerStepThrough]
            set { base.MinimumSize = value; }
            }

        /// <summary>
        /// Height is pinned to the frame image height, so the control can only grow sideways.
        /// </summary>
        public override Size MaximumSize
            {
            [DebuggerStepThrough]
            get { return new Size(16384, uiCache.VariantenRahmen.Height); }
            [DebuggerStepThrough]
            set { base.MaximumSize = value; }
            }

        public event EventHandler<SelectedVariantChangedEventArgs> SelectedVariantChanged;

        public event EventHandler<SelectedVariantChangingEventArgs> SelectedVariantChanging;

        public event EventHandler<VariantSpecialClickEventArgs> VariantSpecialClick;

        public event EventHandler<VariantRightClickEventArgs> RightClick;

        public event EventHandler AddIconClicked;


        /// <summary>
        /// Returns null when nothing is selected or the stored index lies outside the list.
        /// </summary>
        public BaseVariantInfo GetSelectedVariant()
            {
            if (_activeVariantIndex >= 0 && _activeVariantIndex <= _variants.Count - 1)
                return _variants[_activeVariantIndex];
            return null;
            }

        /// <summary>
        /// Reads the current cursor position, not an event location, so it also works from code
        /// that has no mouse event arguments, such as checkUnhover.
        /// </summary>
        private bool isMouseOverAdd()
            {
            var location = PointToClient(MousePosition);

            return uiCache.GetPlusRect().IntersectsWith(new Rectangle(location.X, location.Y, DistanceX, 1));
            }

        [SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework",
            MessageId = "System.Windows.Forms.Message.set_Result")]
        protected override void WndProc(ref Message m)
            {
            // With keyboard support on, focus messages are turned into a Select() call and marked
            // handled instead of passing to the base window procedure.
            if (m.Msg == WMSetfocus && AllowKeyboard)
                {
                Select();
                m.Result = IntPtr.Zero;
                }
            else
                base.WndProc(ref m);
            }

        /// <summary>
        /// Clears the plus-icon hover state once the pointer has left the icon; the hint is hidden
        /// only when no swatch tooltip has taken its place.
        /// </summary>
        private void checkUnhover()
            {
            if (_hoverAdd && !isMouseOverAdd())
                {
                _hoverAdd = false;
                if (_hoverIndex < 0)
                    _toolTip.HideHint();
                Invalidate(uiCache.GetPlusRect());
                }
            }

        protected override void OnMouseLeave(EventArgs e)
            {
            base.OnMouseLeave(e);
            // Resetting the hover index first makes the next entry show the tooltip again, and
            // Refresh drops any hover frame that is still drawn.
            _hoverIndex = -1;
            checkUnhover();
            _toolTip.HideHint();
            Refresh();
            }

        protected override void OnMouseMove(MouseEventArgs e)
            {
            base.OnMouseMove(e);

            // The plus icon is checked first; while the pointer is on it, swatch hover handling is
            // skipped and the swatch hover index is cleared.
            if (ShowAddIcon)
                {
                var plusRect = uiCache.GetPlusRect();
                if (plusRect.IntersectsWith(new Rectangle(e.Location.X, e.Location.Y, DistanceX, 1)))
                    {
                    // The hint is shown only on entering the icon, not on every move across it.
                    if (!_hoverAdd)
                        {
                        if (!string.IsNullOrEmpty(AddIconToolTipText))
                            _toolTip.ShowHint(AddIconToolTipText, calcToolTipLocation(e.Location));
                        }
                    Cursor = Cursors.Hand;
                    _hoverAdd = true;
                    _hoverIndex = -1;
                    Invalidate(uiCache.GetPlusRect());
                    return;
                    }
                }
            checkUnhover();

            // Slot index from the x position. For example, with a 30-pixel frame each slot is 31
            // pixels wide, so x = 65 gives 65 / 31 = 2, the third swatch.
            var index = e.Location.X/(uiCache.VariantenRahmen.Width + DistanceX);
            if (index < 0 ||
                index >= _variants.Count)
                Cursor = Cursors.Default;
            else
                {
                // The selected swatch keeps the default cursor because clicking it changes
                // nothing, but its tooltip is still shown.
                if (index == _activeVariantIndex)
                    {
                    Cursor = Cursors.Default;
                    if (_hoverIndex != index &&
                        !string.IsNullOrEmpty(_variants[index].Text))
                        {
                        _hoverIndex = index;
                        _toolTip.ShowHint(_variants[index].Text, calcToolTipLocation(e.Location));
                        }
                    }
                else
                    {
                    // Offset inside the slot; in the 31-pixel example, x = 65 gives 3. The hand
                    // cursor appears only when the offset is below frame width minus DistanceX, so
                    // the last frame pixel and the gap show the default cursor.
                    var subIndex = e.Location.X%(uiCache.VariantenRahmen.Width + DistanceX);
                    Cursor = subIndex < uiCache.VariantenRahmen.Width - DistanceX ? Cursors.Hand : Cursors.Default;
                    if (Cursor == Cursors.Hand &&
                        !string.IsNullOrEmpty(_variants[index].Text))
                        {
                        if (_hoverIndex != index)
                            {
                            _hoverIndex = index;
                            _toolTip.ShowHint(_variants[index].Text, calcToolTipLocation(e.Location));
                            }
                        }
                    else
                        {
                        _hoverIndex = -1;
                        _toolTip.HideHint();
                        }
                    }

                // Repaints the whole control so OnPaint can pick the hover frames from the new
                // pointer position.
                Refresh();
                }
            }

        /// <summary>
        /// Tooltips take screen coordinates, so the client point is converted here.
        /// </summary>
        private Point calcToolTipLocation(Point location)
            {
            return PointToScreen(location);
            }

        protected override void OnMouseClick(MouseEventArgs e)
            {
            base.OnMouseClick(e);

            if (e.Button == MouseButtons.Left)
                {
                if (ShowAddIcon)
                    {
                    var plusRect = uiCache.GetPlusRect();
                    // A click on the plus icon raises AddIconClicked only and never changes the
                    // selection.
                    if (plusRect.IntersectsWith(new Rectangle(e.Location.X, e.Location.Y, DistanceX, 1)))
                        {
                        var d = AddIconClicked;
                        if (d != null && !EventsPaused)
                            d(this, EventArgs.Empty);
                        return;
                        }
                    }

                // Clicking takes keyboard focus so that arrow keys work right after a mouse
                // selection.
                if (AllowKeyboard)
                    Select();

                var index = e.Location.X/(uiCache.VariantenRahmen.Width + DistanceX);
                if (index >= 0 &&
                    index < _variants.Count)
                    {
                    var subIndex = e.Location.X%(uiCache.VariantenRahmen.Width + DistanceX);

                    // Clicks that land in the DistanceX gap between frames are ignored.
                    if (subIndex < uiCache.VariantenRahmen.Width)
                        {
                        // Only Ctrl with no other modifier counts; such a click raises
                        // VariantSpecialClick instead of selecting the swatch.
                        if (ModifierKeys == Keys.Control)
                            {
                            var d = VariantSpecialClick;
                            if (d != null && !EventsPaused)
                                d(this,
                                  new VariantSpecialClickEventArgs
                                      {
                                          Index = index,
                                          BaseVariant = (index >= 0 && index < _variants.Count) ? _variants[index] : null
                                      });
                            }
                        else
                            {
                            // Clicking the swatch that is already selected raises no events.
                            if (index != _activeVariantIndex)
                                SetActiveVariant(index);
                            }
                        }
                    }
                }
            else if (e.Button == MouseButtons.Right)
                {
                // Right clicks are handled only while RightClick has subscribers and events are
                // not paused; otherwise the selection does not move.
                var d = RightClick;
                if (d != null && !EventsPaused)
                    {
                    var index = e.Location.X/(uiCache.VariantenRahmen.Width + DistanceX);
                    if (index >= 0 &&
                        index < _variants.Count)
                        {
                        var subIndex = e.Location.X%(uiCache.VariantenRahmen.Width + DistanceX);

                        if (subIndex < uiCache.VariantenRahmen.Width)
                            {
                            // Set for both the selection change and the RightClick handler, so
                            // SelectedVariantChanging and SelectedVariantChanged handlers can tell
                            // a right-click selection apart; the finally block clears it even if a
                            // handler throws.
                            InsideRightClick = true;
                            try
                                {
                                if (index != _activeVariantIndex)
                                    SetActiveVariant(index);
                                d(this,
                                  new VariantRightClickEventArgs
                                      {
                                          SelectedIndex = index,
                                          SelectedBaseVariant = (index >= 0 && index < _variants.Count) ? _variants[index] : null
                                      });
                                }
                            finally
                                {
                                InsideRightClick = false;
                                }
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// True only while a right click is being handled inside OnMouseClick.
        /// </summary>
        public bool InsideRightClick { get; private set; }

        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
            {
            // Marking the arrows as input keys makes them reach OnKeyDown instead of being used
            // for focus navigation.
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right) e.IsInputKey = true;
            base.OnPreviewKeyDown(e);
            }

        /// <summary>
        /// Moves one swatch left and wraps to the last one. With no selection (-1) it also lands on
        /// the last swatch; with an empty list the target is -1, which SetActiveVariant ignores.
        /// </summary>
        public void GoLeft()
            {
            var activeIndex = _activeVariantIndex - 1;
            if (activeIndex < 0) activeIndex = _variants.Count - 1;

            SetActiveVariant(activeIndex);
            }

        /// <summary>
        /// Moves one swatch right and wraps to the first. With an empty list the target 0 is out of
        /// range and nothing happens.
        /// </summary>
        public void GoRight()
            {
            var activeIndex = _activeVariantIndex + 1;
            if (activeIndex >= _variants.Count) activeIndex = 0;

            SetActiveVariant(activeIndex);
            }

        protected override void OnKeyDown(KeyEventArgs e)
            {
            base.OnKeyDown(e);

            // Arrow keys are ignored with zero or one variant, since there is nothing to move to.
            if (AllowKeyboard && _variants.Count > 1)
                {
                if (e.KeyCode == Keys.Left)
                    {
                    GoLeft();
                    e.Handled = true;
                    }
                else if (e.KeyCode == Keys.Right)
                    {
                    GoRight();
                    e.Handled = true;
                    }
                }
            }

        #region Public methods

        /// <summary>
        /// Replaces the whole list and selects the first entry, so the usual Changing and Changed
        /// events fire with PreviousSelectedIndex -1. If a handler cancels, the control stays with
        /// no selection. A null or empty array leaves the list empty with index -1.
        /// </summary>
        public void AddVariants(params BaseVariantInfo[] baseVariant)
            {
            _activeVariantIndex = -1;
            _variants.Clear();

            if (baseVariant != null && baseVariant.Length > 0)
                {
                _variants.AddRange(baseVariant);
                }

            SetActiveVariant(_variants.Count > 0 ? 0 : -1);
            }

        /// <summary>
        /// Returns the list index of the first match, or -1 when nothing matches.
        /// </summary>
        public int FindVariant(Predicate<BaseVariantInfo> match)
            {
            return _variants.FindIndex(match);
            }

        #endregion

        #region Public methods

        /// <summary>
        /// Indices outside the list are ignored silently. The Changing event can cancel through
        /// args.Cancel before the index is stored; Changed fires after the repaint. Equal indices
        /// are not filtered out here, so callers that want no events for a repeat selection check
        /// first, as the mouse handlers do. While EventsPaused is set, the selection still changes,
        /// but no event fires.
        /// </summary>
        public void SetActiveVariant(int index)
            {
            if (index >= 0 &&
                index < _variants.Count)
                {
                var d = SelectedVariantChanging;
                if (d != null && !EventsPaused)
                    {
                    var args = new SelectedVariantChangingEventArgs
                                   {
                                       NewSelectedIndex = index,
                                       PreviousSelectedIndex = _activeVariantIndex,
                                       NewSelectedBaseVariant = (index >= 0 && index < _variants.Count) ? _variants[index] : null,
                                       PreviousSelectedBaseVariant = (_activeVariantIndex >= 0 && _activeVariantIndex < _variants.Count) ? _variants[_activeVariantIndex] : null,
                                   };
                    d(this, args);
                    if (args.Cancel)
                        return; // Cancelled
                    }

                _activeVariantIndex = index;
                Refresh();

                var d2 = SelectedVariantChanged;

                if (d2 != null && !EventsPaused)
                    {
                    d2(this,
                       new SelectedVariantChangedEventArgs
                           {
                               SelectedIndex = index,
                               SelectedBaseVariant = (index >= 0 && index < _variants.Count) ? _variants[index] : null
                           });
                    }
                }
            }

        #endregion

        protected override void OnPaintBackground(PaintEventArgs e)
            {
            base.OnPaintBackground(e);
            // The whole client area is filled with the skin color on top of the base background.
            e.Graphics.FillRectangle(SkinHelper.GetUntranslatedBrush(MyBackgroundColor), ClientRectangle);
            }

        /// <summary>
        /// Subclasses can override this to paint a different background.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual Color MyBackgroundColor
            {
            get
                {
                return SkinHelper.NewWebsiteWizardContentBackgroundColor;
                }
            }

        /// <summary>
        /// Hover state for painting comes from the live cursor position rather than _hoverIndex, so
        /// it also matches the pointer after the mouse leaves.
        /// </summary>
        private bool isHoverOverIndex(int index)
            {
            return hitTest(PointToClient(MousePosition)) == index;
            }

        protected override void OnPaint(PaintEventArgs e)
            {
            base.OnPaint(e);
            if (!DesignModeHelper.IsDesignMode && _variants.Count > 0)
                {
                // Swatches are laid out left to right from the client origin, each one frame width
                // plus DistanceX apart, matching the division used in the mouse handlers.
                int x = ClientRectangle.Left, y = ClientRectangle.Top;
                for (var i = 0; i < _variants.Count; i++)
                    {
                    var variant = _variants[i];
                    using (var brush = new SolidBrush(makeColor(variant.Color)))
                        {
                        // Each of the four frame images covers one combination of selected and
                        // hovered.
                        bool selected = i == _activeVariantIndex, hover = isHoverOverIndex(i);
                        var frame = selected
                                    ? hover ? uiCache.VariantenRahmenSelektiertHover : uiCache.VariantenRahmenSelektiert
                                    : hover ? uiCache.VariantenRahmenHover : uiCache.VariantenRahmen;
                        var padding = selected || hover ? ColorPaddingSelected : ColorPaddingNormal;
                        // Frame zeichnen
                        e.Graphics.DrawImage(frame,
                                             new Rectangle(x + StartOffsetX, y + StartOffsetY, frame.Width, frame.Height),
                                             0, 0, uiCache.VariantenRahmenWidth, uiCache.VariantenRahmenHeight,
                                             GraphicsUnit.Pixel);
                        // Farbe zeichnen
                        if (variant.Color.A < 255)
                            {
                            // Transparenz-Hintergrund
                            using (var tb = new TextureBrush(SkinningResourcesHolder.X56))
                                {
                                tb.TranslateTransform(padding.Left, padding.Top);
                                e.Graphics.FillRectangle(tb,
                                                         x + StartOffsetX + padding.Left, y + StartOffsetY + padding.Top,
                                                         uiCache.VariantenRahmen.Width - padding.Horizontal,
                                                         uiCache.VariantenRahmen.Height - padding.Vertical);
                                }
                            }
                        // The color is painted inside the frame, inset by the padding on every
                        // side; transparent and empty colors are painted as white by makeColor.
                        e.Graphics.FillRectangle(brush,
                                                 x + StartOffsetX + padding.Left, y + StartOffsetY + padding.Top,
                                                 uiCache.VariantenRahmen.Width - padding.Horizontal,
                                                 uiCache.VariantenRahmen.Height - padding.Vertical);
                        }

                    x += uiCache.VariantenRahmen.Width;
                    x += DistanceX;
                    }


                if (ShowAddIcon)
                    {
                    // After the loop x is one DistanceX past the last frame; swapping that gap for
                    // DistancePlusX puts the icon where GetPlusRect expects it. With a 30-pixel
                    // frame and three swatches: 3 * 31 - 1 + 5 = 97.
                    x -= DistanceX;
                    x += DistancePlusX;
                    e.Graphics.DrawImageUnscaled(_hoverAdd ? uiCache.PlusHover : uiCache.Plus, x, y);
                    }
                }

            // In the designer only a dashed outline is drawn, since no swatches are painted there.
            if (DesignModeHelper.IsDesignMode)
                {
                // Dashed rectangle
                using (var brush = new HatchBrush(HatchStyle.DashedVertical, SystemColors.ControlDark))
                    {
                    using (var pen = new Pen(brush))
                        {
                        var cr = ClientRectangle;
                        cr.Inflate(-1, -1);
                        e.Graphics.DrawRectangle(pen, cr);
                        }
                    }
                }
            }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        private static Color makeColor(Color color)
            {
            if (Equals(color, Color.Transparent) ||
                Equals(color, Color.Empty))
                color = Color.White;
            return color;
            }

        /// <summary>
        /// Returns the swatch index under a client point, or -1 for the gap between frames, a point
        /// past the last swatch, or a point outside the client height. It uses the cached
        /// VariantenRahmenWidth, so it matches the spacing used by painting.
        /// </summary>
        private int hitTest(Point location)
            {
            location.X = location.X;

            var distance = uiCache.VariantenRahmenWidth + DistanceX;

            var index = location.X/distance;
            if (index >= 0 &&
                index < _variants.Count)
                {
                var subIndex = location.X%distance;
                if (subIndex < uiCache.VariantenRahmenWidth)
                    {
                    var top = ClientRectangle.Top;
                    // The bottom edge is included in this check.
                    if (location.Y >= top && location.Y <= top + ClientRectangle.Height)
                        {
                        return index;
                        }
                    }
                }

            return -1;
            }

        #region Nested type: UICache

        /// <summary>
        /// Holds the skin images the control draws and hit-tests with, loaded once by fill() when
        /// first accessed.
        /// </summary>
        private class UICache
            {
            private readonly NewWebsiteVariantHorizontalSelectionControl _owner;

            public UICache(NewWebsiteVariantHorizontalSelectionControl owner)
                {
                _owner = owner;
                fill();
                }

            public Image VariantenRahmen { get; private set; }
            public Image VariantenRahmenSelektiert { get; private set; }
            public Image VariantenRahmenHover { get; private set; }
            public Image VariantenRahmenSelektiertHover { get; private set; }

            public Image Plus { get; private set; }
            public Image PlusHover { get; private set; }

            /// <summary>
            /// Taken from the normal frame image, and used as the slot width and as the source size
            /// for every frame state.
            /// </summary>
            public int VariantenRahmenWidth { get; private set; }
            public int VariantenRahmenHeight { get; private set; }

            private void fill()
                {
                VariantenRahmen = SkinningResourcesHolder.X06;
                VariantenRahmenSelektiert = SkinningResourcesHolder.X07;
                VariantenRahmenHover = SkinningResourcesHolder.X08;
                VariantenRahmenSelektiertHover = SkinningResourcesHolder.X09;

                Plus = SkinningResourcesHolder.X49;
                PlusHover = SkinningResourcesHolder.X50;

                VariantenRahmenWidth = VariantenRahmen.Width;
                VariantenRahmenHeight = VariantenRahmen.Height;
                }

            /// <summary>
            /// The icon's client rectangle sits right after the last swatch: count slots of frame
            /// width plus DistanceX, minus one DistanceX, plus DistancePlusX. It uses the current
            /// variant count, so it moves whenever AddVariants changes the list.
            /// </summary>
            public Rectangle GetPlusRect()
                {
                return new Rectangle(((VariantenRahmen.Width + DistanceX)*_owner._variants.Count) + DistancePlusX - DistanceX, 0,
                                     Plus.Width,
                                     Plus.Height);
                }
            }

        #endregion
        }
    }
