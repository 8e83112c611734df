/*
 * Horizontal tab strip that builds one button per element, with optional separators between them.
 * It then shifts all controls for left, center or right alignment. Checking a button sets
 * SelectedIndex, and SelectedIndex checks only the matching button and raises
 * SelectedIndexChanged. The dimensions object fixes height, back colour, spacing and fonts, and
 * Height and BackColor cannot be set to other values. Initialize must be called before selection
 * or lookup by tag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using SolsaRel.General;
using SolsaRel.Specialized.TextTabs.Button;
using SolsaRel.Specialized.TextTabs.Separator;

namespace SolsaRel.Specialized.TextTabs
{
	public class TextTabsBaseControl : Panel
	{
		#region Events

		public event EventHandler SelectedIndexChanged;

		#endregion

		#region Members

		private TextTabElement[] _elements;
		/// <summary>
		/// -1 means no tab is selected; it is also the value before Initialize.
		/// </summary>
		private int _selectedIndex = -1;

		#endregion

		#region ctor

		protected TextTabsBaseControl(TextTabsDimensions dimensions)
		{
			Dimensions = dimensions;

			Height = dimensions.GlobalHeight;
			BackColor = Dimensions.BackColor;

			// Double buffering and user painting are switched on only outside the designer.
			if (!DesignModeHelper.IsDesignMode)
			{
				DoubleBuffered = true;
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				SetStyle(ControlStyles.ResizeRedraw, true);
				SetStyle(ControlStyles.UserPaint, true);
				SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
				UpdateStyles();
			}
		}

		#endregion



		#region Public methods

		/// <summary>
		/// Rebuilds all child controls. A negative or too-large initialIndex skips the
		/// SelectedIndex assignment entirely.
		/// </summary>
		public void Initialize(TextTabElement[] elements, int initialIndex = 0)
		{
			_elements = elements;
			recreateControls();

			// An initial index below 0 means no initial selection!
			if (initialIndex >= 0 && initialIndex < _elements.Length)
				SelectedIndex = initialIndex;
		}

		#endregion


		#region Private methods

		/// <summary>
		/// Lays buttons out left to right from the padding, then moves them for the alignment.
		/// Example: padding 10, distance 5, separator width 1 and buttons 50 wide give a button at
		/// 10, a separator at 65 and a button at 71. Tab indexes run 1, 2, 3 across buttons and
		/// separators.
		/// </summary>
		private void recreateControls()
		{
			Controls.Clear();

			int x = Dimensions.GlobalPaddingX;
			int tabIndex = 0;
			int buttonIndex = 0;

			foreach (TextTabElement element in _elements)
			{
				tabIndex++;

				// Spacing and separators go only between items, never before the first one.
				if (Controls.Count > 0)
				{
					x += Dimensions.ItemSeparatorDistanceX;

					// An empty SeparatorColor turns separators off; buttons are then only the
					// distance apart.
					if (Dimensions.SeparatorColor != Color.Empty)
					{
						Control separator = addSeparator(tabIndex, x);
						x += separator.Width + Dimensions.ItemSeparatorDistanceX;
						tabIndex++;
					}
				}

				Control button = addButton(tabIndex, buttonIndex, x, element);
				x += button.Width;
				buttonIndex++;
			}


			switch (Dimensions.GlobalAlignment)
			{
				case TextTabAlignment.Left:
					break;
				case TextTabAlignment.Center:
					centerControls();
					break;
				case TextTabAlignment.Right:
					rightAlignControls();
					break;
				default:
					// Unknown alignment values throw here and in getAnchor.
					throw new ArgumentOutOfRangeException();
			}
		}

		private int getTotalControlsWidth()
		{
			return Controls.Cast<Control>().Sum(control => control.Width);
		}

		private int getTotalControlsWidthPlusSpacing()
		{
			// Counts one spacing gap between every pair of controls, separators included, which
			// matches how recreateControls spaced them.
			return getTotalControlsWidth() + (Controls.Count - 1) * Dimensions.ItemSeparatorDistanceX;
		}

		private void centerControls()
		{
			int totalWidth = Width;
			// Example: width 300 with 200 pixels of content starts at 50. Content wider than the
			// control gives a negative start.
			int x1 = (totalWidth - getTotalControlsWidthPlusSpacing()) / 2;
			repositionControls(x1);
		}

		private void rightAlignControls()
		{
			int totalWidth = Width;
			int x1 = totalWidth - Dimensions.GlobalPaddingX - getTotalControlsWidthPlusSpacing();
			repositionControls(x1);
		}

		private void repositionControls(int startX)
		{
			// Walks the controls in the order they were added, keeping the spacing
			// recreateControls produced.
			foreach (var control in Controls.OfType<Control>())
			{
				control.Left = startX;
				startX = control.Right + Dimensions.ItemSeparatorDistanceX;
			}
		}

		private Control addSeparator(int tabIndex, int xPos)
		{
			var separatorControl = new TextTabSeparator(this)
			{
				Left = xPos,
				Top = (Dimensions.GlobalHeight - Dimensions.SelectedHeight) / 2,
				Height = Dimensions.SelectedHeight,
				Anchor = getAnchor(),
				TabIndex = tabIndex,
				TabStop = false
			};

			Controls.Add(separatorControl);
			return separatorControl;
		}

		private Control addButton(int tabIndex, int index, int xPos, TextTabElement element)
		{
			var button = new TextTabButton(element, this)
			{
				Left = xPos,
				Top = (ClientRectangle.Height - Dimensions.SelectedHeight)/2,
				Height = Dimensions.SelectedHeight,
				Anchor = getAnchor(),
				Tag = new ButtonTagInfo { Index = index },
				GroupIndex = 1,
				AllowAllUnchecked = false,
				TabIndex = tabIndex,
				TabStop = false
			};

			button.CheckedChanged += button_CheckedChanged;

			Controls.Add(button);
			return button;
		}

		#endregion

		#region Overrides

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			foreach (var button in Controls.OfType<TextTabButton>())
			{
				// Only buttons are re-centred vertically; separators keep the top computed from
				// GlobalHeight.
				button.Top = (ClientRectangle.Height - Dimensions.SelectedHeight) / 2;
			}
		}

		#endregion

		#region Private events

		// ReSharper disable once UnusedParameter.Local
		private void button_CheckedChanged(object sender, EventArgs e)
		{
			var senderButton = (TextTabButton)sender;
			int senderButtonIndex = ((ButtonTagInfo)senderButton.Tag).Index;

			// Unchecking a button is ignored, so only the newly checked button drives the
			// selection.
			if (!senderButton.Checked)
				return;

			// The setter checks the buttons again, which can fire this handler once more. The
			// inequality check stops that repeat from raising SelectedIndexChanged a second time.
			if (_selectedIndex != senderButtonIndex)
				SelectedIndex = senderButtonIndex;

			// Without a CheckedFont, all buttons keep their normal font.
			if (Dimensions.CheckedFont == null)
				return;

			using (new ControlRedrawPauser(this, true))
			{
				foreach (var button in Controls.OfType<TextTabButton>())
					button.Appearance.Font = button == senderButton ? Dimensions.CheckedFont : Dimensions.Font;
			}
		}

		#endregion

		#region Protected events

		protected virtual void OnSelectedIndexChanged(EventArgs args)
		{
			SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Counts buttons only, so the counter matches ButtonTagInfo.Index. A value of -1 or any
		/// out-of-range value unchecks every button.
		/// </summary>
		private void updateSelectedState()
		{
			int cntr = -1;

			foreach (var button in Controls.OfType<TextTabButton>())
			{
				cntr++;
				button.Checked = cntr == _selectedIndex;
			}
		}

		private AnchorStyles getAnchor()
		{
			switch (Dimensions.GlobalAlignment)
			{
				case TextTabAlignment.Left:
					return AnchorStyles.Left;
				case TextTabAlignment.Center:
					return AnchorStyles.None;
				case TextTabAlignment.Right:
					return AnchorStyles.Right;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		internal class ButtonTagInfo
		{
			public int Index { get; set; }
		}

		#endregion



		#region Public properties

		/// <summary>
		/// Returns 0 before Initialize.
		/// </summary>
		public int ElementCount => _elements?.Length ?? 0;


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public int SelectedIndex
		{
			get { return _selectedIndex; }
			set
			{
				// Any value is stored and the event is raised even when the index is unchanged; no
				// range check is made.
				_selectedIndex = value;

				updateSelectedState();

				OnSelectedIndexChanged(EventArgs.Empty);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public TextTabsDimensions Dimensions { get; private set; }

		#endregion

		#region Public methods with arguments/return values

		public TextTabElement GetSelectedElement()
		{
			return GetElementAt(SelectedIndex);
		}

		/// <summary>
		/// Matches by reference (object !=), and the first match wins. With no match the selection
		/// stays as it was.
		/// </summary>
		public void SelectByTag(object t)
		{
			for (int cntr = 0; cntr < _elements.Length; cntr++)
			{
				if (_elements[cntr].Tag != t)
					continue;

				SelectedIndex = cntr;
				break;
			}
		}

		public TextTabElement GetElementAt(int index)
		{
			// Returns null both before Initialize and for -1, so GetSelectedElement is null when
			// nothing is selected.
			if (_elements == null || index < 0 || index >= _elements.Length)
				return null;

			return _elements[index];
		}

		#endregion



		#region Overrides from basetype

		/// <summary>
		/// Hides the base property, so the children are disabled only when it is set through this
		/// type.
		/// </summary>
		public new bool Enabled
		{
			get { return base.Enabled; }
			set
			{
				base.Enabled = value;
				propagateEnabled();
			}
		}

		private void propagateEnabled()
		{
			foreach (Control ctrl in Controls)
			{
				ctrl.Enabled = Enabled;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public new int Height
		{
			get { return Dimensions.GlobalHeight; }
			// The assigned value is ignored; the height is always forced back to GlobalHeight, and
			// BackColor below works the same way.
			set { base.Height = Dimensions.GlobalHeight; }
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override Color BackColor
		{
			get { return Dimensions.BackColor; }
			set { base.BackColor = Dimensions.BackColor; }
		}

		#endregion

		#region Design-Time Drawing

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if (DesignModeHelper.IsDesignMode)
			{
				using (var hatchBrush = new HatchBrush(HatchStyle.DashedVertical, SystemColors.ControlDark))
				using (var pen = new Pen(hatchBrush))
				{
					var inner = new Rectangle(
						ClientRectangle.Left + Padding.Left,
						ClientRectangle.Top + Padding.Top,
						ClientRectangle.Width - Padding.Horizontal,
						ClientRectangle.Height - Padding.Vertical);
					// Shrunk by one pixel so the one-pixel dashed frame drawn in the designer
					// stays inside the padded area.
					inner.Inflate(-1, -1);

					e.Graphics.DrawRectangle(pen, inner);
				}
			}
		}

		#endregion
	}
}
