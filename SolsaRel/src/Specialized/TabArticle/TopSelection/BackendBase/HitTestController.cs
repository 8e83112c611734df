/*
 * Tracks which tab item is hovered and which is selected in the owner's top selection strip,
 * turning hit-test results from mouse and keyboard input into item state flags, repaints and
 * events. Mouse moves and mouse leaves feed the hover pair of fields, while clicks feed the
 * selected pair. A click first raises a cancelable changing event, then stores the new item, then
 * raises a changed event. Each handler invalidates the old and new item rectangles and forces an
 * update, and a selection change also scrolls the new item into view. Keyboard moves build a left
 * click on a neighbouring item, so they go through the same click path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendDimensions;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendInfos;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendViewInfos;
using SolsaRel.Specialized.TabArticle.TopSelection.Frontend;

namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendBase
{
  internal sealed class HitTestController
  {
    /// <summary>
    /// Clears the current item's Selected flag and repaints it, then the tracked references.
    /// </summary>
    public void RemoveSelection()
    {
      // Only the flag and the paint are cleared here; no changing or changed event is raised, so
      // listeners keep their last known selection.
      if (_currentSelectedLayout != null)
      {
        _currentSelectedLayout.State &= ~ItemState.Selected;
        _owner.Invalidate(calcDrawRectangle(_currentSelectedLayout));
      }
      _previousSelectedLayout = null;
      _currentSelectedLayout = null;
    }

    #region Hover handling

    /// <summary>
    /// Null until the first mouse move, so that first move always repaints the [+] area whatever
    /// its hover value is.
    /// </summary>
    private bool? _previousPlusHover;
    private bool? _currentPlusHover;

    private void handlePlusChanged()
    {
      _owner.Invalidate(_owner.GetPlusRect());
      // Update paints the invalidated region at once instead of waiting for the next paint
      // message.
      _owner.Update();
    }

    /// <summary>
    /// NotifyMouseMove and NotifyMouseLeave shift the current item into previous before
    /// handleHoverChanged compares the two.
    /// </summary>
    private BackendTabItemWrapper _previousHoverLayout;
    private BackendTabItemWrapper _currentHoverLayout;

    private void handleHoverChanged()
    {
      bool updated = false;
      if (_previousHoverLayout.WasChanged(_currentHoverLayout))
      {
        if (_previousHoverLayout != null)
        {
          // Both rectangles are invalidated, so the old item loses its hover look and the new one
          // gains it in the same Update.
          Rectangle previousDrawRectangle = calcDrawRectangle(_previousHoverLayout);
          _previousHoverLayout.State &= ~ItemState.Hover;
          _owner.Invalidate(previousDrawRectangle);
          updated = true;
        }

        if (_currentHoverLayout != null)
        {
          Rectangle currentDrawRectangle = calcDrawRectangle(_currentHoverLayout);
          _currentHoverLayout.State |= ItemState.Hover;
          _owner.Invalidate(currentDrawRectangle);
          updated = true;
        }
      }

      // Update is forced only when at least one rectangle was invalidated.
      if (updated)
      {
        _owner.Update();
      }
    }

    #endregion

    #region Selection handling

    /// <summary>
    /// NotifyMouseClick sets this pair, and RemoveSelection clears both.
    /// </summary>
    private BackendTabItemWrapper _previousSelectedLayout;
    private BackendTabItemWrapper _currentSelectedLayout;

    private void handleSelectedChanged()
    {
      bool updated = false;
      if (_previousSelectedLayout.WasChanged(_currentSelectedLayout))
      {
        if (_previousSelectedLayout != null)
        {
          Rectangle previousDrawRectangle = calcDrawRectangle(_previousSelectedLayout);
          _previousSelectedLayout.State &= ~ItemState.Selected;
          _owner.Invalidate(previousDrawRectangle);
          updated = true;
        }

        if (_currentSelectedLayout != null)
        {
          Rectangle currentDrawRectangle = calcDrawRectangle(_currentSelectedLayout);
          _currentSelectedLayout.State |= ItemState.Selected;
          _owner.Invalidate(currentDrawRectangle);
          updated = true;
        }
      }

      // NotifyNeedUpdateUI runs before the repaint and the scroll, so the owner hears of the new
      // selection first.
      if (updated)
      {
        _owner.NotifyNeedUpdateUI();
        _owner.Update();
        ensureLayoutVisible(_currentSelectedLayout);
      }
    }

    /// <summary>
    /// Scrolls horizontally only when the item's draw rectangle is not wholly inside the visible
    /// area, which starts at the scroll offset and spans the parent's client size.
    /// </summary>
    private void ensureLayoutVisible(BackendTabItemWrapper layout)
    {
      if (layout != null)
      {
        Rectangle currentDrawRectangle = calcDrawRectangle(layout);
        var visibleRect = new Rectangle(_owner.GetXScrollPosition(), 0,
          _owner.Parent.ClientRectangle.Width,
          _owner.Parent.ClientRectangle.Height);
        if (!visibleRect.Contains(currentDrawRectangle))
        {
          int additionalScrollOffset = calcAdditionalScrollOffset();
          // Items at or past the left edge are aligned with an 8-pixel margin, the same left
          // offset HitTestHelper uses; items past the right edge are scrolled by their overshoot
          // plus extra slack.
          if (currentDrawRectangle.Left <= visibleRect.Left)
          {
            _owner.SetXScrollPosition(currentDrawRectangle.Left - 8);
          }
          else
          {
            int diff = currentDrawRectangle.Right - visibleRect.Right;
            _owner.SetXScrollPosition(
              _owner.GetXScrollPosition() + diff + additionalScrollOffset);
          }
        }
      }
    }

    /// <summary>
    /// Returns the part of the client width that does not fill a whole block, plus 12. With a
    /// 100-pixel block (OneLayoutBlockWidth of 88) and a 530-pixel client width, 530 % 100 = 30,
    /// giving 42.
    /// </summary>
    private int calcAdditionalScrollOffset()
    {
      int layoutWidth = _owner.Parent.ClientRectangle.Width;
      int layoutBlockWidth = DimensionInfos.OneLayoutBlockWidth + 12;
      int tmpDiv = Math.Abs(layoutWidth % layoutBlockWidth);
      return tmpDiv + 12;
    }

    #endregion

    private static Rectangle calcDrawRectangle(BackendTabItemWrapper layout)
    {
      return OneTabItemViewInfo.CalcDrawRectangle(layout);
    }

    /// <summary>
    /// Called for each mouse move; hover repaints happen only when the item under the cursor or the
    /// [+] hover state differs from the last call.
    /// </summary>
    public void NotifyMouseMove(HitTestResult hitInfo)
    {
      _previousHoverLayout = _currentHoverLayout;
      _currentHoverLayout = hitInfo.Layout;
      if (!(_previousHoverLayout.IsEqualTo(_currentHoverLayout)))
      {
        handleHoverChanged();
      }

      _previousPlusHover = _currentPlusHover;
      _currentPlusHover = hitInfo.OverPlus;
      if ((_previousPlusHover == null) || (_currentPlusHover != _previousPlusHover))
      {
        handlePlusChanged();
      }
    }

    /// <summary>
    /// Clears the item hover when the pointer leaves; the [+] hover state is kept as it is.
    /// </summary>
    public void NotifyMouseLeave()
    {
      _previousHoverLayout = _currentHoverLayout;
      _currentHoverLayout = null;
      if (!(_previousHoverLayout.IsEqualTo(_currentHoverLayout)))
      {
        handleHoverChanged();
      }
    }

    private readonly TopSelectionRootControl _owner;

    public HitTestController(TopSelectionRootControl owner)
    {
      _owner = owner;
    }

    public event EventHandler<RightClickOnItemEventArgs> RightClickOnItem;

    public event EventHandler<SelectedTabItemChangingEventArgs> SelectedTabChanging;

    public event EventHandler<SelectedTabItemChangedEventArgs> SelectedTabChanged;

    /// <summary>
    /// The default arguments let the keyboard methods pass only a hit result, which is then handled
    /// as a left click with no position.
    /// </summary>
    public void NotifyMouseClick(HitTestResult hitInfo,
      MouseButtons buttons = MouseButtons.Left, Point? pos = null)
    {
      if (hitInfo.IsOnAny())
      {
        // If the user is clicking on [+] - we do not know specific selected layout
        _previousSelectedLayout = _currentSelectedLayout;
        // Only a hit on an item can change the selection; for any other hit, previous and current
        // stay equal, so the change block below is skipped.
        if (hitInfo.IsOnLayout())
        {
          // Clicking the item that is already selected raises no changing event.
          if (!_previousSelectedLayout.IsEqualTo(hitInfo.Layout))
          {
            var eArgsPre = new SelectedTabItemChangingEventArgs(
              _previousSelectedLayout == null ? null : _previousSelectedLayout.UnderlyingInfo,
              hitInfo.Layout.Index, hitInfo.Layout.UnderlyingInfo,
              buttons, pos);
            OnSelectedTabItemChanging(eArgsPre);
            // A cancel returns before the new item is stored, so the selection and its flags stay
            // as they were.
            if (eArgsPre.Cancel)
            {
              return;
            }
          }
          _currentSelectedLayout = hitInfo.Layout;
        }
        // The changed event is raised before handleSelectedChanged moves the flags, so handlers
        // run while the old item still has the Selected flag.
        if (!(_previousSelectedLayout.IsEqualTo(_currentSelectedLayout)))
        {
          var eArgsPost = new SelectedTabItemChangedEventArgs(
            _previousSelectedLayout == null ? null : _previousSelectedLayout.UnderlyingInfo,
            hitInfo.Layout.Index, hitInfo.Layout.UnderlyingInfo,
            buttons, pos);
          OnSelectedTabItemChanged(eArgsPost);
          handleSelectedChanged();
        }
        // A cancelled change has already returned, so no right-click event follows it. A missing
        // position becomes the control's origin converted to screen coordinates.
        if (buttons == MouseButtons.Right)
        {
          var args = new RightClickOnItemEventArgs(hitInfo.Layout.Index,
            hitInfo.Layout.UnderlyingInfo, buttons,
            _owner.PointToScreen(pos.GetValueOrDefault()));
          handleRightClick(args);
        }
      }
    }

    /// <summary>
    /// The delegate is copied to a local so that a handler removed between the null check and the
    /// call does not cause a failure.
    /// </summary>
    private void OnSelectedTabItemChanging(SelectedTabItemChangingEventArgs args)
    {
      var handler = SelectedTabChanging;
      if (handler != null) handler(this, args);
    }

    private void OnSelectedTabItemChanged(SelectedTabItemChangedEventArgs args)
    {
      var handler = SelectedTabChanged;
      if (handler != null) handler(this, args);
    }

    private void handleRightClick(RightClickOnItemEventArgs args)
    {
      var handler = RightClickOnItem;
      if (handler != null) handler(this, args);
    }

    /// <summary>
    /// Uses the selected item's Index as a position in the array and moves one to the left,
    /// stopping at 0. With item 3 selected the click goes to item 2; at item 0 it targets the
    /// selected item again, so nothing changes.
    /// </summary>
    public void KeyboardGoLeft(BackendTabItemWrapper[] infos)
    {
      if ((infos == null) || (infos.Length <= 0))
      {
        return;
      }
      int selectedLayoutIndex = SelectionHelper.GetSelectedLayoutIndex(infos);
      HitTestResult hiInfo = SelectionHelper.MakeHiInfoForIndex(
        Math.Max(selectedLayoutIndex - 1, 0), infos);
      NotifyMouseClick(hiInfo);
    }

    /// <summary>
    /// Mirrors KeyboardGoLeft and is capped at the last position. With no item selected, the search
    /// returns 0, so the move lands on item 1.
    /// </summary>
    public void KeyboardGoRight(BackendTabItemWrapper[] infos)
    {
      if ((infos == null) || (infos.Length <= 0))
      {
        return;
      }
      int selectedLayoutIndex = SelectionHelper.GetSelectedLayoutIndex(infos);
      HitTestResult hiInfo = SelectionHelper.MakeHiInfoForIndex(
        Math.Min(selectedLayoutIndex + 1, infos.Length - 1), infos);
      NotifyMouseClick(hiInfo);
    }

    /// <summary>
    /// The first and last moves go straight to one end of the array through the same click path.
    /// </summary>
    public void KeyboardGoFirst(BackendTabItemWrapper[] infos)
    {
      if ((infos == null) || (infos.Length <= 0))
      {
        return;
      }
      HitTestResult hiInfo = SelectionHelper.MakeHiInfoForIndex(0, infos);
      NotifyMouseClick(hiInfo);
    }

    public void KeyboardGoLast(BackendTabItemWrapper[] infos)
    {
      if ((infos == null) || (infos.Length <= 0))
      {
        return;
      }
      HitTestResult hiInfo = SelectionHelper.MakeHiInfoForIndex(infos.Length - 1, infos);
      NotifyMouseClick(hiInfo);
    }
  }
}
