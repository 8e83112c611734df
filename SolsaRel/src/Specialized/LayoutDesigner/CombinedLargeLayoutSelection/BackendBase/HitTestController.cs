/*
 * Tracks which layout the pointer hovers over and which layout is selected in the large layout
 * picker, setting the Hover and Selected flags on the wrapper objects and repainting the owner
 * control. Mouse moves, mouse leave, clicks and keyboard steps each set a previous/current pair of
 * fields, then call a shared helper. The helper clears the flag on the old wrapper, sets it on the
 * new one, invalidates both rectangles and repaints once. Selection changes raise a cancellable
 * Changing event before they apply and a Changed event after the repaint. They also scroll the
 * owner so the new selection is visible.
 */
using System;
using System.Drawing;
using SolsaRel;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendDimensions;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendInfos;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendViewInfos;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.Frontend;

namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendBase
{
	/// <summary>
	/// Manages the hover and selection states of the layouts.
	/// </summary>
	internal sealed class HitTestController
	{
		#region Events

		/// <summary>
		/// Called when the underlying selected layout is about to change.
		/// </summary>
		public event EventHandler<SelectedLayoutChangingEventArgs> SelectedLayoutChanging;

		/// <summary>
		/// Called when the underlying selected layout has changed.
		/// </summary>
		public event EventHandler<SelectedLayoutChangedEventArgs> SelectedLayoutChanged;

		#endregion

		#region Members

		// current hover state
		private BackendLayoutWrapper _previousHoverLayout;
		/// <summary>
		/// Between calls only the current fields matter; the previous fields hold the old value
		/// just long enough for the handle helpers to unflag it.
		/// </summary>
		private BackendLayoutWrapper _currentHoverLayout;

		// current selected state
		private BackendLayoutWrapper _previousSelectedLayout;
		private BackendLayoutWrapper _currentSelectedLayout;
		private readonly LayoutSelectRootControl _owner;

		#endregion

		#region ctor

		public HitTestController(LayoutSelectRootControl owner)
		{
			_owner = owner;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Removes any selected states.
		/// </summary>
		public void RemoveSelection()
		{
			// This clears the Selected flag on the wrapper and repaints it. No Changing or Changed
			// event is raised.
			_previousSelectedLayout = _currentSelectedLayout;
			_currentSelectedLayout = null;
			handleSelectedChanged();
			// Reset afterwards so a stale wrapper is not kept as the previous selection.
			_previousSelectedLayout = null;
		}

		#endregion

		#region Private helpers

		private void handleHoverChanged()
		{
			bool invalidated = false;

			// handle unhover
			if (BackendInfoWrapperExtensions.WasChanged(_previousHoverLayout, _currentHoverLayout))
			{
				if (_previousHoverLayout != null)
				{
					// redraw layout
					var previousRect = calcDrawRectangle(_previousHoverLayout);
					_previousHoverLayout.State &= ~ItemState.Hover;

					// Invalidate only marks the region; the single Update at the end repaints the
					// old and new rectangles in one pass.
					_owner.Invalidate(previousRect);
					invalidated = true;

				}

				// handle new hover
				if (_currentHoverLayout != null)
				{
					// redraw layout
					var currentRect = calcDrawRectangle(_currentHoverLayout);
					_currentHoverLayout.State |= ItemState.Hover;

					_owner.Invalidate(currentRect);
					invalidated = true;
				}
			}


			// Finally update!
			if (invalidated)
			{
				_owner.Update();
			}
		}

		private void handleSelectedChanged()
		{
			bool invalidated = false;

			// handle unselect
			if (BackendInfoWrapperExtensions.WasChanged(_previousSelectedLayout, _currentSelectedLayout))
			{
				if (_previousSelectedLayout != null)
				{
					// redraw layout
					var previousRect = calcDrawRectangle(_previousSelectedLayout);
					_previousSelectedLayout.State &= ~ItemState.Selected;

					_owner.Invalidate(previousRect);
					invalidated = true;

				}

				// handle new selection
				if (_currentSelectedLayout != null)
				{
					// redraw layout
					var currentRect = calcDrawRectangle(_currentSelectedLayout);
					_currentSelectedLayout.State |= ItemState.Selected;

					_owner.Invalidate(currentRect);
					invalidated = true;
				}
			}


			// Finally update!
			if (invalidated)
			{
				_owner.NotifyNeedUpdateUI();
				_owner.Update();

				// Runs only after a real change; after RemoveSelection the current layout is null
				// and nothing scrolls.
				ensureLayoutVisible(_currentSelectedLayout);
			}
		}

		private void ensureLayoutVisible(BackendLayoutWrapper layout)
		{
			if (layout != null)
			{
				var boxPos = calcDrawRectangle(layout);
				// The visible window is expressed at the current horizontal scroll offset, so it
				// can be compared directly with the layout's draw rectangle.
				var clientRect = new Rectangle(_owner.GetXScrollPosition(), 0, _owner.Parent.ClientRectangle.Width, _owner.Parent.ClientRectangle.Height);

				if (!clientRect.Contains(boxPos))
				{
					int offset = calcAdditionalScrollOffset();

					if (boxPos.Left <= clientRect.Left)
					{
						// A layout cut off on the left is scrolled to start 8 pixels right of the
						// visible edge.
						_owner.SetXScrollPosition(boxPos.Left - 8);
					}
					else
					{
						var deltaRight = boxPos.Right - clientRect.Right;
						// Scrolls right by the overflow plus the extra offset. Example: scroll 100
						// and width 500 give a window of 100..600. A box ending at 650 gives a
						// delta of 50, and an offset of 34 moves the scroll to 184.
						_owner.SetXScrollPosition(_owner.GetXScrollPosition() + deltaRight + offset);
					}
				}
			}
		}

		/// <summary>
		/// Returns the width left over after fitting whole blocks (block width plus 4 spacing) into
		/// the parent, plus 4. Example: width 530 with 100-pixel blocks leaves 30, so it returns
		/// 34.
		/// </summary>
		private int calcAdditionalScrollOffset()
		{
			int totalWidth = _owner.Parent.ClientRectangle.Width;
			int blockWidthWithSpacing = DimensionInfos.OneLayoutBlockWidth + 4;

			int restWidth = Math.Abs(totalWidth % blockWidthWithSpacing);
			return restWidth + 4;
		}

		private static Rectangle calcDrawRectangle(BackendLayoutWrapper layout)
		{
			return OneLayoutViewInfo.CalcDrawRectangle(layout);
		}

		#endregion

		#region External methods from MainPanel

		/// <summary>
		/// Pointer positions that hit nothing leave the last hover in place; only leaving the
		/// control clears it.
		/// </summary>
		public void NotifyMouseMove(HitTestResult hitInfo)
		{
			if (hitInfo.IsOnAny())
			{
				_previousHoverLayout = _currentHoverLayout;
				_currentHoverLayout = hitInfo.Layout;

				bool hoverChanged = !BackendInfoWrapperExtensions.IsEqualTo(_previousHoverLayout, _currentHoverLayout);
				if (hoverChanged)
					handleHoverChanged();
			}
		}

		public void NotifyMouseLeave()
		{
			_previousHoverLayout = _currentHoverLayout;
			_currentHoverLayout = null;

			bool hoverChanged = !BackendInfoWrapperExtensions.IsEqualTo(_previousHoverLayout, _currentHoverLayout);
			if(hoverChanged)
				handleHoverChanged();
		}

		public void NotifyMouseClick(HitTestResult hitInfo)
		{
			// Clicks on empty space do nothing. Clicks on something other than a layout leave the
			// current selection unchanged, so no events fire.
			if (hitInfo.IsOnAny())
			{
				_previousSelectedLayout = _currentSelectedLayout;

				// Trigger LayoutSelect events
				if (hitInfo.IsOnLayout())
				{
					bool selectedChanged = !BackendInfoWrapperExtensions.IsEqualTo(_previousSelectedLayout, hitInfo.Layout);
					if (selectedChanged)
					{
						var handler = SelectedLayoutChanging;
						if (handler != null)
						{
							// Raised before anything is applied. If a handler sets Cancel, the
							// method returns with the current selection and its flags untouched.
							// With no handler there is nothing to cancel.
							var args = new SelectedLayoutChangingEventArgs(hitInfo.Layout.Index, hitInfo.Layout.UnderlyingInfo);
							handler(this, args);

							if (args.Cancel)
								return;
						}
					}

					// Apply
					_currentSelectedLayout = hitInfo.Layout;
				}

				bool selectedsChanged = !BackendInfoWrapperExtensions.IsEqualTo(_previousSelectedLayout, _currentSelectedLayout);
				if (selectedsChanged)
				{
					// handle visual change
					handleSelectedChanged();

					// Changed fires after the repaint and scroll, so handlers already see the new
					// Selected flags.
					var handler = SelectedLayoutChanged;
					if (handler != null)
					{
						var args = new SelectedLayoutChangedEventArgs(hitInfo.Layout.Index, hitInfo.Layout.UnderlyingInfo);
						handler(this, args);
					}
				}
			}
		}

		/// <summary>
		/// Keyboard steps are routed through NotifyMouseClick, so they raise the same events and
		/// can be cancelled the same way.
		/// </summary>
		public void KeyboardGoLeft(BackendLayoutWrapper[] infos)
		{
			if (infos == null || infos.Length <= 0)
				return;

			int oldIndex = SelectionHelper.GetSelectedLayoutIndex(infos);
			// Clamped at 0, so stepping left from the first layout re-clicks it, and the equality
			// check then suppresses any change.
			var hitInfo = SelectionHelper.MakeHiInfoForIndex(Math.Max(oldIndex - 1, 0), infos);
			NotifyMouseClick(hitInfo);
		}

		public void KeyboardGoRight(BackendLayoutWrapper[] infos)
		{
			if (infos == null || infos.Length <= 0)
				return;

			int oldIndex = SelectionHelper.GetSelectedLayoutIndex(infos);
			// Clamped at the last index. With 5 layouts and index 4 selected, the target stays 4.
			var hitInfo = SelectionHelper.MakeHiInfoForIndex(Math.Min(oldIndex + 1, infos.Length - 1), infos);
			NotifyMouseClick(hitInfo);
		}

		public void KeyboardGoFirst(BackendLayoutWrapper[] infos)
		{
			if (infos == null || infos.Length <= 0)
				return;

			var hitInfo = SelectionHelper.MakeHiInfoForIndex(0, infos);
			NotifyMouseClick(hitInfo);
		}

		public void KeyboardGoLast(BackendLayoutWrapper[] infos)
		{
			if (infos == null || infos.Length <= 0)
				return;

			var hitInfo = SelectionHelper.MakeHiInfoForIndex(infos.Length - 1, infos);
			NotifyMouseClick(hitInfo);
		}

		#endregion
	}
}
