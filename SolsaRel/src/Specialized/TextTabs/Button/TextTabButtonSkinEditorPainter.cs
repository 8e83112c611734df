/*
 * Paints a DevExpress editor button from its owning TextTabButton's checked and hot state, taking
 * colours, frame and skin element from the owner's Owner.Dimensions. With no owner it falls back
 * to the dialog text colour, frame 0 and the base skin element.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using SolsaRel.Skinning;

namespace SolsaRel.Specialized.TextTabs.Button
{
	public class TextTabButtonSkinEditorPainter : SkinEditorButtonPainter
	{
		private readonly TextTabButton _owner;

		public TextTabButtonSkinEditorPainter(ISkinProvider provider, TextTabButton owner)
			: base(provider)
		{
			_owner = owner;
		}

		protected override Color GetForeColor(EditorButtonObjectInfoArgs e)
		{
			if (_owner == null)
			{
				return SkinHelper.DialogButtonTextColor;
			}
			var state = _owner.GetViewInfo().State;
			if (_owner.Checked)
			{
				if (!state.HasFlag(ObjectState.Hot))
				{
					return _owner.Owner.Dimensions.SelectedNormalTextColor;
				}
				return _owner.Owner.Dimensions.SelectedHoverTextColor;
			}
			if (!state.HasFlag(ObjectState.Hot))
			{
				return _owner.Owner.Dimensions.UnselectedNormalTextColor;
			}
			return _owner.Owner.Dimensions.UnselectedHoverTextColor;
		}
		/// <summary>
		/// Unless AllowMoreHoverStyles hands the choice to the base class, three frames are used: 1
		/// when checked, whatever the hover state; otherwise 2 when hot, else 0.
		/// </summary>
		protected override int CalcImageIndexCore(ObjectState state)
		{
			if (_owner == null)
			{
				return 0;
			}
			if (_owner.Owner.Dimensions.AllowMoreHoverStyles)
			{
				return base.CalcImageIndexCore(state);
			}
			if (_owner.Checked)
			{
				return 1;
			}
			if (!state.HasFlag(ObjectState.Hot))
			{
				return 0;
			}
			return 2;
		}

		/// <summary>
		/// Outside the designer, the element is looked up by name in the common skin of the active
		/// default look and feel.
		/// </summary>
		protected override SkinElement GetSkinElement(EditorButtonObjectInfoArgs e, ButtonPredefines kind)
		{
			if (DesignModeHelper.IsDesignMode || _owner == null)
			{
				return base.GetSkinElement(e, kind);
			}

			var skin = CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel);
			SkinElement element = skin[_owner.Owner.Dimensions.SkinElementName];
			return element;
		}

		/// <summary>
		/// Left empty, so no focus rectangle is drawn.
		/// </summary>
		protected override void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
		{
		}
	}
}
