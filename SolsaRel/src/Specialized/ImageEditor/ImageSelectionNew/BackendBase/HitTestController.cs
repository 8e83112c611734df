#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;

using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendDimensions;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendInfos;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendViewInfos;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.Frontend;

#endregion

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendBase
{
    /// <summary>
    /// Controls the hit testing.
    /// </summary>
    internal sealed class HitTestController
    {
        /// <summary>
        /// Null means no mouse move has been seen yet, so the first move always repaints the plus
        /// area.
        /// </summary>
        private Boolean? _previousPlusHover;
        private Boolean? _currentPlusHover;

        private BackendHeaderItemWrapper _previousHoverLayout;
        private BackendHeaderItemWrapper _currentHoverLayout;

        private BackendHeaderItemWrapper _previousSelectedLayout;
        private BackendHeaderItemWrapper _currentSelectedLayout;

        private readonly TopSelectionRootControl _owner;

        /// <summary>
        /// Initializes a new instance of the <see cref="HitTestController"/> class.
        /// </summary>
        /// <param name="owner">The owner of the hit test controller</param>
        public HitTestController(TopSelectionRootControl owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Removes the selection of the current control.
        /// </summary>
        public void RemoveSelection()
        {
            // The current item's Selected flag is cleared and its area repainted, then the tracked
            // references are cleared.
            if (_currentSelectedLayout != null)
            {
                _currentSelectedLayout.State &= ~ItemState.Selected;
                _owner.Invalidate(calcDrawRectangle(_currentSelectedLayout));
            }
            _previousSelectedLayout = null;
            _currentSelectedLayout = null;
        }

        /// <summary>
        /// Handles the plus status changed event.
        /// </summary>
        private void handlePlusChanged()
        {
            _owner.Invalidate(_owner.GetPlusRect());
            _owner.Update();
        }

        /// <summary>
        /// Handles the hover status changed event.
        /// </summary>
        private void handleHoverChanged()
        {
            Boolean changed = false;
            if (BackendInfoWrapperExtensions.WasChanged(_previousHoverLayout, _currentHoverLayout))
            {
                // Only the old and new item rectangles are invalidated, not the whole control.
                if (_previousHoverLayout != null)
                {
                    Rectangle previousHoverRect = calcDrawRectangle(_previousHoverLayout);
                    _previousHoverLayout.State &= ~ItemState.Hover;
                    _owner.Invalidate(previousHoverRect);

                    changed = true;
                }

                if (_currentHoverLayout != null)
                {
                    Rectangle currentHoverRect = calcDrawRectangle(_currentHoverLayout);
                    _currentHoverLayout.State |= ItemState.Hover;
                    _owner.Invalidate(currentHoverRect);

                    changed = true;
                }
            }

            if (changed)
            {
                // Update paints the invalidated rectangles before listeners hear of the new hover
                // item, which is null when nothing is hovered.
                _owner.Update();
                _owner.NotifyHoverChanged(_currentHoverLayout);
            }
        }

        /// <summary>
        /// Handles the selected item changed event.
        /// </summary>
        private void handleSelectedChanged()
        {
            Boolean changed = false;
            if (BackendInfoWrapperExtensions.WasChanged(_previousSelectedLayout, _currentSelectedLayout))
            {
                if (_previousSelectedLayout != null)
                {
                    Rectangle previousSelectedRect = calcDrawRectangle(_previousSelectedLayout);
                    _previousSelectedLayout.State &= ~ItemState.Selected;
                    _owner.Invalidate(previousSelectedRect);
                    changed = true;
                }

                if (_currentSelectedLayout != null)
                {
                    Rectangle currentSelectedRect = calcDrawRectangle(_currentSelectedLayout);
                    _currentSelectedLayout.State |= ItemState.Selected;
                    _owner.Invalidate(currentSelectedRect);
                    changed = true;
                }
            }

            if (changed)
            {
                // Order: listeners are notified, the change is painted, then the new selection is
                // scrolled into view.
                _owner.NotifyNeedUpdateUI();
                _owner.Update();
                ensureLayoutVisible(_currentSelectedLayout);
            }
        }

        /// <summary>
        /// Ensures the layout visible.
        /// </summary>
        /// <param name="layout">The layout</param>
        private void ensureLayoutVisible(BackendHeaderItemWrapper layout)
        {
            if (layout != null)
            {
                Rectangle layoutRect = calcDrawRectangle(layout);
                // The view rectangle is in scrolled content coordinates: it starts at the current
                // scroll offset and is as wide as the parent's client area.
                var viewRect = new Rectangle(_owner.GetXScrollPosition(), 0, _owner.Parent.ClientRectangle.Width,
                                             _owner.Parent.ClientRectangle.Height);

                if (!viewRect.Contains(layoutRect))
                {
                    int additionalOffset = calcAdditionalScrollOffset();

                    // An item cut off on the left is scrolled to sit 8 px from the view's left
                    // edge.
                    if (layoutRect.Left <= viewRect.Left)
                    {
                        _owner.SetXScrollPosition(layoutRect.Left - 8);
                    }
                    else
                    {
                        // An item cut off on the right is scrolled by its overhang plus the extra
                        // offset, e.g. view ends at 500, item at 560: 60 + extra.
                        int offsetToScrollRight = layoutRect.Right - viewRect.Right;
                        _owner.SetXScrollPosition(_owner.GetXScrollPosition() + offsetToScrollRight + additionalOffset);
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the additional scroll offset.
        /// </summary>
        /// <returns>The additional scroll offset</returns>
        private int calcAdditionalScrollOffset()
        {
            // Extra offset is the part of the visible width that does not fill a whole item slot,
            // plus one. E.g. width 450, slot 100 (block 99 + 1 separator): 50 + 1 = 51.
            int remainingSpace = _owner.Parent.ClientRectangle.Width;

            int onePossibleBlockWidth = DimensionInfos.OneLayoutBlockWidth + 1;

            return Math.Abs(remainingSpace % onePossibleBlockWidth) + 1;
        }

        /// <summary>
        /// Calculates the layout draw rectangle.
        /// </summary>
        /// <param name="layout">The layout</param>
        /// <returns>The layout draw rectangle</returns>
        private static Rectangle calcDrawRectangle(BackendHeaderItemWrapper layout)
        {
            return OneHeaderItemViewInfo.CalcDrawRectangle(layout);
        }

        /// <summary>
        /// Notifies the controller about a mouse move event.
        /// </summary>
        /// <param name="hitInfo">The hit information about the hit test.</param>
        public void NotifyMouseMove(HitTestResult hitInfo)
        {
            // Hover detection: hover layout
            _previousHoverLayout = _currentHoverLayout;
            // Current is shifted to previous first, so only a real change of hovered item causes a
            // repaint.
            _currentHoverLayout = hitInfo.Layout;

            if (!BackendInfoWrapperExtensions.IsEqualTo(_previousHoverLayout, _currentHoverLayout))
            {
                handleHoverChanged();
            }

            // Hover detection: plus button
            _previousPlusHover = _currentPlusHover;
            _currentPlusHover = hitInfo.OverPlus;

            // The plus area is repainted on the first move and whenever its hover state flips.
            if (!_previousPlusHover.HasValue || _currentPlusHover != _previousPlusHover)
            {
                handlePlusChanged();
            }
        }

        /// <summary>
        /// Notifies the controller that the mouse left the control.
        /// </summary>
        public void NotifyMouseLeave()
        {
            _previousHoverLayout = _currentHoverLayout;
            _currentHoverLayout = null;

            if (!BackendInfoWrapperExtensions.IsEqualTo(_previousHoverLayout, _currentHoverLayout))
            {
                handleHoverChanged();
            }
        }

        /// <summary>
        ///   <para>Occurs when the control is about to change the selected item.</para>
        /// </summary>
        /// <remarks>The control will change the selected header item then.</remarks>
        public event EventHandler<SelectedHeaderItemChangingEventArgs> SelectedLayoutChanging;

        /// <summary>
        ///   <para>Occurs when the control changed the selected item.</para>
        /// </summary>
        public event EventHandler<SelectedHeaderItemChangedEventArgs> SelectedLayoutChanged;

        /// <summary>
        ///   <para>Occurs when the user presses the right mouse button on an item in
        ///         control.</para>
        /// </summary>
        public event EventHandler<RightClickOnItemEventArgs> RightClickOnItem;

        /// <summary>
        /// Notifies the controller about a mouse click event.
        /// </summary>
        /// <param name="hitInfo">The hit information about the hit test.</param>
        public void NotifyMouseClick(HitTestResult hitInfo, MouseButtons buttons = MouseButtons.Left, Point? pos = null)
        {
            // Clicks that hit nothing leave selection unchanged and raise no events.
            if (hitInfo.IsOnAny())
            {
                // Previous is captured before any change, so a cancelled Changing event returns
                // with the selection untouched.
                _previousSelectedLayout = _currentSelectedLayout;

                if (hitInfo.IsOnLayout())
                {
                    // Changing is raised only for a different item. Clicking the selected item
                    // again skips it, but a right-click is still reported.
                    if (!BackendInfoWrapperExtensions.IsEqualTo(_previousSelectedLayout, hitInfo.Layout))
                    {
                        var args = new SelectedHeaderItemChangingEventArgs(
                            _previousSelectedLayout == null ? null : _previousSelectedLayout.UnderlyingInfo, hitInfo.Layout.Index,
                            hitInfo.Layout.UnderlyingInfo, buttons, pos);
                        OnSelectedHeaderItemChanging(args);

                        if (args.Cancel)
                        {
                            return;
                        }
                    }

                    _currentSelectedLayout = hitInfo.Layout;
                }

                if (!BackendInfoWrapperExtensions.IsEqualTo(_previousSelectedLayout, _currentSelectedLayout))
                {
                    var args = new SelectedHeaderItemChangedEventArgs(
                        _previousSelectedLayout == null ? null : _previousSelectedLayout.UnderlyingInfo, hitInfo.Layout.Index,
                        hitInfo.Layout.UnderlyingInfo, buttons, pos);
                    // Subscribers get Changed before the view is repainted and scrolled.
                    OnSelectedHeaderItemChanged(args);

                    // Detect whether the selected item was changed by the end user and update the view if necessary.
                    handleSelectedChanged();
                }

                if (buttons == MouseButtons.Right)
                {
                    // With no position given, (0,0) in client coordinates is converted to screen
                    // coordinates.
                    var args = new RightClickOnItemEventArgs( hitInfo.Layout.Index,
                        hitInfo.Layout.UnderlyingInfo, buttons, _owner.PointToScreen(pos.GetValueOrDefault()));
                    handleRightClick(args);
                }
            }
        }

        /// <summary>
        /// Alerts subscribers that the selected header item will change.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnSelectedHeaderItemChanging(SelectedHeaderItemChangingEventArgs args)
        {
            if (SelectedLayoutChanging != null)
            {
                SelectedLayoutChanging(this, args);
            }
        }

        /// <summary>
        /// Alerts subscribers that the selected header item has changed.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnSelectedHeaderItemChanged(SelectedHeaderItemChangedEventArgs args)
        {
            if (SelectedLayoutChanged != null)
            {
                SelectedLayoutChanged(this, args);
            }
        }

        /// <summary>
        /// Alerts subscribers that a item was right clicked.
        /// </summary>
        /// <param name="args">The args.</param>
        private void handleRightClick(RightClickOnItemEventArgs args)
        {
            if (RightClickOnItem != null)
            {
                RightClickOnItem(this, args);
            }
        }

        /// <summary>
        /// Triggers the left keyboard arrow.
        /// </summary>
        /// <param name="infos">The layout infos.</param>
        public void KeyboardGoLeft(BackendHeaderItemWrapper[] infos)
        {
            if (infos == null || infos.Length <= 0)
            {
                return;
            }

            int currentIndex = SelectionHelper.GetSelectedLayoutIndex(infos);
            // Clamped at the first item, so at the start this re-clicks the selected item and no
            // change events fire. Keyboard moves go through NotifyMouseClick, so subscribers can
            // cancel them too.
            HitTestResult hitInfo = SelectionHelper.MakeHiInfoForIndex(Math.Max(currentIndex - 1, 0), infos);
            NotifyMouseClick(hitInfo);
        }

        /// <summary>
        /// Triggers the right keyboard arrow.
        /// </summary>
        /// <param name="infos">The layout infos.</param>
        public void KeyboardGoRight(BackendHeaderItemWrapper[] infos)
        {
            if (infos == null || infos.Length <= 0)
            {
                return;
            }

            int currentIndex = SelectionHelper.GetSelectedLayoutIndex(infos);
            // Clamped at the last item, so at the end this re-clicks the selected item.
            HitTestResult hitInfo = SelectionHelper.MakeHiInfoForIndex(Math.Min(currentIndex + 1, infos.Length - 1),
                                                                       infos);
            NotifyMouseClick(hitInfo);
        }

        /// <summary>
        /// Selects the first item.
        /// </summary>
        /// <param name="infos">The layout infos.</param>
        public void KeyboardGoFirst(BackendHeaderItemWrapper[] infos)
        {
            if (infos == null || infos.Length <= 0)
            {
                return;
            }

            HitTestResult hitInfo = SelectionHelper.MakeHiInfoForIndex(0, infos);
            NotifyMouseClick(hitInfo);
        }

        /// <summary>
        /// Selects the last item.
        /// </summary>
        /// <param name="infos">The layout infos.</param>
        public void KeyboardGoLast(BackendHeaderItemWrapper[] infos)
        {
            if (infos == null || infos.Length <= 0)
            {
                return;
            }

            HitTestResult hitInfo = SelectionHelper.MakeHiInfoForIndex(infos.Length - 1, infos);
            NotifyMouseClick(hitInfo);
        }
    }
}
