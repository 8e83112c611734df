/*
 * Paints the in-dialog check button. It reads the owning button's state to choose the text colour
 * and draws from a fixed skin element outside design mode. It also draws an optional, adjusted
 * focus rectangle and draws the kind image as if enabled. With a null owner it falls back to the
 * base skin element and the default text colour, and the focus rectangle is always drawn.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;

namespace SolsaRel.Skinning.CustomButton.InDialogCheck
{
    public class MyInDialogCheckButtonSkinEditorButtonPainter : SkinEditorButtonPainter
    {
        private readonly MyInDialogCheckButton _owner;

        public MyInDialogCheckButtonSkinEditorButtonPainter(ISkinProvider provider, MyInDialogCheckButton owner)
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
            // The state comes from the owner's view info, not from e. If any of Hot, Pressed or
            // Selected is set, the dialog text colour is used; otherwise the base colour is.
            var state = _owner.GetViewInfo().State;
            if (state.HasFlag(ObjectState.Hot) || state.HasFlag(ObjectState.Pressed) || state.HasFlag(ObjectState.Selected))
            {
                return SkinHelper.DialogButtonTextColor;
            }
            return base.GetForeColor(e);
        }

        protected override SkinElement GetSkinElement(EditorButtonObjectInfoArgs e, ButtonPredefines kind)
        {
            if (DesignModeHelper.IsDesignMode || _owner == null)
            {
                return base.GetSkinElement(e, kind);
            }
            else
            {
                // kind is ignored here: every button kind draws with the same element from the
                // active skin of the default look and feel.
                Skin currentSkin = CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel);
                SkinElement skinElement = currentSkin["ButtonRalvenorInDialog"];
                return skinElement;
            }
        }

        protected override void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
            if (_owner != null && !_owner.WantDrawFocusRectangle)
                return;
            // Moves the rectangle 1 left and 1 down, makes it 2 shorter, and makes it 2 wider,
            // since subtracting -2 adds. For example, (10,10,80,24) becomes (9,11,82,22).
            rect.Offset(-1, 1);
            rect.Height -= 2;
            rect.Width -= -2;
            e.Paint.DrawFocusRectangle(e.Graphics, rect,
                SkinHelper.ButtonFocusRectangleColor, Color.Empty);
        }

        protected override void DrawKindImage(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
            // Clears Disabled so the base draws the image with its enabled look. The flag is then
            // put back because e is used by later painting; a state that lacked Disabled stays
            // without it.
            bool wasDisabled = e.State.HasFlag(ObjectState.Disabled);
            e.State &= ~ObjectState.Disabled;
            base.DrawKindImage(e, rect);
            if (wasDisabled)
                e.State |= ObjectState.Disabled;
        }
    }
}
