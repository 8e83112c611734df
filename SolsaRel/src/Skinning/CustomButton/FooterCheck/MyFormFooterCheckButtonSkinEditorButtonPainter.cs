/*
 * Paints footer check buttons the same way as footer simple buttons: "ButtonRalvenorFooter"
 * background, owner-offset captions, no focus rectangle, and the kind image drawn as enabled. It
 * also owns DoGetForeColor, the state-to-color rule that the footer simple button painter calls as
 * well.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using SolsaRel.Skinning.CustomButton.Normal;

namespace SolsaRel.Skinning.CustomButton.FooterCheck
{
    public class MyFormFooterCheckButtonSkinEditorButtonPainter : SkinEditorButtonPainter
    {
        private readonly MyFormFooterCheckButton _owner;

        public MyFormFooterCheckButtonSkinEditorButtonPainter(ISkinProvider provider, MyFormFooterCheckButton owner) : base(provider)
        {
            _owner = owner;
            // The constructor body runs after the base constructor, so _owner is set only here;
            // the inner painter is rebuilt so that it holds the owner.
            fButtonPainter = doCreatePainter();
        }

        protected override ObjectPainter CreatePainter()
        {
            return doCreatePainter();
        }

        private ObjectPainter doCreatePainter()
        {
            if (DesignModeHelper.IsDesignMode) return base.CreatePainter();
            return new MySkinElementPainter(_owner);
        }

        internal static Color DoGetForeColor(ObjectState state)
        {
            // Flags are checked by priority. Disabled wins over all others. Hot with Pressed gives
            // HoverSelected, and Hot alone gives Hover. Pressed without Hot gives Selected, and
            // anything else gives Normal. For example, Hot|Pressed|Disabled gives Disabled, and
            // Pressed alone gives Selected.
            Color fore;
            if (state.HasFlag(ObjectState.Disabled))
                fore = SkinHelper.FooterButtonColors.Disabled;
            else if (state.HasFlag(ObjectState.Hot))
                fore = state.HasFlag(ObjectState.Pressed) ? SkinHelper.FooterButtonColors.HoverSelected : SkinHelper.FooterButtonColors.Hover;
            else if (state.HasFlag(ObjectState.Pressed))
                fore = SkinHelper.FooterButtonColors.Selected;
            else
                fore = SkinHelper.FooterButtonColors.Normal;
            return fore;
        }

        protected override Color GetForeColor(EditorButtonObjectInfoArgs e)
        {
            // The color depends on the owner's view-info state, not on the args passed in.
            ObjectState state = _owner.GetViewInfo().State;
            return DoGetForeColor(state);
        }

        protected override SkinElement GetSkinElement(EditorButtonObjectInfoArgs e, ButtonPredefines kind)
        {
            if (DesignModeHelper.IsDesignMode) return base.GetSkinElement(e, kind);
            Skin skin = CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel);
            SkinElement skinElement = skin["ButtonRalvenorFooter"];
            return skinElement;
        }

        /// <summary>
        /// Empty on purpose, so no focus rectangle is drawn.
        /// </summary>
        protected override void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
        }

        protected override void DrawKindImage(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
            bool disabled = e.State.HasFlag(ObjectState.Disabled);
            // Disabled is removed just for the base draw and put back only if it was present, so
            // the kind image keeps the enabled look.
            e.State &= ~ObjectState.Disabled;
            base.DrawKindImage(e, rect);
            if (disabled) e.State |= ObjectState.Disabled;
        }
    }
}
