/*
 * View info for footer simple buttons. Outside design mode it resolves every skin element request
 * to the active skin's "ButtonRalvenorFooter", whatever common element is asked for. It also
 * creates a MyFormFooterSimpleButtonSkinEditorPainter for the owner with no skin provider. In
 * design mode both lookups keep the base behavior.
 */
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomButton.Footer
{
    public class MyFormFooterSimpleButtonViewInfo : SimpleButtonViewInfo
    {
        private readonly MyFormFooterSimpleButton _owner;

        public MyFormFooterSimpleButtonViewInfo(MyFormFooterSimpleButton owner) : base(owner)
        {
            _owner = owner;
        }

        protected override SkinElement GetSkinElement(string commonElement)
        {
            if (DesignModeHelper.IsDesignMode) return base.GetSkinElement(commonElement);

            Skin skin = CommonSkins.GetSkin(UserLookAndFeel.Default.ActiveLookAndFeel);
            SkinElement skinElement = skin["ButtonRalvenorFooter"];

            return skinElement;
        }

        protected override EditorButtonPainter GetButtonPainter()
        {
            if (DesignModeHelper.IsDesignMode) return base.GetButtonPainter();

            // Each call returns a fresh painter.
            return new MyFormFooterSimpleButtonSkinEditorPainter(null, _owner);
        }
    }
}
