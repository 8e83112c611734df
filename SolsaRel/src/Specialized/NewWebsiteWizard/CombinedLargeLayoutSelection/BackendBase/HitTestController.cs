/*
 * Tracks which layout and variant items are hovered and selected in the layout selection control,
 * turning hit-test results into item state flags and repaints. Mouse move, leave and click
 * handlers shift each current item into its "previous" field and store the new one. They call the
 * hover or selection handler only when the pair differs. Those handlers clear the flag on the
 * previous item, set it on the current one, invalidate both rectangles and then repaint the owner.
 * Selection changes also keep the selected layout and variant consistent, notify the owner and
 * scroll the selected layout into view, while keyboard navigation builds a layout hit and reuses
 * the click path.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendDimensions;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendInfos;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendViewInfos;

namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendBase
{
	internal sealed class HitTestController
	{
		/// <summary>
		/// Each previous/current pair is filled by the Notify methods before a handler runs; the
		/// handler then strips the flag from the previous item and adds it to the current one.
		/// </summary>
		private BackendLayoutWrapper _previousHoverLayout;
		private BackendLayoutWrapper _currentHoverLayout;

		private BackendVariantWrapper _previousHoverVariant;
		private BackendVariantWrapper _currentHoverVariant;

		private BackendLayoutWrapper _previousSelectedLayout;
		private BackendLayoutWrapper _currentSelectedLayout;

		private BackendVariantWrapper _previousSelectedVariant;
		private BackendVariantWrapper _currentSelectedVariant;

		/// <summary>
		/// The owner is invalidated, repainted, scrolled and notified from here; its Parent's
		/// client area is the viewport used for scrolling.
		/// </summary>
		private readonly LayoutSelectRootControl _owner;

		public HitTestController(LayoutSelectRootControl owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Layouts and variants are compared separately, so moving between two variants of one
		/// layout repaints only the variant rectangles. Update runs once after all invalidations,
		/// so the pending regions are painted together.
		/// </summary>
		private void handleHoverChanged()
		{
			Boolean hasChanged = false;

			if (_previousHoverLayout.WasChanged(_currentHoverLayout))
			{
				if (_previousHoverLayout != null)
				{
					Rectangle prevToInvalidate = calcDrawRectangle(_previousHoverLayout);
					_previousHoverLayout.State &= ~ItemState.Hover;
					_owner.Invalidate(prevToInvalidate);
					hasChanged = true;
				}

				if (_currentHoverLayout != null)
				{
					Rectangle currToInvalidate = calcDrawRectangle(_currentHoverLayout);
					_currentHoverLayout.State |= ItemState.Hover;
					_owner.Invalidate(currToInvalidate);
					hasChanged = true;
				}
			}

			if (_previousHoverVariant.WasChanged(_currentHoverVariant))
			{
				if (_previousHoverVariant != null)
				{
					Rectangle prevToInvalidate = calcDrawRectangle(_previousHoverVariant);
					_previousHoverVariant.State &= ~ItemState.Hover;
					_owner.Invalidate(prevToInvalidate);
					hasChanged = true;
				}

				if (_currentHoverVariant != null)
				{
					Rectangle currToInvalidate = calcDrawRectangle(_currentHoverVariant);
					_currentHoverVariant.State |= ItemState.Hover;
					_owner.Invalidate(currToInvalidate);
					hasChanged = true;
				}
			}

			if (hasChanged)
			{
				_owner.Update();
			}
		}

		/// <summary>
		/// Same pattern as hover, but the layout and variant selections are linked, so the layout
		/// block may change the variant fields before the variant block examines them.
		/// </summary>
		private void handleSelectedChanged()
		{
			Boolean hasChanged = false;

			if (_previousSelectedLayout.WasChanged(_currentSelectedLayout))
			{
				if (_previousSelectedLayout != null)
				{
					Rectangle prevToInvalidate = calcDrawRectangle(_previousSelectedLayout);
					_previousSelectedLayout.State &= ~ItemState.Selected;
					_owner.Invalidate(prevToInvalidate);
					hasChanged = true;
				}

				if (_currentSelectedLayout != null)
				{
					Rectangle currToInvalidate = calcDrawRectangle(_currentSelectedLayout);
					_currentSelectedLayout.State |= ItemState.Selected;
					_owner.Invalidate(currToInvalidate);
					hasChanged = true;

					// The variant is compared by its parent's Index. If it does not belong to the
					// newly selected layout, that layout's first variant becomes selected, or none
					// when it has no variants. The old variant is moved into previous so the next
					// block clears its flag.
					if (_currentSelectedVariant == null || _currentSelectedVariant.Parent.Index != _currentSelectedLayout.Index)
					{
						_previousSelectedVariant = _currentSelectedVariant;
						_currentSelectedVariant = _currentSelectedLayout.Variants.Length > 0 ? _currentSelectedLayout.Variants[0] : null;
					}
				}
			}

			// Example: clicking layout 3 while a variant of layout 1 is selected. The layout block
			// selects layout 3 and picks its Variants[0]. This block then unflags the old variant
			// and flags the new one.
			if (_previousSelectedVariant.WasChanged(_currentSelectedVariant))
			{
				if (_previousSelectedVariant != null)
				{
					Rectangle prevToInvalidate = calcDrawRectangle(_previousSelectedVariant);
					_previousSelectedVariant.State &= ~ItemState.Selected;
					_owner.Invalidate(prevToInvalidate);
					hasChanged = true;
				}

				if (_currentSelectedVariant != null)
				{
					Rectangle currToInvalidate = calcDrawRectangle(_currentSelectedVariant);
					_currentSelectedVariant.State |= ItemState.Selected;
					_owner.Invalidate(currToInvalidate);
					hasChanged = true;

					// Here the layout is matched by reference, and a selected variant forces its
					// Parent to be the selected layout.
					if (_currentSelectedLayout == null || !ReferenceEquals(_currentSelectedLayout, _currentSelectedVariant.Parent))
					{
						_currentSelectedLayout = _currentSelectedVariant.Parent;
						_currentSelectedLayout.State |= ItemState.Selected;
					}

					// The layout rectangle is invalidated even when the layout did not change, so
					// the layout is redrawn around its newly selected variant.
					Rectangle toInvalidate = calcDrawRectangle(_currentSelectedLayout);
					_owner.Invalidate(toInvalidate);
				}
			}

			if (hasChanged)
			{
				// The owner is notified before it repaints, and scrolling happens last, once the
				// new selection is painted.
				_owner.NotifyNeedUpdateUI();
				_owner.Update();
				ensureLayoutVisible(_currentSelectedLayout);
			}
		}

		/// <summary>
		/// The viewport starts at the current horizontal scroll position and has the parent's
		/// client size. If the layout already fits inside it, nothing moves. If the layout's left
		/// edge is at or before the viewport's left edge, it scrolls so the two edges align.
		/// Otherwise it scrolls right by the overflow plus an extra offset. Example: viewport
		/// 0..800 and layout 700..950 give delta 150, so the new position is 150 plus the offset.
		/// </summary>
		private void ensureLayoutVisible(BackendLayoutWrapper layout)
		{
			if (layout != null)
			{
				Rectangle layoutRect = calcDrawRectangle(layout);
				Rectangle parentRect = new Rectangle(_owner.GetXScrollPosition(), 0, _owner.Parent.ClientRectangle.Width, _owner.Parent.ClientRectangle.Height);

				if (!parentRect.Contains(layoutRect))
				{
					int addOffset = calcAdditionalScrollOffset();

					if (layoutRect.Left <= parentRect.Left)
					{
						_owner.SetXScrollPosition(layoutRect.Left);
					}
					else
					{
						int delta = layoutRect.Right - parentRect.Right;
						_owner.SetXScrollPosition(_owner.GetXScrollPosition() + delta + addOffset);
					}
				}
			}
		}

		/// <summary>
		/// The result is the client width modulo one block width plus 22, plus 22 again. Example:
		/// with a block width of 178 the divisor is 200, so a client width of 850 gives 50, and the
		/// method returns 72.
		/// </summary>
		private int calcAdditionalScrollOffset()
		{
			int clientWidth = _owner.Parent.ClientRectangle.Width;
			int layoutWidth = DimensionInfos.OneLayoutBlockWidth + 22;
			int remaining = Math.Abs(clientWidth % layoutWidth);
			return remaining + 22;
		}

		private static Rectangle calcDrawRectangle(BackendLayoutWrapper layout)
		{
			return OneLayoutViewInfo.CalcDrawRectangle(layout);
		}

		private static Rectangle calcDrawRectangle(BackendVariantWrapper variant)
		{
			return SingleVariantViewInfo.CalcDrawRectangle(variant);
		}

		/// <summary>
		/// Moves outside every item are ignored, so the hover stays on the last item until the
		/// mouse leaves. Both pairs are shifted on every hit, so an unchanged hover leaves previous
		/// equal to current.
		/// </summary>
		public void NotifyMouseMove(HitTestResult hitInfo)
		{
			if (hitInfo.IsOnAny())
			{
				_previousHoverLayout = _currentHoverLayout;
				_currentHoverLayout = hitInfo.Layout;

				_previousHoverVariant = _currentHoverVariant;
				_currentHoverVariant = hitInfo.Variant;

				if (!_previousHoverLayout.IsEqualTo(_currentHoverLayout) || !_previousHoverVariant.IsEqualTo(_currentHoverVariant))
				{
					handleHoverChanged();
				}
			}
		}

		/// <summary>
		/// Clearing both hovers to null lets handleHoverChanged remove the flags from whatever was
		/// last hovered.
		/// </summary>
		public void NotifyMouseLeave()
		{
			_previousHoverLayout = _currentHoverLayout;
			_currentHoverLayout = null;

			_previousHoverVariant = _currentHoverVariant;
			_currentHoverVariant = null;

			if (!_previousHoverLayout.IsEqualTo(_currentHoverLayout) || !_previousHoverVariant.IsEqualTo(_currentHoverVariant))
			{
				handleHoverChanged();
			}
		}

		/// <summary>
		/// Only forwards the event; the selection is left to the click that came before it.
		/// </summary>
		public void NotifyMouseDoubleClick(HitTestResult hitInfo)
		{
			if (hitInfo.IsOnAny())
			{
				_owner.NotifyLayoutOrVariantDoubleClick();
			}
		}

		/// <summary>
		/// The previous layout is always shifted, but the previous variant only changes on a
		/// variant hit. On a layout hit, the variant fields are left for handleSelectedChanged to
		/// adjust.
		/// </summary>
		public void NotifyMouseClick(HitTestResult hitInfo)
		{
			if (hitInfo.IsOnAny())
			{
				_previousSelectedLayout = _currentSelectedLayout;

				if(hitInfo.IsOnLayout())
				{
					_currentSelectedLayout = hitInfo.Layout;
				}
				else if(hitInfo.IsOnVariant())
				{
					_previousSelectedVariant = _currentSelectedVariant;
					_currentSelectedVariant = hitInfo.Variant;
					if (_currentSelectedVariant != null)
					{
						_currentSelectedLayout = _currentSelectedVariant.GetParent();
					}
				}

				// The variant comparison is skipped when no previous variant exists, so the first
				// variant click is detected through the layout change.
				if (!_previousSelectedLayout.IsEqualTo(_currentSelectedLayout) || (_previousSelectedVariant != null && !_previousSelectedVariant.IsEqualTo(_currentSelectedVariant)))
				{
					handleSelectedChanged();
				}
			}
		}

		/// <summary>
		/// With no selected layout the helper reports 0, so the target is also 0. Math.Max keeps
		/// the target from going below the first layout. The layout's Index is used as a position
		/// in the array.
		/// </summary>
		public void KeyboardGoLeft(BackendLayoutWrapper[] infos)
		{
			if (infos == null || infos.Length <= 0)
			{
				return;
			}
			int selectedLayoutIndex = SelectionHelper.GetSelectedLayoutIndex(infos);
			HitTestResult hitInfo = SelectionHelper.MakeHitInfoForIndex(Math.Max(selectedLayoutIndex - 1, 0), infos);
			NotifyMouseClick(hitInfo);
		}

		public void KeyboardGoRight(BackendLayoutWrapper[] infos)
		{
			if (infos == null || infos.Length <= 0)
			{
				return;
			}
			int selectedLayoutIndex = SelectionHelper.GetSelectedLayoutIndex(infos);
			// Math.Min stops at the last layout, so pressing right on the last layout reselects it
			// and changes nothing.
			HitTestResult hitInfo = SelectionHelper.MakeHitInfoForIndex(Math.Min(selectedLayoutIndex + 1, infos.Length - 1), infos);
			NotifyMouseClick(hitInfo);
		}

		public void KeyboardGoFirst(BackendLayoutWrapper[] infos)
		{
			if (infos == null || infos.Length <= 0)
			{
				return;
			}
			HitTestResult hitInfo = SelectionHelper.MakeHitInfoForIndex(0, infos);
			NotifyMouseClick(hitInfo);
		}

		public void KeyboardGoLast(BackendLayoutWrapper[] infos)
		{
			if (infos == null || infos.Length <= 0)
			{
				return;
			}
			HitTestResult hitInfo = SelectionHelper.MakeHitInfoForIndex(infos.Length - 1, infos);
			NotifyMouseClick(hitInfo);
		}
	}

	internal static class SelectionHelper
	{
		/// <summary>
		/// Scans in array order and returns the Index of the first layout flagged Selected. It
		/// returns 0 when none is flagged and -1 for an empty array; the keyboard callers never
		/// pass an empty one.
		/// </summary>
		public static int GetSelectedLayoutIndex(BackendLayoutWrapper[] infos)
		{
			foreach (BackendLayoutWrapper info in infos)
			{
				if (info.State.HasFlag(ItemState.Selected))
				{
					return info.Index;
				}
			}
			if (infos.Length > 0)
			{
				return 0;
			}
			return -1;
		}

		/// <summary>
		/// Only Layout is set, so the click path treats the hit as a layout hit. An index outside
		/// the array throws IndexOutOfRangeException.
		/// </summary>
		public static HitTestResult MakeHitInfoForIndex(int index, BackendLayoutWrapper[] infos)
		{
			HitTestResult hitInfo = new HitTestResult {Layout = infos[index]};
			return hitInfo;
		}
	}
}
