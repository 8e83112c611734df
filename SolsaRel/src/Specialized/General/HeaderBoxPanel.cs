/*
 * Header panel whose height is held at 46 px by fixed MinimumSize and MaximumSize, with a
 * background color taken from the skin. Setters for Padding, size limits and BackColor ignore
 * their values. The padding changes only through NotifyShowHoverIconVisible, which widens the
 * right padding to make room for an icon, and NotifyHideHoverIconVisible, which restores the
 * original padding.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning;
using SolsaRel.Specialized.Custom;

namespace SolsaRel.Specialized.General
{
	public class HeaderBoxPanel : CustomUniColorPanel
	{
		private const int WantHeight = 46;
		private readonly Padding _initialPadding;

		public HeaderBoxPanel()
		{
			base.Padding = new Padding(12,6,7,5);
			// Read after base.Padding is set, so this holds (12,6,7,5) and is the value the hide
			// method restores.
			_initialPadding = Padding;
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new Padding Padding
		{
			get { return base.Padding; }
			// Empty setter, so neither the designer nor callers can change the padding; only the
			// Notify methods do, through base.Padding.
			set { }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override Size MinimumSize
		{
			get { return new Size(0, WantHeight); }
			set { }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Size MaximumSize
		{
			// 16384 sets the width limit; both limits are 46, so only the width can vary.
			get { return new Size(16384, WantHeight); }
			set { }
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Color BackColor
		{
			get { return SkinHelper.HeaderAreaBackgroundColor; }
			set { base.BackColor = SkinHelper.HeaderAreaBackgroundColor; }
		}

		/// <summary>
		/// The right padding is twice the initial right padding plus the icon width. A 16 px icon
		/// gives 7 * 2 + 16 = 30.
		/// </summary>
		internal void NotifyShowHoverIconVisible(Size iconSize)
		{
			Padding wantPadding = new Padding(
				_initialPadding.Left,
				_initialPadding.Top,
				_initialPadding.Right * 2 + iconSize.Width,
				_initialPadding.Bottom);
			base.Padding = wantPadding;
			Invalidate();
		}

		internal void NotifyHideHoverIconVisible()
		{
			base.Padding = _initialPadding;
			Invalidate();
		}
	}
}
