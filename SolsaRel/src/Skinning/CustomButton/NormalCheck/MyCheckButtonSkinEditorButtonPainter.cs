/*
 * Button painter for check buttons. It draws a focus rectangle in the skin helper's focus color
 * when there is no owner or the owner allows it. It also draws the kind image with the disabled
 * flag cleared for the duration of the base call.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;

namespace SolsaRel.Skinning.CustomButton.NormalCheck
{
    public class MyCheckButtonSkinEditorButtonPainter : SkinEditorButtonPainter
    {
        private readonly MyCheckButton _owner;

        public MyCheckButtonSkinEditorButtonPainter(ISkinProvider provider, MyCheckButton owner) : base(provider)
        {
            _owner = owner;
        }

        protected override void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
            if (_owner == null || _owner.WantDrawFocusRectangle)
            {
                // The rectangle moves 1 left and 1 down, and its height drops by 2. Subtracting -2
                // widens it by 2, so (10,10,80,20) becomes (9,11,82,18).
                rect.Offset(-1, 1);
                rect.Height -= 2;
                rect.Width -= -2;
                e.Paint.DrawFocusRectangle(e.Graphics, rect, SkinHelper.ButtonFocusRectangleColor, Color.Empty);
            }
        }

        //при DarkSkin без этого кода текст кнопки выводился красным
        protected override void DrawKindImage(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
            bool disabled = e.State.HasFlag(ObjectState.Disabled);
            // The flag is restored only if it was set before, so an enabled state is left
            // unchanged.
            e.State &= ~ObjectState.Disabled;
            base.DrawKindImage(e, rect);
            if (disabled) e.State |= ObjectState.Disabled;
        }
    }
}
