/*
 * Shows a horizontal strip of header items, each wrapping a BaseImageSelectionInfo, with an
 * optional plus button at the right end, and turns mouse, keyboard and drag input into selection,
 * hover, tooltip and reorder actions. Items live in the _infos array, and each wrapper carries its
 * Index and State flags; adding or removing items rebuilds that array, resizes the control and
 * then asks the parent to reposition. Every mouse and drag event first hit-tests through
 * OneCombinedItemViewInfo.HitTest and hands the result to HitTestController or
 * DragAndDropController. HitTestController's selection and right-click events are re-raised with
 * this control as sender. Painting draws only the items whose indices HitTestHelper finds inside
 * the clip rectangle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using JetBrains.Annotations;
using SolsaRel.General;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomScrollable;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendViewInfos;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.Configuration;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.Frontend;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendDimensions;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendInfos;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendPainters;


namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendBase
{
    public class TopSelectionRootControl : Control
    {
        #region constants

        /// <summary>
        /// Win32 WM_SETFOCUS message id, intercepted in WndProc.
        /// </summary>
        const int WMSetfocus = 7; 

        #endregion
        #region members

        private readonly HitTestController _hitTestController;
        private readonly DragAndDropController _dragAndDropController;
        private readonly LocalToolTipController _localToolTipController;

        /// <summary>
        /// Starts as an empty array rather than null, so OnKeyDown, SelectItemAt and AddItem can
        /// read Length before any item is added.
        /// </summary>
        private BackendHeaderItemWrapper[] _infos = new BackendHeaderItemWrapper[0];
        /// <summary>
        /// Hover state of the plus button, recomputed on every mouse move and handed to PlusPainter
        /// when painting.
        /// </summary>
        private ItemState _plusState;

        #endregion
        #region public events

        public event EventHandler PlusClick;

        public event EventHandler<RightClickOnItemEventArgs> RightClickOnItem;

        public event EventHandler<SelectedHeaderItemChangingEventArgs> SelectedHeaderItemChanging;

        public event EventHandler<SelectedHeaderItemChangedEventArgs> SelectedHeaderItemChanged;

        #endregion
        #region properties

        /// <summary>
        /// Read by AddItems for the width, by every hit test, and by OnPaint, which also gates the
        /// drag indicator on it.
        /// </summary>
        public bool ShowPlus { get; set; }

        public bool AllowDragAndDrop { get; set; }

        #endregion
        #region constructor

        public TopSelectionRootControl()
        {
            // In the designer no styles or controllers are set up, which is why OnPaint and
            // OnPaintBackground skip their drawing there.
            if (!DesignModeHelper.IsDesignMode)
            {
                // User-painted and double-buffered to avoid flicker, with no double-click, and
                // selectable with a tab stop so it can hold keyboard focus for arrow-key
                // navigation.
                DoubleBuffered = true;
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.StandardDoubleClick, false);
                SetStyle(ControlStyles.StandardClick, true);
                this.Enabled = true;
                this.Visible = true;
                SetStyle(ControlStyles.Selectable, true);
                this.TabStop = true;
                UpdateStyles();

                _dragAndDropController = new DragAndDropController(this);
                _hitTestController = new HitTestController(this);
                // These handlers replace the sender with this control, so subscribers never see
                // the controller itself.
                _hitTestController.SelectedLayoutChanging += (sender, args) => { if (SelectedHeaderItemChanging != null) SelectedHeaderItemChanging(this, args); };
                _hitTestController.RightClickOnItem += (sender, args) => { if (RightClickOnItem != null) RightClickOnItem(this, args); };
                _hitTestController.SelectedLayoutChanged += (sender, args) => { if (SelectedHeaderItemChanged != null) SelectedHeaderItemChanged(this, args); };
                // Receives hover changes through NotifyHoverChanged and is told when the mouse
                // leaves.
                _localToolTipController = new LocalToolTipController(this);
            }
        }

        #endregion
        #region di­sable focus-rectangle-hack

        protected override void WndProc(ref Message m)
        {
            // On WM_SETFOCUS the control selects itself and marks the message handled, so the base
            // window procedure never sees it.
            if (m.Msg == WMSetfocus)
            {
                this.Select();
                m.Result = IntPtr.Zero;
                return;
            }

            base.WndProc(ref m);
        }

        #endregion
        #region need update ui

        public event EventHandler NeedUpdateUI;

        internal void NotifyNeedUpdateUI()
        {
            if (NeedUpdateUI != null)
                NeedUpdateUI(this, EventArgs.Empty);
        }

        #endregion
        #region resolve problems with enter-key etc.

        /// <summary>
        /// ProcessCmdKey runs before normal key dispatch, so command keys such as the arrows and
        /// Enter also reach OnKeyDown through this call. Keys it handles stop here; the others are
        /// passed on to the base handling afterwards.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var keyArgs = new KeyEventArgs(keyData);
            // Handled is set only for Left, Right, Home and End when there is more than one item,
            // so all other keys, and every key with a single item, fall through to the base.
            OnKeyDown(keyArgs);
            if (keyArgs.Handled)
                return true;
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion
        #region public methods

        public int ItemCount
        {
            get
            {
                // Returns 0 when _infos is null, so the range checks in the index-based methods
                // reject every index.
                if (_infos != null)
                    return _infos.Length;

                return 0;
            }
        }

        [CanBeNull]
        public BaseImageSelectionInfo[] GetItems()
        {
            if (_infos != null)
            {
                // Builds a new array on each call, so changing the returned array does not reorder
                // or remove the control's items.
                return _infos.Select(i => i.UnderlyingInfo).ToArray();
            }

            return null;
        }

        [CanBeNull]
        public BaseImageSelectionInfo GetSelectedHeaderItem()
        {
            // Returns the first wrapper carrying the Selected flag, or null when none is selected.
            var matchingInfo = _infos.FirstOrDefault(l => l.State.HasFlag(ItemState.Selected));

            if (matchingInfo != null)
            {
                return matchingInfo.UnderlyingInfo;
            }

            return null;
        }

        public BaseImageSelectionInfo GetHeaderItemAt(int index)
        {
            // Out-of-range indices, including negative ones, return null instead of throwing.
            if (index < 0 || index >= ItemCount)
            {
                return null;
            }

            return _infos[index].UnderlyingInfo;
        }

        public void UpdateHeaderItemAt(int index, [NotNull] BaseImageSelectionInfo info)
        {
            if (index >= 0 && index < ItemCount)
            {
                _infos[index].UnderlyingInfo = info;
                // Only this item's rectangle is invalidated, and Update repaints it immediately
                // rather than waiting for the next paint cycle. An out-of-range index does
                // nothing.
                this.Invalidate(OneCombinedItemViewInfo.GetHitItemRect(_infos[index]));
                this.Update();
            }
        }

        public void UpdateHeaderItem([NotNull, UsedImplicitly] BaseImageSelectionInfo info)
        {
            if (info != null)
            {
                // Matches by reference. If the info is not shown, the whole control is invalidated
                // instead of one item.
                var matchingInfo = _infos.FirstOrDefault(i => i.UnderlyingInfo == info);

                if (matchingInfo == null)
                {
                    this.Invalidate();
                }
                else
                {
                    this.Invalidate(OneCombinedItemViewInfo.GetHitItemRect(matchingInfo));
                }

                this.Update();
            }
        }

        public void DeleteItem([CanBeNull]BaseImageSelectionInfo item)
        {
            if (item != null && _infos != null)
            {
                // foreach reads the array captured at loop start, even though RemoveItemAt
                // replaces _infos. The wrappers are shared, so renumbering keeps i.Index current.
                // Example: for [A, X, X], the first X is removed at index 1, the last X is
                // renumbered to 1, and the next pass removes index 1 again.
                foreach (var i in _infos)
                {
                    if (i.UnderlyingInfo == item)
                    {
                        this.RemoveItemAt(i.Index);
                    }
                }
            }
        }

        public void RemoveItemAt(int index)
        {
            if (index >= 0 && index < ItemCount)
            {
                // Drawing is paused while the array, width and selection change, and the parent
                // repositions only after the pauser is disposed.
                using (var pauser = new ControlRedrawPauser(this, true))
                {
                    // remove infos from array
                    var tempList = _infos.ToList();
                    tempList.RemoveAt(index);
                    _infos = tempList.ToArray();
                    renumberInfos();

                    // adjust width
                    this.Width -= DimensionInfos.OneLayoutBlockWidth;
                    if (_infos.Length > 0)
                        this.Width -= 1; // separating line to the right of each item (but not last)

                    // remove selection
                    _hitTestController.RemoveSelection();

                    // The item before the removed one becomes selected. Removing index 0 selects
                    // the new first item, which is the former second.
                    if (index > 0)
                    {
                        // select previous
                        SelectItemAt(index - 1);
                    }
                    else
                    {
                        // select the first item
                        SelectFirst();
                    }
                }

                // Parent must be a CombinedTopSelectionSelectionControl here; the cast throws
                // otherwise.
                var parent = (CombinedTopSelectionSelectionControl) Parent; 
                parent.CheckRepositionRedrawChildAfterCountChange();                
            }
        }

        /// <summary>
        /// Keeps each wrapper's Index equal to its array position, which DeleteItem, painting and
        /// the drag indicator position rely on.
        /// </summary>
        private void renumberInfos()
        {
            if (_infos != null)
            {
                for (var i = 0; i < _infos.Length; ++i)
                {
                    _infos[i].Index = i;
                }
            }
        }

        public void RemoveSelection()
        {
            _hitTestController.RemoveSelection();
        }

        public void SelectItemAt(int index)
        {
            // Simulates a left click with no location on the wrapper at index. An out-of-range
            // index gives a null Layout.
            var hitTestResult = new HitTestResult
            {
                Layout = ((index >= 0) && (index < _infos.Length)) ? _infos[index] : null,
            };

            _hitTestController.NotifyMouseClick(hitTestResult, MouseButtons.Left, null);

            for (var i = 0; i < _infos.Length; ++i)
            {
                if (i != index)
                {
                    // Clears only the Selected bit on every other item and keeps any other state
                    // flags, such as hover.
                    _infos[i].State &= unchecked((ItemState)~ItemState.Selected);
                }
            }
        }

        public void AddItem(BaseImageSelectionInfo info)
        {
            // Adds the separator pixel only when items already exist, mirroring the subtraction in
            // RemoveItemAt.
            this.Width += DimensionInfos.OneLayoutBlockWidth + ((_infos.Length > 0) ? 1 : 0);
            var mydata = new BackendHeaderItemWrapper
            {
                UnderlyingInfo = info,
                Index = _infos.Length,
                State = ItemState.None,
                Tag = null,
            };

            var newList = _infos.ToList();

            newList.Add(mydata);

            _infos = newList.ToArray();

            var parent = (CombinedTopSelectionSelectionControl)Parent;
            parent.CheckRepositionRedrawChildAfterCountChange();
        }

        public void AddItems(BaseImageSelectionInfo[] infos)
        {
            // Replaces all items and sets the width from scratch: item blocks, one separator
            // between each pair, 8px on each side, and the plus button plus a 7px gap when
            // ShowPlus is set. Example with three items, block width 100, plus width 16: 300 + 2 +
            // 8 + 23 + 8 = 341. The trailing 8 matches the right margin GetPlusRect uses.
            this.Width = (infos.Length) * DimensionInfos.OneLayoutBlockWidth + (infos.Length - 1) + 8 + (ShowPlus ? 7 + ImageInfos.PlusWidth : 0) + 8;

            var ls = new List<BackendHeaderItemWrapper>();
            var i = 0;
            // Indices restart at 0, so any previous items and their states are dropped.
            foreach (var inf in infos)
            {
                var layout = new BackendHeaderItemWrapper
                {
                    UnderlyingInfo = inf,
                    Index = i,
                    State = ItemState.None,
                    Tag = null
                };
                ls.Add(layout);
                i++;
            }
            _infos = ls.ToArray();

            var parent = (CombinedTopSelectionSelectionControl)Parent;
            parent.CheckRepositionRedrawChildAfterCountChange();
        }

        #endregion
        #region paint background

        protected override void OnPaintBackground(PaintEventArgs args)
        {
            base.OnPaintBackground(args);

            if(!DesignModeHelper.IsDesignMode)
                args.Graphics.FillRectangle(SkinHelper.GetUntranslatedBrush(SkinHelper.TextTabsImageEditingDimensions.BackColor), args.ClipRectangle);
        }

        #endregion
        #region on paint

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (DesignModeHelper.IsDesignMode)
                return;

            var correctedClipRectangle = adjustClipRectangle(e.ClipRectangle);

            // Asks for only the item indices that overlap the clip area. The bound check below
            // skips any index beyond the current array.
            var combinedIndices = HitTestHelper.GetCombinedItemIndexesInRect(correctedClipRectangle, _infos?.Length ?? 0);

            foreach (var index in combinedIndices)
            {
                if ((_infos != null) && (_infos.Length > 0) && (index < _infos.Length))
                {
                    var myLayout = _infos[index];
                    // Each item is drawn at the x position HitTestHelper computes for its index.
                    OneHeaderItemPainter.Paint(e.Graphics, myLayout, HitTestHelper.GetCombinedItemStartX(index));
                }
            }

            // plus
            if (ShowPlus)
            {
                var plusRect = GetPlusRect();

                // The plus is repainted only when its rectangle overlaps the clip area.
                if (correctedClipRectangle.IntersectsWith(plusRect))
                {
                    PlusPainter.Paint(e.Graphics, _plusState, plusRect.Left, Height);
                }

                // drag and drop indication
                if (_dragAndDropController.DragIndicatorInformation.DragIndicatorVisible)
                {
                    var x = HitTestHelper.GetCombinedItemStartX(_dragAndDropController.DragIndicatorInformation.ShowIndicatorBesideItem.Index);
                    // Left places the marker 2px before the item's start, Right places it at the
                    // item's last pixel. Example with start 120 and block width 100: left gives
                    // 118, right gives 219.
                    if (_dragAndDropController.DragIndicatorInformation.IndicatorLocation == DragIndicatorLocation.Left)
                    {
                        x -= 2;
                    }
                    else
                    {
                        x += DimensionInfos.OneLayoutBlockWidth - 1;
                    }

                    DragIndicatorPainter.Paint(e.Graphics, x, this.Height);
                }
            }
        }

        private Rectangle adjustClipRectangle(Rectangle clipRectangle)
        {
            return clipRectangle;
        }

        #endregion
        #region scrolling

        public int GetXScrollPosition()
        {
            // Reads the scroll offset from the parent, which must be a MyScrollableControl for
            // this cast.
            var parent = (MyScrollableControl)Parent;
            var currentScrollPosX = parent.AutoScrollPositionX;
            return currentScrollPosX;
        }

        public void SetXScrollPosition(int posX)
        {
            // Animates the parent's AutoScrollPositionX property to posX with an accelerating
            // transition instead of jumping there.
            var trans = new Transitions.Transition(new Transitions.TransitionType_Acceleration(150));
            trans.add(Parent, "AutoScrollPositionX", posX);
            trans.run();
        }

        #endregion
        #region on drag cncepts

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);

            // Drag events report screen coordinates, so the point is converted to client
            // coordinates before hit-testing.
            var hit = OneCombinedItemViewInfo.HitTest(PointToClient(new Point(e.X, e.Y)), _infos, ClientSize, ShowPlus);

            // handle the drop
            _dragAndDropController.NotifyDragDrop(e, hit, ref _infos);
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);

            var hit = OneCombinedItemViewInfo.HitTest(PointToClient(new Point(e.X, e.Y)), _infos, ClientSize, ShowPlus);

            _dragAndDropController.NotifyDragEnter(e, hit);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            var hit = OneCombinedItemViewInfo.HitTest(PointToClient(new Point(e.X, e.Y)), _infos, ClientSize, ShowPlus);

            _dragAndDropController.NotifyDragOver(e, hit);
        }

        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            base.OnGiveFeedback(e);

            _dragAndDropController.NotifyGiveFeedback(e);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);

            _dragAndDropController.NotifyDragLeave();
        }

        #endregion
        #region mouse events

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            var hit = OneCombinedItemViewInfo.HitTest(e.Location, _infos, ClientSize, ShowPlus);

            // Any position off the plus resets its state to None.
            _plusState = hit.OverPlus ? ItemState.Hover : ItemState.None;

            // process hovering.
            _hitTestController.NotifyMouseMove(hit);

            _dragAndDropController.NotifyMouseMove(e, hit);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            _hitTestController.NotifyMouseLeave();
            _localToolTipController.NotifyMouseLeave();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            var hit = OneCombinedItemViewInfo.HitTest(e.Location, _infos, ClientSize, ShowPlus);

            _dragAndDropController.NotifyMouseDown(e, hit);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            var hit = OneCombinedItemViewInfo.HitTest(e.Location, _infos, ClientSize, ShowPlus);

            _dragAndDropController.NotifyMouseUp(e, hit);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // A left click takes focus so the arrow, Home and End keys are then routed to this
            // control.
            if (e.Button == MouseButtons.Left)
            {
                Select();
                Focus();
            }

            var hit = OneCombinedItemViewInfo.HitTest(e.Location, _infos, ClientSize, ShowPlus);

            // Every button is passed on, so the controller can tell right clicks from left clicks.
            // The plus event fires after this call.
            _hitTestController.NotifyMouseClick(hit, e.Button, e.Location);

            if (hit.OverPlus && e.Button == MouseButtons.Left)
            {
                if (PlusClick != null) PlusClick(this, EventArgs.Empty);
            }
        }

        #endregion
        #region key down

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Navigation keys are ignored with one item or none, leaving them unhandled for
            // ProcessCmdKey's base call.
            if (_infos.Length > 1)
            {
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
        }

        #endregion
        #region internal methods

        public void SelectFirst()
        {
            if ((_infos != null) && (_infos.Length > 0))
            {
                // Goes through the same controller path as the Home key. With no items nothing is
                // selected.
                _hitTestController.KeyboardGoFirst(_infos);
            }
        }

        public void SelectLast()
        {
            if ((_infos != null) && (_infos.Length > 0))
            {
                _hitTestController.KeyboardGoLast(_infos);
            }
        }

        #endregion
        #region internal

        public Rectangle GetPlusRect()
        {
            // Right-aligned 8px in from the right edge and vertically centered. Example: Height 30
            // and plus height 16 give a top of 7.
            var rect = new Rectangle(Width - 8 - ImageInfos.PlusWidth, 
                                     (Height - ImageInfos.PlusHeight) / 2,
                                     ImageInfos.PlusWidth, 
                                     ImageInfos.PlusHeight);
            return rect;
        }

        internal void NotifyHoverChanged(BackendHeaderItemWrapper currentHoverLayout)
        {
            // Forwards the hovered wrapper, which may be null, to the tooltip controller.
            _localToolTipController.NotifyHoverChanged(currentHoverLayout);
        }

        #endregion
    }
}
