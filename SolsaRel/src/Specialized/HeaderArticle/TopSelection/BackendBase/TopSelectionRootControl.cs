/*
 * Hosts a horizontal strip of header items followed by a plus button, and paints, sizes and
 * selects them itself. Items are kept as an ordered array of wrappers whose Index must equal their
 * position, because painting and drag indicators place each item by that index. Mouse, drag and
 * key input is hit-tested here and handed to a selection controller and a drag-and-drop
 * controller. The selection controller's events are re-raised with this control as sender. Adding
 * or removing items resizes the control and then asks the parent, which must be a
 * CombinedTopSelectionSelectionControl, to reposition and redraw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendViewInfos;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendInfos;
using SolsaRel.Specialized.HeaderArticle.TopSelection.Configuration;
using SolsaRel.General;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomScrollable;
using Transitions;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendPainters;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendDimensions;
using SolsaRel.Specialized.HeaderArticle.TopSelection.Frontend;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendBase
{
    public class TopSelectionRootControl : System.Windows.Forms.Control
    {
        #region fields
	    /// <summary>
	    /// Windows message number for WM_SETFOCUS, which WndProc intercepts.
	    /// </summary>
	    private const int WMSetfocus = 7;
        private readonly HitTestController _hitTestController;
        private readonly DragAndDropController _dragAndDropController;
        /// <summary>
        /// Ordered item wrappers; null until AddItem or AddItems runs, which is why ItemCount and
        /// the lookups check for null.
        /// </summary>
        private BackendHeaderItemWrapper[] _infos;

        /// <summary>
        /// Plus-button state drawn by OnPaint; OnMouseMove sets it to Hover or None.
        /// </summary>
        private ItemState _plusState;
        #endregion

        #region events
        [Category("DXXXXX Behavior")]
        public event EventHandler PlusClick;

        [Category("DXXXXX Behavior")]
        public event EventHandler<RightClickOnItemEventArgs> RightClickOnItem;

        [Category("DXXXXX Behavior")]
        public event EventHandler<SelectedHeaderItemChangingEventArgs> SelectedHeaderItemChanging;

        [Category("DXXXXX Behavior")]
        public event EventHandler<SelectedHeaderItemChangedEventArgs> SelectedHeaderItemChanged;
        #endregion

        #region constructor
        /// <summary>
        /// In design mode none of this setup runs, so both controllers stay null; the paint
        /// overrides return before using them in that case.
        /// </summary>
        public TopSelectionRootControl()
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                // User painting with double buffering draws items and background in one buffered
                // pass; ResizeRedraw repaints on every width change made by AddItem, AddItems and
                // RemoveItemAt.
                DoubleBuffered = true;
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
	            // Standard double-clicks are off, so a fast second click arrives as another click
	            // and goes through OnMouseClick again.
	            SetStyle(ControlStyles.StandardDoubleClick, false);
	            SetStyle(ControlStyles.StandardClick, true);
                Enabled = true;
                Visible = true;

                // Selectable with TabStop lets the control take keyboard focus, which OnKeyDown
                // and ProcessCmdKey need for arrow, Home and End navigation.
                SetStyle(ControlStyles.Selectable, true);
                TabStop = true;

                UpdateStyles();

                _dragAndDropController = new DragAndDropController(this);
                _hitTestController = new HitTestController(this);

                // Each handler copies the event to a local before the null check and passes this
                // control, not the controller, as sender.
                _hitTestController.SelectedLayoutChanging += (sender, args) =>
                {
                    EventHandler<SelectedHeaderItemChangingEventArgs> handler = SelectedHeaderItemChanging;
                    if (handler != null)
                        handler(this, args);
                };

                _hitTestController.RightClickOnItem += (sender, args) =>
                {
                    EventHandler<RightClickOnItemEventArgs> handler = RightClickOnItem;
                    if (handler != null)
                        handler(this, args);
                };

                _hitTestController.SelectedLayoutChanged += (sender, args) =>
                {
                    EventHandler<SelectedHeaderItemChangedEventArgs> handler = SelectedHeaderItemChanged;
                    if (handler != null)
                        handler(this, args);
                };
            }
        }

        protected override void WndProc(ref Message m)
        {
	        // On WM_SETFOCUS the control selects itself and returns zero without passing the
	        // message to the base handler; every other message goes to the base.
	        if (m.Msg == WMSetfocus)
	        {
				Select();

		        //flag the message as handled
		        m.Result = IntPtr.Zero;
	        }
            else
            {
				//call the base handler or else mouse events at runtime will not function properly
				base.WndProc(ref m);
         
            }
		}

        public event EventHandler NeedUpdateUI;

        #endregion

        #region Methods
        /// <summary>
        /// Raises NeedUpdateUI with empty arguments; it is internal so other types in the assembly
        /// can trigger it.
        /// </summary>
        internal void NotifyNeedUpdateUI()
        {
            EventHandler handler = NeedUpdateUI;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every command key is passed to OnKeyDown first, so arrow, Home and End keys reach the
        /// navigation there. A key handled there is consumed; others go on to the base handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var keyArgs = new KeyEventArgs(keyData);
            OnKeyDown(keyArgs);
            if (keyArgs.Handled)
                return true;
            return base.ProcessCmdKey(ref msg, keyData);
        }

        public int ItemCount
        {
            get
            {
                if (_infos != null)
                    return _infos.Length;

                return 0;
            }
        }

        /// <summary>
        /// Returns a new array of the underlying infos in display order, or null rather than an
        /// empty array when nothing has been added.
        /// </summary>
        public SolsaRel.Specialized.HeaderArticle.TopSelection.Configuration.BaseHeaderItemInfo[] GetItems()
        {
            if (_infos != null)
                return _infos.Select(i => i.UnderlyingInfo).ToArray();

            return null;
        }

        public SolsaRel.Specialized.HeaderArticle.TopSelection.Configuration.BaseHeaderItemInfo GetSelectedHeaderItem()
        {
            // Returns the first item whose state has the Selected flag, so if several were flagged
            // the leftmost wins.
            BackendHeaderItemWrapper selectedItem = _infos == null ? null : _infos.FirstOrDefault(l => l.State.HasFlag(ItemState.Selected));
            if (selectedItem != null)
                return selectedItem.UnderlyingInfo;

            return null;
        }

        public SolsaRel.Specialized.HeaderArticle.TopSelection.Configuration.BaseHeaderItemInfo GetHeaderItemAt(int index)
        {
            // Out-of-range indexes, including any index while the list is empty, return null
            // instead of throwing.
            if (index < 0 || index >= ItemCount)
                return null;

            return _infos[index].UnderlyingInfo;
        }

        public void UpdateHeaderItemAt(int index, SolsaRel.Specialized.HeaderArticle.TopSelection.Configuration.BaseHeaderItemInfo info)
        {
            if (index < 0 || index >= ItemCount)
                return;

            // Only the wrapper's info is replaced; its Index and State stay, so the slot keeps its
            // selection, and just its own rectangle is invalidated.
            _infos[index].UnderlyingInfo = info;
            Invalidate(OneCombinedItemViewInfo.GetHitItemRect(_infos[index]));
            // Update forces the invalidated area to repaint immediately instead of waiting for the
            // next paint message.
            Update();
        }

        public void UpdateHeaderItem(SolsaRel.Specialized.HeaderArticle.TopSelection.Configuration.BaseHeaderItemInfo info)
        {
            if (info == null)
                return;

            // Matches by the == operator on the info; if no wrapper holds it the whole control is
            // invalidated.
            var foundInfo = _infos.FirstOrDefault(i => i.UnderlyingInfo == info);
            if (foundInfo == null)
                Invalidate();
            else
                Invalidate(OneCombinedItemViewInfo.GetHitItemRect(foundInfo));
            Update();
        }

        public void DeleteItem(SolsaRel.Specialized.HeaderArticle.TopSelection.Configuration.BaseHeaderItemInfo item)
        {
            if (item == null)
                return;

            if (_infos != null)
            {
                // The loop walks the array taken when it started, while RemoveItemAt installs a
                // new array and renumbers the shared wrappers, so a later match still removes at
                // its current position.
                foreach (BackendHeaderItemWrapper info in _infos)
                {
                    if (info.UnderlyingInfo == item)
                        RemoveItemAt(info.Index);
                }
            }
        }

        public void RemoveItemAt(int index)
        {
            if (index < 0 || index >= ItemCount)
                return;

            // Removal, resizing and reselection all happen inside this ControlRedrawPauser scope.
            using (new ControlRedrawPauser(this, true))
            {
                List<BackendHeaderItemWrapper> list = _infos.ToList();
                list.RemoveAt(index);
                _infos = list.ToArray();

                renumberInfos();

                // Shrinks by one block, plus one separator pixel only if items remain; with three
                // items the width drops by the block width plus 1, with one item by the block
                // width alone.
                Width -= DimensionInfos.OneLayoutBlockWidth;
                if (_infos.Length > 0)
                    --Width;
                
                // Selection is cleared and then moved to the left neighbour; removing index 0
                // selects the new first item, and nothing is selected if the list is now empty.
                _hitTestController.RemoveSelection();

                if (index > 0)
                    SelectItemAt(index - 1);
                else
                    SelectFirst();
            }

            ((CombinedTopSelectionSelectionControl)Parent).CheckRepositionRedrawChildAfterCountChange();
        }

        /// <summary>
        /// Restores the rule that each wrapper's Index equals its array position after a removal.
        /// </summary>
        private void renumberInfos()
        {
            if (_infos == null)
                return;

            for (int i = 0; i < _infos.Length; i++)
            {
                _infos[i].Index = i;
            }
        }

        public void RemoveSelection()
        {
            _hitTestController.RemoveSelection();
        }

        /// <summary>
        /// Simulates a left click on the item so the controller runs its normal selection path; an
        /// out-of-range index gives a null layout, and no click location is passed.
        /// </summary>
        public void SelectItemAt(int index)
        {
            var hitTestResult = new HitTestResult
            {
                Layout = index >= 0 && index < _infos.Length
                    ? _infos[index]
                    : null
            };

            _hitTestController.NotifyMouseClick(hitTestResult, MouseButtons.Left, null);

            // Afterwards every other item's Selected flag is cleared, leaving at most the
            // requested item selected.
            for (int i = 0; i < _infos.Length; i++)
            {
                if (i != index)
                    _infos[i].State &= ~ItemState.Selected;
            }
        }

        public void AddItem(SolsaRel.Specialized.HeaderArticle.TopSelection.Configuration.BaseHeaderItemInfo info)
        {
            // This grows the width by one block, plus one separator pixel only when items already
            // exist, matching the (n - 1) gaps in AddItems.
            Width += DimensionInfos.OneLayoutBlockWidth + (ItemCount > 0 ? 1 : 0);

            // Index is taken before the append, so it equals the new item's array position.
            var title = new BackendHeaderItemWrapper() { UnderlyingInfo = info, Index = ItemCount, State = ItemState.None, Tag = null };

            List<BackendHeaderItemWrapper> list = (_infos ?? new BackendHeaderItemWrapper[0]).ToList();
            list.Add(title);
            _infos = list.ToArray();

            ((CombinedTopSelectionSelectionControl)Parent).CheckRepositionRedrawChildAfterCountChange();
        }

        public void AddItems(SolsaRel.Specialized.HeaderArticle.TopSelection.Configuration.BaseHeaderItemInfo[] infos)
        {
            // Replaces the whole list and sets the width from scratch: n blocks, n - 1 separator
            // pixels, fixed margins of 8 and 7, the plus image and a trailing 8 that matches the
            // right inset used in GetPlusRect. With three items that is 3 blocks + 2 + 23 + the
            // plus width.
            Width = infos.Length * DimensionInfos.OneLayoutBlockWidth + (infos.Length - 1) + 8 + 7 + ImageInfos.PlusWidth + 8;

            var cbtitles = new List<BackendHeaderItemWrapper>();

            int titleIndex = 0;
            foreach (SolsaRel.Specialized.HeaderArticle.TopSelection.Configuration.BaseHeaderItemInfo info in infos)
            {
                // Each new wrapper starts unselected with Index equal to its position, so no item
                // is selected after this call.
                var title = new BackendHeaderItemWrapper
                {
                    UnderlyingInfo = info,
                    Index = titleIndex,
                    State = ItemState.None,
                    Tag = null
                };
                cbtitles.Add(title);
                titleIndex++;
            }
            _infos = cbtitles.ToArray();

            ((CombinedTopSelectionSelectionControl)Parent).CheckRepositionRedrawChildAfterCountChange();
        }
        #endregion

        #region paint
        protected override void OnPaintBackground(PaintEventArgs args)
        {
            base.OnPaintBackground(args);
            if (DesignModeHelper.IsDesignMode)
                return;

            // Fills only the invalidated area with the skin's background colour before OnPaint
            // draws items over it.
            args.Graphics.FillRectangle(
                SkinHelper.GetUntranslatedBrush(SkinHelper.TextTabsImageEditingDimensions.BackColor),
                args.ClipRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (DesignModeHelper.IsDesignMode)
                return;

            Rectangle effectiveClipRectangle = adjustClipRectangle(e.ClipRectangle);
            // Only the items whose slots fall inside the clip are painted; the extra bounds check
            // skips any index the helper returns past the end of the array.
            IEnumerable<int> indexes = HitTestHelper.GetCombinedItemIndexesInRect(effectiveClipRectangle,
                _infos == null ? 0 : _infos.Length);
            foreach (int index in indexes)
            {
                if (_infos != null && _infos.Length > 0 && index < _infos.Length)
                {
                    BackendHeaderItemWrapper info = _infos[index];
                    OneHeaderItemPainter.Paint(e.Graphics, info, HitTestHelper.GetCombinedItemStartX(index));
                }
            }

            Rectangle plusRect = GetPlusRect();
            // The plus button is drawn only when the clip reaches its rectangle at the right edge.
            if (effectiveClipRectangle.IntersectsWith(plusRect))
                PlusPainter.Paint(e.Graphics, _plusState, plusRect.Left, Height);

            if (_dragAndDropController.DragIndicatorInformation.DragIndicatorVisible)
            {
                // The indicator sits beside the target item: for Before it is 2 pixels left of the
                // item's start, otherwise at the block's last pixel, so an item starting at 100
                // with a 60-wide block puts it at 98 or 159.
                int indicatorX =
                    HitTestHelper.GetCombinedItemStartX(
                        _dragAndDropController.DragIndicatorInformation.ShowIndicatorBesideItem.Index);
                if (_dragAndDropController.DragIndicatorInformation.IndicatorLocation ==
                    DragIndicatorLocation.Before)
                    indicatorX -= 2;
                else
                    indicatorX += DimensionInfos.OneLayoutBlockWidth - 1;

                DragIndicatorPainter.Paint(e.Graphics, indicatorX, Height);
            }
        }

        /// <summary>
        /// Returns the clip rectangle as given; OnPaint passes its clip through this before
        /// hit-testing.
        /// </summary>
        private Rectangle adjustClipRectangle(Rectangle clipRectangle)
        {
            return clipRectangle;
        }
        #endregion

        #region interaction with parent

        public int GetXScrollPosition()
        {
            // Requires the parent to be a MyScrollableControl and reads its horizontal scroll
            // offset.
            return ((MyScrollableControl)Parent).AutoScrollPositionX;
        }

        public void SetXScrollPosition(int posX)
        {
            // Animates the parent's AutoScrollPositionX, set by property name, to posX with an
            // accelerating transition lasting 150 ms, so the scroll change is not instant.
            Transition t = new Transition(new TransitionType_Acceleration(150));
            t.add(Parent, "AutoScrollPositionX", posX);
            t.run();
        }
        #endregion interaction with parent

        #region mouse events
        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            // Drag events report screen coordinates, so each drag handler converts to client
            // coordinates before hit-testing.
            Point clientPoint = PointToClient(new Point(e.X, e.Y));
            HitTestResult hitTestResult = OneCombinedItemViewInfo.HitTest(clientPoint, _infos, ClientSize);
            // The array is passed by reference so the drag controller can replace it when a drop
            // changes the items.
            _dragAndDropController.NotifyDragDrop(e, hitTestResult, ref _infos);
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            Point clientPoint = PointToClient(new Point(e.X, e.Y));
            HitTestResult hitTestResult = OneCombinedItemViewInfo.HitTest(clientPoint, _infos, ClientSize);
            _dragAndDropController.NotifyDragEnter(e, hitTestResult);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            Point clientPoint = PointToClient(new Point(e.X, e.Y));
            HitTestResult hitTestResult = OneCombinedItemViewInfo.HitTest(clientPoint, _infos, ClientSize);
            _dragAndDropController.NotifyDragOver(e, hitTestResult);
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

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            HitTestResult hitTestResult = OneCombinedItemViewInfo.HitTest(e.Location, _infos, ClientSize);
            // Hover state is recomputed on each move; the drag controller also sees moves so it
            // can decide when a press turns into a drag.
            _plusState = hitTestResult.OverPlus
                ? ItemState.Hover
                : ItemState.None;

            _hitTestController.NotifyMouseMove(hitTestResult);

            _dragAndDropController.NotifyMouseMove(e, hitTestResult);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _hitTestController.NotifyMouseLeave();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            HitTestResult hitTestResult = OneCombinedItemViewInfo.HitTest(e.Location, _infos, ClientSize);
            _dragAndDropController.NotifyMouseDown(e, hitTestResult);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            HitTestResult hitTestResult = OneCombinedItemViewInfo.HitTest(e.Location, _infos, ClientSize);
            _dragAndDropController.NotifyMouseUp(e, hitTestResult);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // Only a left click takes focus, but every button is passed to the selection
            // controller, which raises RightClickOnItem.
            if (e.Button == MouseButtons.Left)
            {
                Select();
                Focus();
            }

            HitTestResult hitTestResult = OneCombinedItemViewInfo.HitTest(e.Location, _infos, ClientSize);

            _hitTestController.NotifyMouseClick(hitTestResult, e.Button, e.Location);

            // PlusClick fires only for a left click over the plus rectangle, after the selection
            // controller has seen the same click.
            if (hitTestResult.OverPlus && e.Button == MouseButtons.Left)
            {
                EventHandler handler = PlusClick;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }
        #endregion mouse events

        #region key events
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // With zero or one item no key is marked handled, so ProcessCmdKey passes arrows, Home
            // and End on to the base handling.
            if (ItemCount > 1)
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
	    #endregion key events

		/// <summary>
		/// Reuses the Home navigation path; does nothing when the list is null or empty.
		/// </summary>
		public void SelectFirst()
		{
			if (_infos != null && _infos.Length > 0)
			{
				_hitTestController.KeyboardGoFirst(_infos);
			}
		}

		/// <summary>
		/// Reuses the End navigation path; does nothing when the list is null or empty.
		/// </summary>
		public void SelectLast()
		{
			if (_infos != null && _infos.Length > 0)
			{
				_hitTestController.KeyboardGoLast(_infos);
			}
		}

        public Rectangle GetPlusRect()
        {
            // Right-aligned 8 pixels from the edge and centred vertically with integer division:
            // Height 31 and PlusHeight 16 give a top of 7.
            var plusRect = new Rectangle(
                Width - 8 - ImageInfos.PlusWidth,
                (Height - ImageInfos.PlusHeight)/2,
                ImageInfos.PlusWidth,
                ImageInfos.PlusHeight);
            return plusRect;
        }
    }
}
