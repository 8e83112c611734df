/*
 * Paints footer simple buttons outside design mode. The background comes from the active skin's
 * "ButtonRalvenorFooter" element, and captions go through MySkinElementPainter so the owner's
 * caption offset applies. Text color follows the owner's view-info state through the color rule
 * shared with the footer check painter. No focus rectangle is drawn, and the kind image is drawn
 * with the enabled look. In design mode the base painter and element are used.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Skinning.CustomButton.FooterCheck;

namespace SolsaRel.Skinning.CustomButton.Footer
{
    public class MyFormFooterSimpleButtonSkinEditorPainter : SkinEditorButtonPainter
    {
        private readonly MyFormFooterSimpleButton _owner;

        public MyFormFooterSimpleButtonSkinEditorPainter(ISkinProvider provider, MyFormFooterSimpleButton owner) : base(provider)
        {
            _owner = owner;
            // _owner is assigned only after the base constructor has run, so the inner painter is
            // rebuilt here, where the owner is known.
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

        protected override Color GetForeColor(EditorButtonObjectInfoArgs e)
        {
            // The state is read from the owner's view info rather than from e.State, so the text
            // color tracks the control's own hot, pressed and disabled state.
            DevExpress.Utils.Drawing.ObjectState state = _owner.GetViewInfo().State;
            return MyFormFooterCheckButtonSkinEditorButtonPainter.DoGetForeColor(state);
        }

        protected override SkinElement GetSkinElement(EditorButtonObjectInfoArgs e, ButtonPredefines kind)
        {
            if (DesignModeHelper.IsDesignMode) return base.GetSkinElement(e, kind);
            Skin skin = CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel);
            SkinElement skinElement = skin["ButtonRalvenorFooter"];
            return skinElement;
        }

        /// <summary>
        /// Left empty, so footer buttons never show a focus rectangle.
        /// </summary>
        protected override void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
        }

        protected override void DrawKindImage(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
            bool disabled = e.State.HasFlag(ObjectState.Disabled);
            // Disabled is cleared only around the base call and restored only if it was set, so
            // the image draws as enabled while later drawing still sees the real state.
            e.State &= ~ObjectState.Disabled;
            base.DrawKindImage(e, rect);
            if (disabled) e.State |= ObjectState.Disabled;
        }
    }
}
