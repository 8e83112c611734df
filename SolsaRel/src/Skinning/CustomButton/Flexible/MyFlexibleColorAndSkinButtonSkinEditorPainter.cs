/*
 * Paints an owner button's editor button with the owner's colors, skin element, image offset and
 * focus rectangle. In design mode the stock painter and skin element are used instead. Without an
 * owner, the stock skin element and focus rectangle are used, and the text takes the dialog button
 * text color. The constructor stores the owner before it builds the inner painter, because
 * doCreatePainter hands that owner to MySkinElementPainter.
 */
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using SolsaRel.Skinning.CustomButton.Normal;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using System.Drawing;

namespace SolsaRel.Skinning.CustomButton.Flexible
{
	public class MyFlexibleColorAndSkinButtonSkinEditorPainter : SkinEditorButtonPainter
	{
		readonly MyFlexibleColorAndSkinButton _owner;

		public MyFlexibleColorAndSkinButtonSkinEditorPainter(ISkinProvider provider, MyFlexibleColorAndSkinButton owner)
			: base(provider)
		{
			_owner = owner;

			// Runs after _owner is assigned, so the painter built here gets the real owner rather
			// than null.
			fButtonPainter = doCreatePainter();
		} // MyFlexibleColorAndSkinButtonSkinEditorPainter

		protected override Color GetForeColor(DevExpress.XtraEditors.Drawing.EditorButtonObjectInfoArgs e)
		{
			if (_owner == null)
				return SkinHelper.DialogButtonTextColor;

			// The color follows the owner's own view-info state, not the state carried in e.
			ObjectState objectState = _owner.GetViewInfo().State;
			return _owner.GetForeColor(objectState);
		} // GetForeColor

		protected override void DrawKindImage(EditorButtonObjectInfoArgs e, System.Drawing.Rectangle rect)
		{
			if (_owner != null)
			{
				rect.Offset(_owner.InternalImageOffset);
			}

			// The Disabled flag is cleared only while the base draws the image, so the image keeps
			// its enabled look. It is put back afterwards so that later painting from the same
			// args still sees the button as disabled.
			bool isDisabled = e.State.HasFlag(ObjectState.Disabled);
			e.State &= ~ObjectState.Disabled;

			base.DrawKindImage(e, rect);

			if (isDisabled)
			{
				e.State |= ObjectState.Disabled;
			}
		} // DrawKindImage

		protected override ObjectPainter CreatePainter()
		{
			return doCreatePainter();
		} // CreatePainter

		ObjectPainter doCreatePainter()
		{
			if (DesignModeHelper.IsDesignMode)
				return base.CreatePainter();

			return new MySkinElementPainter(_owner);
		} // doCreatePainter

		protected override SkinElement GetSkinElement(EditorButtonObjectInfoArgs e, ButtonPredefines kind)
		{
			if (DesignModeHelper.IsDesignMode || _owner == null)
				return base.GetSkinElement(e, kind);

			// The element comes from the common skin of the default look and feel, looked up by
			// the name the owner supplies.
			Skin commonSkin = CommonSkins.GetSkin(UserLookAndFeel.Default.ActiveLookAndFeel);

			SkinElement buttonEditSkinElement = commonSkin[_owner.GetSkinElementName()];
			return buttonEditSkinElement;
		} // GetSkinElement

		protected override void DrawFocusRect(DevExpress.XtraEditors.Drawing.EditorButtonObjectInfoArgs e, System.Drawing.Rectangle rect)
		{
			// With an owner that does not want a focus rectangle, neither branch runs and no focus
			// rectangle is drawn at all.
			if (_owner != null && _owner.WantDrawFocusRectangle)
			{
				var objectState = _owner == null ?
					e.State : _owner.GetViewInfo().State;

				rect.Offset(-1, 1);
				rect.Height -= 2;
				rect.Width -= -2;

				System.Drawing.Color frColor = _owner.GetFocusRectangleColor(objectState);

				e.Paint.DrawFocusRectangle(e.Graphics, rect, frColor, Color.Empty);
			}
			else if (_owner == null)
				base.DrawFocusRect(e, rect);
		} // DrawFocusRect
	} // class MyFlexibleColorAndSkinButtonSkinEditorPainter
}
