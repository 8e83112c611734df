/*
 * Tracks which header item is hovered and which is selected in the owning control, and whether the
 * pointer is over its plus area, turning mouse and keyboard input into item-state flags, repaints
 * and events. Each Notify call copies the current value into a previous field and compares the
 * two. Only on a change does a handle method clear the flag on the old item, set it on the new
 * one, invalidate both rectangles and force an immediate repaint. Keyboard navigation builds a hit
 * result for the target index and sends it through the click path, so it gets the same changing,
 * changed and scroll-into-view steps as a mouse click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendInfos;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendViewInfos;
using SolsaRel.Specialized.HeaderArticle.TopSelection.Frontend;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendBase {
    internal sealed class HitTestController {
        /// <summary>
        /// Each previous/current pair is filled by copying current into previous before the new
        /// value is read, and the pair is compared to detect a change.
        /// </summary>
        private bool? _previousPlusHover;
        private bool? _currentPlusHover;
        private BackendHeaderItemWrapper _previousHoverLayout;
        private BackendHeaderItemWrapper _currentHoverLayout;
        private BackendHeaderItemWrapper _previousSelectedLayout;
        private BackendHeaderItemWrapper _currentSelectedLayout;
        /// <summary>
        /// The control that draws the items; invalidation, repainting, scroll position and screen
        /// conversion all go through it.
        /// </summary>
        private readonly TopSelectionRootControl _owner;

        public HitTestController(TopSelectionRootControl owner) {
            _owner = owner;
        }

        /// <summary>
        /// Clears the current item's Selected flag and repaints it, then the tracking fields.
        /// </summary>
        public void RemoveSelection() {
            if (_currentSelectedLayout != null) {
                _currentSelectedLayout.State &= ~ItemState.Selected;
                _owner.Invalidate(calcDrawRectangle(_currentSelectedLayout));
            }
            // No selection events are raised here, and Update is not called, so the cleared item
            // repaints on the control's next normal paint.
            _previousSelectedLayout = null;
            _currentSelectedLayout = null;
        }

        private void handlePlusChanged() {
            // Update paints the invalidated plus area at once, so its hover look follows the
            // pointer.
            _owner.Invalidate(_owner.GetPlusRect());
            _owner.Update();
        }

        private void handleHoverChanged() {
            bool needsUpdate = false;
            if (_previousHoverLayout.WasChanged(_currentHoverLayout)) {
                if (_previousHoverLayout != null) {
                    // The rectangle is taken before the flag changes. Both the old and the new
                    // item regions are invalidated and then painted together by one Update call.
                    Rectangle rect = calcDrawRectangle(_previousHoverLayout);
                    _previousHoverLayout.State &= ~ItemState.Hover;
                    _owner.Invalidate(rect);
                    needsUpdate = true;
                }
                if (_currentHoverLayout != null) {
                    Rectangle rect = calcDrawRectangle(_currentHoverLayout);
                    _currentHoverLayout.State |= ItemState.Hover;
                    _owner.Invalidate(rect);
                    needsUpdate = true;
                }
            }
            if (needsUpdate) {
                _owner.Update();
            }
        }


        private void handleSelectedChanged() {
            bool needsUpdate = false;
            if (_previousSelectedLayout.WasChanged(_currentSelectedLayout)) {
                if (_previousSelectedLayout != null) {
                    Rectangle rect = calcDrawRectangle(_previousSelectedLayout);
                    _previousSelectedLayout.State &= ~ItemState.Selected;
                    _owner.Invalidate(rect);
                    needsUpdate = true;
                }
                if (_currentSelectedLayout != null) {
                    Rectangle rect = calcDrawRectangle(_currentSelectedLayout);
                    _currentSelectedLayout.State |= ItemState.Selected;
                    _owner.Invalidate(rect);
                    needsUpdate = true;
                }
            }
            // The owner is also told to refresh its UI, and the new selection is then scrolled
            // into view. When the selection became null, ensureLayoutVisible does nothing.
            if (needsUpdate) {
                _owner.NotifyNeedUpdateUI();
                _owner.Update();
                ensureLayoutVisible(_currentSelectedLayout);
            }
        }

        private void ensureLayoutVisible(BackendHeaderItemWrapper layout) {
            if (layout != null) {
                Rectangle itemRect = calcDrawRectangle(layout);
                // The visible window in content coordinates starts at the horizontal scroll offset
                // and is as wide and tall as the parent's client area.
                Rectangle visibleRect = new Rectangle(_owner.GetXScrollPosition(), 0, _owner.Parent.ClientRectangle.Width, _owner.Parent.ClientRectangle.Height);
                if (!visibleRect.Contains(itemRect)) {
                    // When the item is cut off on the left, the view scrolls so the item starts 8
                    // pixels in, the same lead margin HitTestHelper uses.
                    if (itemRect.Left <= visibleRect.Left) {
                        _owner.SetXScrollPosition(itemRect.Left - 8);
                        return;
                    }
                    // Otherwise the item overflows on the right, and the view scrolls by the
                    // overflow plus an extra offset. Example: at scroll 0 with a width of 450 and
                    // an item right edge of 520, diff is 70.
                    int diff = itemRect.Right - visibleRect.Right;
                    int additionalScrollOffset = calcAdditionalScrollOffset();
                    _owner.SetXScrollPosition(_owner.GetXScrollPosition() + diff + additionalScrollOffset);
                }
            }
        }

        /// <summary>
        /// This is the parent width modulo one item slot (the block width plus a 1-pixel gap), plus
        /// 1. With a 99-pixel block the slot is 100, so a width of 450 gives 50 + 1 = 51.
        /// </summary>
        private int calcAdditionalScrollOffset() {
            int w = _owner.Parent.ClientRectangle.Width;
            int tbw = BackendDimensions.DimensionInfos.OneLayoutBlockWidth + 1;
            return Math.Abs(w % tbw) + 1;
        }

        private static Rectangle calcDrawRectangle(BackendHeaderItemWrapper layout) {
            return OneHeaderItemViewInfo.CalcDrawRectangle(layout);
        }



        /// <summary>
        /// Item hover and plus hover are tracked separately, so moving from an item onto the plus
        /// area can repaint both.
        /// </summary>
        public void NotifyMouseMove(HitTestResult hitInfo) {
            _previousHoverLayout = _currentHoverLayout;
            _currentHoverLayout = hitInfo.Layout;
            if (!_previousHoverLayout.IsEqualTo(_currentHoverLayout)) {
                handleHoverChanged();
            }
            _previousPlusHover = _currentPlusHover;
            _currentPlusHover = hitInfo.OverPlus;
            // The fields are nullable, so on the first move a null previous value differs from the
            // bool that was read, and the plus area repaints once.
            if (_previousPlusHover != _currentPlusHover) {
                handlePlusChanged();
            }
        }

        /// <summary>
        /// Only the item hover is cleared; the plus-hover pair keeps its last value.
        /// </summary>
        public void NotifyMouseLeave() {
            _previousHoverLayout = _currentHoverLayout;
            _currentHoverLayout = null;
            if (!_previousHoverLayout.IsEqualTo(_currentHoverLayout)) {
                handleHoverChanged();
            }
        }



        public event EventHandler<RightClickOnItemEventArgs> RightClickOnItem;
        public event EventHandler<SelectedHeaderItemChangingEventArgs> SelectedLayoutChanging;
        public event EventHandler<SelectedHeaderItemChangedEventArgs> SelectedLayoutChanged;

        /// <summary>
        /// Order of steps: record the previous selection, ask the SelectedLayoutChanging listeners
        /// (only when a different item was hit), store the new item, raise SelectedLayoutChanged,
        /// update the flags and scroll, then raise RightClickOnItem for right clicks.
        /// </summary>
        public void NotifyMouseClick(HitTestResult hitInfo, MouseButtons buttons = MouseButtons.Left, Point? pos = null) {
            if (hitInfo.IsOnAny()) {
                _previousSelectedLayout = _currentSelectedLayout;
                if (hitInfo.IsOnLayout()) {
                    if (!_previousSelectedLayout.IsEqualTo(hitInfo.Layout)) {
                        var args = new SelectedHeaderItemChangingEventArgs(_previousSelectedLayout == null ? null : _previousSelectedLayout.UnderlyingInfo, hitInfo.Layout.Index, hitInfo.Layout.UnderlyingInfo, buttons, pos);
                        OnSelectedHeaderItemChanging(args);
                        // A cancelled change returns before the current selection is replaced, so
                        // no changed event, repaint or right-click event follows.
                        if (args.Cancel) {
                            return;
                        }
                    }
                    _currentSelectedLayout = hitInfo.Layout;
                }
                if (!_previousSelectedLayout.IsEqualTo(_currentSelectedLayout)) {
                    // Listeners get the changed event before the item flags are updated and the
                    // control is repainted.
                    var args = new SelectedHeaderItemChangedEventArgs(_previousSelectedLayout == null ? null : _previousSelectedLayout.UnderlyingInfo, hitInfo.Layout.Index, hitInfo.Layout.UnderlyingInfo, buttons, pos);
                    OnSelectedHeaderItemChanged(args);
                    handleSelectedChanged();
                }
                // This is raised whether or not the selection changed. A missing pos becomes (0,0)
                // before it is converted to screen coordinates.
                if (buttons == MouseButtons.Right) {
                    var args = new RightClickOnItemEventArgs(hitInfo.Layout.Index, hitInfo.Layout.UnderlyingInfo, buttons, _owner.PointToScreen(pos.GetValueOrDefault()));
                    handleRightClick(args);
                }
            }
        }

        private void OnSelectedHeaderItemChanging(SelectedHeaderItemChangingEventArgs args) {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave it null.
            EventHandler<SelectedHeaderItemChangingEventArgs> handler = SelectedLayoutChanging;
            if (handler != null)
                handler(this, args);
        }

        private void OnSelectedHeaderItemChanged(SelectedHeaderItemChangedEventArgs args) {
            EventHandler<SelectedHeaderItemChangedEventArgs> handler = SelectedLayoutChanged;
            if (handler != null)
                handler(this, args);
        }

        private void handleRightClick(RightClickOnItemEventArgs args) {
            EventHandler<RightClickOnItemEventArgs> handler = RightClickOnItem;
            if (handler != null)
                handler(this, args);
        }

        /// <summary>
        /// The index is floored at 0, so going left from the first item targets item 0 again. The
        /// move is sent as a left click, so listeners can cancel it just like a mouse selection.
        /// </summary>
        public void KeyboardGoLeft(BackendHeaderItemWrapper[] infos) {
            if (infos == null || infos.Length <= 0)
                return;
            var index = SelectionHelper.GetSelectedLayoutIndex(infos);
            HitTestResult info = SelectionHelper.MakeHiInfoForIndex(Math.Max(index - 1, 0), infos);
            NotifyMouseClick(info);
        }

        public void KeyboardGoRight(BackendHeaderItemWrapper[] infos) {
            if (infos == null || infos.Length <= 0)
                return;
            var index = SelectionHelper.GetSelectedLayoutIndex(infos);
            // The index is clamped to the last item, so going right from the end stays there.
            HitTestResult info = SelectionHelper.MakeHiInfoForIndex(Math.Min(index + 1, infos.Length - 1), infos);
            NotifyMouseClick(info);
        }

        public void KeyboardGoFirst(BackendHeaderItemWrapper[] infos) {
            if (infos == null || infos.Length <= 0)
                return;
            HitTestResult info = SelectionHelper.MakeHiInfoForIndex(0, infos);
            NotifyMouseClick(info);
        }

        public void KeyboardGoLast(BackendHeaderItemWrapper[] infos) {
            if (infos == null || infos.Length <= 0)
                return;
            HitTestResult info = SelectionHelper.MakeHiInfoForIndex(infos.Length - 1, infos);
            NotifyMouseClick(info);
        }
    }
}
