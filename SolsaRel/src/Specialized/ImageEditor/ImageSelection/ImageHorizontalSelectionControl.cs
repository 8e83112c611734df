/*
 * Shows a row of image variants side by side, each drawn as a fixed-size thumbnail inside a
 * skinned frame whose look depends on whether it is selected and under the mouse. The user picks
 * one by left click or, when AllowKeyboard is on, with the arrow keys. AddVariants fills the list
 * and calls recalcStartOffsetX to centre the row, and hitTest, painting and tooltips all use that
 * offset together with the frame width from the lazily built UICache. Every selection change goes
 * through SetActiveVariant, which lets a SelectedVariantChanging handler cancel it before the
 * index, the repaint and SelectedVariantChanged follow. Ctrl+click and right click only raise
 * events and leave the selection alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Drawing.Helpers;
using DevExpress.XtraEditors;
using SolsaRel.Skinning;
using SolsaRel.Specialized.TextTabs;

namespace SolsaRel.Specialized.ImageEditor.ImageSelection
	{
	public class ImageHorizontalSelectionControl : Control
		{
		/// <summary>
		/// Created only outside design mode.
		/// </summary>
		private readonly ToolTipController _toolTip;
		/// <summary>
		/// Every variant image is scaled to this size in OnPaint, and its height sets the vertical
		/// band that hitTest accepts.
		/// </summary>
		public static Size ContentImageSize = new Size(95, 73);
		/// <summary>
		/// Horizontal gap in pixels between neighbouring frames; hitTest and OnPaint add it, and
		/// getTotalControlsWidthPlusSpacing counts one pixel per gap.
		/// </summary>
		private const int DistanceX = 1;
		/// <summary>
		/// Number of the Windows WM_SETFOCUS message, intercepted in WndProc.
		/// </summary>
		private const int WMSetfocus = 7;
		/// <summary>
		/// Shifts the row one pixel up from its vertically centred position, in painting and in hit
		/// testing alike.
		/// </summary>
		private const int StartOffsetY = -1;
		private bool _allowKeyboard;

		/// <summary>
		/// Holds the four frame images for the plain, selected, hover and selected-hover states,
		/// read from the skin resources when the cache is built.
		/// </summary>
		private class UICache
			{
			/// <summary>
			/// Inset of the content image inside its frame, in pixels.
			/// </summary>
			public const int ContentImageOffsetToFrameX = 8;
			public const int ContentImageOffsetToFrameY = 8;

			public UICache()
				{
				fill();
				}

			public Image VariantenRahmen { get; private set; }
			public Image VariantenRahmenSelektiert { get; private set; }
			public Image VariantenRahmenHover { get; private set; }
			public Image VariantenRahmenSelektiertHover { get; private set; }
			public int VariantenRahmenWidth { get; private set; }
			public int VariantenRahmenHeight { get; private set; }

			private void fill()
				{
				VariantenRahmen = SkinningResourcesHolder.X22;
				VariantenRahmenSelektiert = SkinningResourcesHolder.X23;
				VariantenRahmenHover = SkinningResourcesHolder.X24;
				VariantenRahmenSelektiertHover = SkinningResourcesHolder.X25;
				// Taken from the plain frame and used as the source size and the step width for
				// all four states.
				VariantenRahmenWidth = VariantenRahmen.Width;
				VariantenRahmenHeight = VariantenRahmen.Height;
				}
			}

		private UICache _uiCache;

		/// <summary>
		/// Fixed to Center, so recalcStartOffsetX only ever takes its Center branch.
		/// </summary>
		private static TextTabAlignment Alignment
			{
			get { return TextTabAlignment.Center; }
			}

		public ImageHorizontalSelectionControl()
			{
			// Style, tooltip and focus setup is skipped in the designer, while height and colour
			// are forced in both cases.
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
				}

			Height = SkinHelper.TextTabsImageEditingDimensions.GlobalHeight;
			BackColor = SkinHelper.TextTabsImageEditingDimensions.BackColor;
			}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override Color BackColor
			{
			get
				{
				return SkinHelper.TextTabsImageEditingDimensions.BackColor;
				}
			set
				{
				base.BackColor = SkinHelper.TextTabsImageEditingDimensions.BackColor;
				}
			}

		/// <summary>
		/// Built on first access, so the skin resources are read only once the control first lays
		/// out, hit-tests or paints.
		/// </summary>
		private UICache uiCache
			{
			get { return _uiCache ?? (_uiCache = new UICache()); }
			}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AllowKeyboard
			{
			get { return _allowKeyboard; }
			set
				{
				_allowKeyboard = value;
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
		/// <summary>
		/// Owned images are disposed after the base cleanup; their entries stay in the list with
		/// Image set to null.
		/// </summary>
		protected override void Dispose(bool disposing)
			{
			base.Dispose(disposing);

			foreach (var baseImageSelection in _variants)
				{
				if (baseImageSelection.TakeImageOwnership && baseImageSelection.Image != null)
					{
					var image = baseImageSelection.Image;
					baseImageSelection.Image = null;
					image.Dispose();
					}
				}
			}

		/// <summary>
		/// False in the designer and whenever nothing is selected, for example after an empty
		/// AddVariants call or a cancelled first selection.
		/// </summary>
		public bool HasSelectedImage
			{
			get
				{
				if (DesignModeHelper.IsDesignMode) return false;
				return _activeVariantIndex >= 0;
				}
			}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int VariantCount
			{
			get { return _variants.Count; }
			}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		// out of paranoia - never change outer dimensions!!!
		public new int Height
			{
			get { return SkinHelper.TextTabsImageEditingDimensions.GlobalHeight; }
			set { base.Height = SkinHelper.TextTabsImageEditingDimensions.GlobalHeight; }
			}

		/// <summary>
		/// Changing is raised before the index moves and Changed after it; VariantSpecialClick and
		/// RightClick never change the selection.
		/// </summary>
		public event EventHandler<SelectedImageChangedEventArgs> SelectedVariantChanged;
		public event EventHandler<SelectedImageChangingEventArgs> SelectedVariantChanging;
		public event EventHandler<ImageSpecialClickEventArgs> VariantSpecialClick;
		public event EventHandler<ImageRightClickEventArgs> RightClick;
		
		/// <summary>
		/// Returns null when nothing is selected.
		/// </summary>
		public BaseImageSelectionInfo GetSelectedVariant()
			{
			if (_activeVariantIndex >= 0 && _activeVariantIndex <= _variants.Count - 1)
				return _variants[_activeVariantIndex];
			return null;
			}

		/// <summary>
		/// While AllowKeyboard is on, WM_SETFOCUS is handled by selecting this control and
		/// returning zero without passing the message to the base; every other message goes through
		/// unchanged.
		/// </summary>
		protected override void WndProc(ref Message m)
			{
			if (m.Msg == WMSetfocus && AllowKeyboard)
				{
				Select();
				m.Result = IntPtr.Zero;
				}
			else
				{
				base.WndProc(ref m);
				}
			}

		private readonly List<BaseImageSelectionInfo> _variants = new List<BaseImageSelectionInfo>();

		/// <summary>
		/// -1 means no selection; only SetActiveVariant and AddVariants write it.
		/// </summary>
		private int _activeVariantIndex = -1;
		/// <summary>
		/// Index whose tooltip is currently shown, or -1; painting does not read it and hit-tests
		/// the live mouse position instead.
		/// </summary>
		private int _hoverIndex = -1;

		private void checkUnhover()
			{
			Refresh();
			}

		/// <summary>
		/// Clears the tooltip state and repaints so that no frame keeps its hover look.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
			{
			base.OnMouseLeave(e);

			_hoverIndex = -1;
			checkUnhover();
			_toolTip.HideHint();
			}

		protected override void OnMouseMove(MouseEventArgs e)
			{
			base.OnMouseMove(e);
			checkUnhover();

			int hoverIndex = hitTest(e.Location);
			if (hoverIndex == -1)
				{
				Cursor = Cursors.Default;
				}
			else
				{
				// The hand cursor appears only over a variant that is not already selected.
				Cursor = hoverIndex == _activeVariantIndex ? Cursors.Default : Cursors.Hand;

				if (!string.IsNullOrEmpty(_variants[hoverIndex].ToolTipText))
					{
					// The hint is shown only when the pointer enters a different variant, so
					// moving inside one thumbnail does not show it again.
					if (_hoverIndex != hoverIndex)
						{
						_hoverIndex = hoverIndex;
						_toolTip.ShowHint(_variants[hoverIndex].ToolTipText, calcToolTipLocation(e.Location));
						}
					}
				else
					{
					// A variant without tooltip text hides any hint left over from a neighbouring
					// variant.
					_hoverIndex = -1;
					_toolTip.HideHint();
					}
				}
			// Repaints so that the hover frame follows the pointer.
			Refresh();
			}

		private Point calcToolTipLocation(Point location)
			{
			return PointToScreen(location);
			}

		/// <summary>
		/// Maps a client point to a variant index, or to -1 for gaps, margins and points above or
		/// below the thumbnail band. With a 110 px frame and _startOffsetX of 20, x = 250 becomes
		/// 230, the region width is 111, the index is 2 and localX is 8, so the point hits if y
		/// lies inside the band.
		/// </summary>
		private int hitTest(Point location)
			{
			location.X -= _startOffsetX;
			if (location.X < 0)
				return -1;
			int regionWidth = uiCache.VariantenRahmenWidth + DistanceX;
			int index = location.X / regionWidth;

			if (index >= 0 && index < _variants.Count)
				{
				// A point in the one-pixel gap after a frame gives localX equal to the frame width
				// and misses.
				int localX = location.X % regionWidth;
				if (localX < uiCache.VariantenRahmenWidth)
					{
					int startOffsetY = StartOffsetY;
					// Same top as OnPaint computes; with a client height of 101 it is 0 - 1 + (101
					// - 73 - 8) / 2 = 9.
					int top = ClientRectangle.Top + startOffsetY + ((ClientRectangle.Height - ContentImageSize.Height - 8) / 2);

					if (location.Y >= top && location.Y <= top + ContentImageSize.Height)
						return index;
					}
				}
			return -1;
			}

		protected override void OnMouseClick(MouseEventArgs e)
			{
			base.OnMouseClick(e);
			if (e.Button == MouseButtons.Left)
				{
				// A click takes keyboard focus only while arrow navigation is enabled.
				if (AllowKeyboard)
					Select();
				int hoverIndex = hitTest(e.Location);
				if (hoverIndex != -1)
					{
					// Only exactly Ctrl, with no other modifier, turns the click into a special
					// click, which leaves the selection unchanged.
					if (ModifierKeys == Keys.Control)
						{
						OnItemSpecialClicked(new ImageSpecialClickEventArgs { Index = hoverIndex, BaseImageSelection = hoverIndex >= 0 && hoverIndex < _variants.Count ? _variants[hoverIndex] : null });
						}
					else
						{
						// Clicking the already selected variant raises no events.
						if (hoverIndex != _activeVariantIndex)
							{
							SetActiveVariant(hoverIndex);
							}
						}
					}
				}
			else if (e.Button == MouseButtons.Right)
				{
				int hoverIndex = hitTest(e.Location);
				// Right clicks on the selected variant or outside all variants are ignored.
				if (hoverIndex != -1 && hoverIndex != _activeVariantIndex)
					OnItemRightClicked(new ImageRightClickEventArgs { SelectedIndex = hoverIndex, SelectedBaseImageSelection = hoverIndex >= 0 && hoverIndex < _variants.Count ? _variants[hoverIndex] : null });
				}

			}

		protected virtual void OnSelectedItemChanged(SelectedImageChangedEventArgs args)
			{
			if (SelectedVariantChanged != null)
				SelectedVariantChanged(this, args);
			}

		protected virtual void OnItemRightClicked(ImageRightClickEventArgs args)
			{
			if (RightClick != null)
				RightClick(this, args);
			}

		protected virtual void OnItemSpecialClicked(ImageSpecialClickEventArgs args)
			{
			if (VariantSpecialClick != null)
				VariantSpecialClick(this, args);
			}

		/// <summary>
		/// Marks Left and Right as input keys so that they reach OnKeyDown instead of moving focus
		/// to another control.
		/// </summary>
		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
			{
			if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
				{
				e.IsInputKey = true;
				}
			base.OnPreviewKeyDown(e);
			}

		/// <summary>
		/// Navigiert zum vorherigen Ausklappelement. Wenn bereits zum ersten gesprungen wurde, dann wird dahin zurückgekehrt.
		/// </summary>
		public void GoLeft()
			{
			// With no selection (-1) this wraps to the last entry; with an empty list the
			// resulting -1 is ignored by SetActiveVariant.
			int indexNew = _activeVariantIndex - 1;
			if (indexNew < 0)
				indexNew = _variants.Count - 1;
			SetActiveVariant(indexNew);
			}

		/// <summary>
		/// Navigiert zum nächsten Ausklappelement. Wenn bereits zum letzten Ausklappelement gesprungen wurde, dann wird zum ersten zurückgekehrt.
		/// </summary>
		public void GoRight()
			{
			// With no selection this moves to the first entry.
			int indexNew = _activeVariantIndex + 1;
			if (indexNew >= _variants.Count)
				indexNew = 0;
			SetActiveVariant(indexNew);
			}

		protected override void OnKeyDown(KeyEventArgs e)
			{
			base.OnKeyDown(e);
			// With only one variant the selection cannot change, so the arrow keys are left
			// unhandled.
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

		/// <summary>
		/// Replaces the whole list rather than appending, and selects the first entry, which raises
		/// the Changing and Changed events; a handler may cancel it and leave nothing selected.
		/// </summary>
		public void AddVariants(params BaseImageSelectionInfo[] baseImageSelection)
			{
			// An owned image is disposed unless the same entry is passed in again, so an entry
			// that is re-added keeps its image.
			foreach (var oldSelection in _variants)
				{
				if (oldSelection.TakeImageOwnership && oldSelection.Image != null && (baseImageSelection == null || Array.IndexOf(baseImageSelection, oldSelection) < 0))
					{
					var image = oldSelection.Image;
					oldSelection.Image = null;
					image.Dispose();
					}
				}
			// Reset before the list is replaced, so the Changing event below sees -1 as the
			// previous index.
			_activeVariantIndex = -1;
			_variants.Clear();
			if (baseImageSelection != null && baseImageSelection.Length > 0)
				_variants.AddRange(baseImageSelection);
			// Recentres the row for the new count before the first entry is selected.
			recalcStartOffsetX();
			SetActiveVariant(_variants.Count > 0 ? 0 : -1);
			}

		public int ElementCount
			{
			get { return _variants != null ? _variants.Count : 0; }
			}
		public BaseImageSelectionInfo GetElementAtIndex(int index)
			{
			// The list indexer throws ArgumentOutOfRangeException for an index outside the list.
			return _variants[index];
			}
		public int FindVariant(Predicate<BaseImageSelectionInfo> match)
			{
			// Returns -1 when no entry matches.
			return _variants.FindIndex(match);
			}
		

		/// <summary>
		/// Out-of-range indexes, including -1, are ignored without raising any event, so this
		/// method cannot clear the selection; selecting the current index again still raises both
		/// events.
		/// </summary>
		public void SetActiveVariant(int index)
			{
			if (index >= 0 && index < _variants.Count)
				{
				var handler = SelectedVariantChanging;
				if (handler != null)
					{
					var args = new SelectedImageChangingEventArgs
						{
						NewSelectedIndex = index,
						PreviousSelectedIndex = _activeVariantIndex,
						NewSelectedBaseImageSelection = index >= 0 && index < _variants.Count ? _variants[index] : null,
						PreviousSelectedBaseImageSelection = _activeVariantIndex >= 0 && _activeVariantIndex < _variants.Count ? _variants[_activeVariantIndex] : null
						};
					handler(this, args);
					// A cancelled change leaves both the index and the painting untouched.
					if (args.Cancel)
						{
						return;
						}
					}
				_activeVariantIndex = index;
				// Repaints synchronously before the SelectedVariantChanged handlers run.
				Refresh();
				OnSelectedItemChanged(new SelectedImageChangedEventArgs { SelectedIndex = index, SelectedBaseImageSelection = index >= 0 && index < _variants.Count ? _variants[index] : null });
				}
			}

		protected override void OnPaintBackground(PaintEventArgs e)
			{
			base.OnPaintBackground(e);

			// BackColor always returns the skin colour, so this return happens only when that
			// colour is transparent.
			if (BackColor == Color.Transparent)
				return;

			e.Graphics.FillRectangle(SkinHelper.GetUntranslatedBrush(SkinHelper.TextTabsImageEditingDimensions.BackColor), Bounds);
			}

		protected override void OnPaint(PaintEventArgs e)
			{
			base.OnPaint(e);

			if (!DesignModeHelper.IsDesignMode)
				{
				if (_variants.Count > 0)
					{
					// Frames are laid out left to right from _startOffsetX; each content image is
					// drawn first, scaled into ContentImageSize at the 8 px inset, and the state
					// frame is then drawn over it.
					int startX = ClientRectangle.Left + _startOffsetX;
					int startOffsetY = StartOffsetY;
					int startY = ClientRectangle.Top + startOffsetY + ((ClientRectangle.Height - ContentImageSize.Height - 8) / 2);
					for (int i = 0; i < _variants.Count; i++)
						{
						var variant = _variants[i];
						e.Graphics.DrawImage(variant.Image,
													new Rectangle(startX + UICache.ContentImageOffsetToFrameX, startY + UICache.ContentImageOffsetToFrameY, ContentImageSize.Width, ContentImageSize.Height),
													0, 0, variant.Image.Width, variant.Image.Height, GraphicsUnit.Pixel);

						bool isActive = i == _activeVariantIndex;
						bool isHover = isHoverOverIndex(i);
						// The selected and hover flags together pick one of the four frames.
						Image backImage = isActive ?
									(isHover ? uiCache.VariantenRahmenSelektiertHover : uiCache.VariantenRahmenSelektiert) :
									(isHover ? uiCache.VariantenRahmenHover : uiCache.VariantenRahmen);

						// The destination uses the chosen frame's own size, while the source
						// rectangle uses the plain frame's dimensions.
						e.Graphics.DrawImage(backImage,
													new Rectangle(startX, startY, backImage.Width, backImage.Height),
													0, 0, uiCache.VariantenRahmenWidth, uiCache.VariantenRahmenHeight, GraphicsUnit.Pixel);

						startX += uiCache.VariantenRahmenWidth;
						startX += DistanceX;
						}
					}
				}
		
			// In the designer, a dashed outline inset by one pixel marks the control's bounds.
			if (DesignModeHelper.IsDesignMode)
				{
				// nur im DesignMode rein im Sinne von Entwicklung in der .NET-IDE mit dem .NET Windows Forms Designer-Lightweight Viewer, kein ApplicationStudio
				using (HatchBrush hatchBrush = new HatchBrush(HatchStyle.DashedVertical, SystemColors.ControlDark))
				using (Pen p = new Pen(hatchBrush))
					{
					var r = ClientRectangle;
					r.Inflate(-1, -1);
					e.Graphics.DrawRectangle(p, r);
					}
				}
			}
		private bool isHoverOverIndex(int index)
			{
			// Hit-tests the current pointer position, so the hover look stays correct even when a
			// paint is not caused by a mouse move.
			return hitTest(PointToClient(Control.MousePosition)) == index;
			}

		/// <summary>
		/// Keeps the row centred when the width changes.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
			{
			base.OnSizeChanged(e);
			recalcStartOffsetX();
			}

		private int getTotalControlsWidthPlusSpacing()
			{
			// n frames plus n - 1 one-pixel gaps; three frames of 110 px give 332.
			return uiCache.VariantenRahmenWidth * _variants.Count + (_variants.Count - 1);
			}

		private int _startOffsetX;

		/// <summary>
		/// With a 500 px client width and 332 px of content, the Center case gives (500 - 332) / 2
		/// = 84. Left and Right keep a 14 px margin. Content wider than the control gives a
		/// negative offset, which shifts the row to the left.
		/// </summary>
		private void recalcStartOffsetX()
			{
			switch (Alignment)
				{
				case TextTabAlignment.Left:
					_startOffsetX = 14;
					break;
				case TextTabAlignment.Center:
					_startOffsetX = (ClientRectangle.Width - getTotalControlsWidthPlusSpacing()) / 2;
					break;
				case TextTabAlignment.Right:
					_startOffsetX = ClientRectangle.Width - getTotalControlsWidthPlusSpacing() - 14;
					break;
				default:
					throw new ArgumentOutOfRangeException();
				}
			}
		}
	/// <summary>
	/// Raised before a selection change, and setting Cancel keeps the current selection; the
	/// setters are internal, so only this assembly fills these arguments.
	/// </summary>
	public class SelectedImageChangingEventArgs : CancelEventArgs
		{
		public int PreviousSelectedIndex { get; internal set; }
		public int NewSelectedIndex { get; internal set; }
		public BaseImageSelectionInfo PreviousSelectedBaseImageSelection { get; internal set; }
		public BaseImageSelectionInfo NewSelectedBaseImageSelection { get; internal set; }
		}

	public class SelectedImageChangedEventArgs : EventArgs
		{
		public int SelectedIndex { get; internal set; }
		public BaseImageSelectionInfo SelectedBaseImageSelection { get; internal set; }
		}
	/// <summary>
	/// Carries the index and entry hit by a Ctrl+click.
	/// </summary>
	public class ImageSpecialClickEventArgs : EventArgs
		{
		public int Index { get; internal set; }
		public BaseImageSelectionInfo BaseImageSelection { get; internal set; }
		}
	/// <summary>
	/// SelectedIndex holds the right-clicked variant, which is never the currently selected one.
	/// </summary>
	public class ImageRightClickEventArgs : EventArgs
		{
		public int SelectedIndex { get; internal set; }
		public BaseImageSelectionInfo SelectedBaseImageSelection { get; internal set; }
		}

	public static class ToolTipExtensions
		{
		internal const int ToolTipHoverDurationMilliseconds = 10000;

		/// <summary>
		/// Adjusts the timing settings of a <see cref="ToolTipController" /> to match
		/// those of a standard <see cref="ToolTip" /> based on <see cref="SystemInformation" />.
		/// </summary>
		/// <param name="controller">The <see cref="ToolTipController" /> to configure.</param>
		public static void ConfigureMetrics(this ToolTipController controller)
			{
			const int tooltipDuration = ToolTipHoverDurationMilliseconds;

			controller.AutoPopDelay = tooltipDuration;     // 10 seconds, fixed value
			controller.InitialDelay = SystemInformation.MouseHoverTime;   // OS setting
			controller.ReshowDelay = SystemInformation.MouseHoverTime;    // OS setting
			}
		}
	}
