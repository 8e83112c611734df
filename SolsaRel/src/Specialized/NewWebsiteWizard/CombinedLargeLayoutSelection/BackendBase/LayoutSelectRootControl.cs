/*
 * Hosts a horizontal strip of layouts, each with its variants, as a custom-painted WinForms
 * control that can take keyboard focus. AddLayouts wraps the given layout and variant infos into
 * one indexed array and sets the control's width to fit them. Painting, mouse hit tests and
 * keyboard navigation all read that same array. Mouse and key input becomes hit-test results or
 * navigation calls passed to a hit-test controller. The internal Notify methods raise NeedUpdateUI
 * and LayoutOrVariantDoubleClick for other code in the assembly. Scroll position lives on the
 * parent, which must be a custom scrollable control exposing AutoScrollPositionX.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Transitions;
using SolsaRel.Skinning;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendDimensions;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendInfos;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendPainters;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendViewInfos;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.Configuration;

namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendBase
{
    public class LayoutSelectRootControl : Control
    {
        /// <summary>
        /// Windows message id for WM_SETFOCUS; see WndProc.
        /// </summary>
        private const int WMSetfocus = 7;

        /// <summary>
        /// Created only outside design mode, so it stays null in the designer and every input
        /// handler depends on the runtime branch of the constructor.
        /// </summary>
        private readonly HitTestController _hitTestController;

        /// <summary>
        /// Starts as an empty array rather than null so ElementCount, the selection getters and
        /// OnKeyDown work before AddLayouts is called.
        /// </summary>
        private BackendLayoutWrapper[] _infos = new BackendLayoutWrapper[0];

        public LayoutSelectRootControl()
        {
            // The styles below give double-buffered user painting, repaint on resize, click and
            // double-click events, and focus through Selectable and TabStop; the designer gets
            // none of them.
            if (!DesignModeHelper.IsDesignMode)
            {
                DoubleBuffered = true;
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.StandardDoubleClick, true);
                SetStyle(ControlStyles.StandardClick, true);
                Enabled = true;
                Visible = true;
                SetStyle(ControlStyles.Selectable, true);
                TabStop = true;
                UpdateStyles();

                _hitTestController = new HitTestController(this);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // When Windows gives the window focus, Select() also makes it the active WinForms
            // control, and the message is answered here rather than passed to the base handler.
            if (m.Msg == WMSetfocus)
            {
                Select();
                m.Result = IntPtr.Zero;
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        public event EventHandler NeedUpdateUI;

        public event EventHandler LayoutOrVariantDoubleClick;

        internal void NotifyNeedUpdateUI()
        {
            if (NeedUpdateUI != null)
                NeedUpdateUI(this, EventArgs.Empty);
        }

        internal void NotifyLayoutOrVariantDoubleClick()
        {
            if (LayoutOrVariantDoubleClick != null)
                LayoutOrVariantDoubleClick(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keys reach ProcessCmdKey before the normal key events and dialog navigation; running
        /// OnKeyDown here first lets arrows, Home and End drive the selection, and returning true
        /// stops the base from using a handled key to move focus.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var keyArgs = new KeyEventArgs(keyData);
            OnKeyDown(keyArgs);
            if (keyArgs.Handled)
                return true;

            return base.ProcessCmdKey(ref msg, keyData);
        }

        public int ElementCount
        {
            get
            {
                if (_infos != null)
                    return _infos.Length;

                return 0;
            }
        }

        public BaseLayoutInfo GetSelectedLayout()
        {
            // The first wrapper carrying the Selected flag wins; null when no layout is selected.
            var selectedLayout = _infos.FirstOrDefault(l => l.State.HasFlag(ItemState.Selected));
            if (selectedLayout != null)
                return selectedLayout.UnderlyingInfo;

            return null;
        }

        public BaseVariantInfo GetSelectedVariant()
        {
            // Finds the first layout owning a selected variant, then that layout's first selected
            // variant; null when no variant anywhere is selected.
            var selectedLayout = _infos.FirstOrDefault(l => l.Variants.Any(v => v.State.HasFlag(ItemState.Selected)));
            var selectedVariant = selectedLayout == null ? null : selectedLayout.Variants.FirstOrDefault(v => v.State.HasFlag(ItemState.Selected));

            if (selectedVariant != null)
                return selectedVariant.UnderlyingInfo;

            return null;
        }

        public void AddLayouts(BaseLayoutInfo[] infos)
        {
            // Each layout block is OneLayoutBlockWidth wide with a 22-pixel gap between
            // neighbours: for 3 layouts of width 200 this gives 3*200 + 2*22 = 644.
            Width = (infos.Length * DimensionInfos.OneLayoutBlockWidth) + ((infos.Length - 1) * 22);

            var newInfos = new System.Collections.Generic.List<BackendLayoutWrapper>();
            // Index matches the wrapper's position in _infos; the comparison extensions identify
            // items by it.
            int placeInLayoutList = 0;

            foreach (BaseLayoutInfo info in infos)
            {
                var backendInfo = new BackendLayoutWrapper
                                      {
                                          UnderlyingInfo = info,
                                          Index = placeInLayoutList,
                                          State = ItemState.None,
                                          Tag = null
                                      };

                var variants = new System.Collections.Generic.List<BackendVariantWrapper>();
                int placeInVariantList = 0;

                // Variant indexes restart at 0 for each layout, so each variant keeps a Parent
                // link and is identified by both indexes.
                foreach (BaseVariantInfo variantInfo in info.VariantInfos)
                {
                    variants.Add(new BackendVariantWrapper
                                    {
                                        UnderlyingInfo = variantInfo,
                                        Index = placeInVariantList,
                                        Parent = backendInfo,
                                        State = ItemState.None,
                                        Tag = null
                                    });

                    placeInVariantList++;
                }

                backendInfo.Variants = variants.ToArray();

                newInfos.Add(backendInfo);
                placeInLayoutList++;
            }

            // The array is replaced as a whole, so any earlier State flags are dropped; no repaint
            // is requested here.
            _infos = newInfos.ToArray();
        }

        protected override void OnPaintBackground(PaintEventArgs args)
        {
            base.OnPaintBackground(args);
            // Fills only the invalidated area with the skin's background colour before OnPaint
            // draws the items.
            args.Graphics.FillRectangle(
                SkinHelper.GetUntranslatedBrush(SkinHelper.NewWebsiteWizardCombinedLayoutSelectAppearanceInfos.BackgroundColor),
                args.ClipRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle clipRect = adjustClipRectangle(e.ClipRectangle);

            // HitTestHelper picks which item indexes to draw for the clip rectangle, and each one
            // is painted at the X position derived from its index.
            System.Collections.Generic.IEnumerable<int> itemIndexes = HitTestHelper.GetCombinedItemIndexesInRect(clipRect, _infos?.Length ?? 0);
            foreach (int index in itemIndexes)
            {
                var info = _infos[index];
                OneCombinedItemPainter.Paint(e.Graphics, clipRect, info, Height, HitTestHelper.GetCombinedItemStartX(index));
            }
        }

        private Rectangle adjustClipRectangle(Rectangle clipRectangle)
        {
            return clipRectangle;
        }

        public int GetXScrollPosition()
        {
            // The direct cast requires the parent to be that scrollable control type.
            return ((Skinning.CustomScrollable.MyScrollableControl)Parent).AutoScrollPositionX;
        }

        public void SetXScrollPosition(int posX)
        {
            // Animates the parent's AutoScrollPositionX toward posX with an accelerating 150 ms
            // transition instead of setting it at once.
            var transition = new Transition(new TransitionType_Acceleration(150));
            transition.add(Parent, "AutoScrollPositionX", posX);
            transition.run();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Every move is hit tested against the current wrappers and the result handed to the
            // controller.
            HitTestResult result = OneCombinedItemViewInfo.HitTest(e.Location, _infos);
            _hitTestController.NotifyMouseMove(result);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            _hitTestController.NotifyMouseLeave();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // Only a left click takes focus, but the hit test is forwarded for any button.
            if (e.Button == MouseButtons.Left)
            {
                Select();
                Focus();
            }

            HitTestResult result = OneCombinedItemViewInfo.HitTest(e.Location, _infos);
            _hitTestController.NotifyMouseClick(result);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            // Runs the click handling first, so a double-click also focuses and passes the click
            // result before the controller gets the double-click result.
            OnMouseClick(e);

            HitTestResult result = OneCombinedItemViewInfo.HitTest(e.Location, _infos);
            _hitTestController.NotifyMouseDoubleClick(result);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // No need to use the controller if nothing can happen
            if (_infos.Length <= 1)
                return;

            // Setting Handled lets ProcessCmdKey report the key as consumed.
            if (e.KeyCode == Keys.Left)
            {
                _hitTestController.KeyboardGoLeft(_infos);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Right)
            {
                _hitTestController.KeyboardGoRight(_infos);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Home)
            {
                _hitTestController.KeyboardGoFirst(_infos);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.End)
            {
                _hitTestController.KeyboardGoLast(_infos);
                e.Handled = true;
            }
        }

        public void SelectFirst()
        {
            // Takes the same path as the Home key; does nothing when there are no layouts.
            if (_infos != null && _infos.Length > 0)
            {
                _hitTestController.KeyboardGoFirst(_infos);
            }
        }
    }
}
