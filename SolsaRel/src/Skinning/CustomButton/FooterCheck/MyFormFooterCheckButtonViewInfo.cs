/*
 * View info for footer check buttons. Outside design mode it returns the active skin's
 * "ButtonRalvenorFooter" element for every request and creates a
 * MyFormFooterCheckButtonSkinEditorButtonPainter for the owner with no skin provider. Design mode
 * falls back to the base element and painter.
 */
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomButton.FooterCheck
{
    public class MyFormFooterCheckButtonViewInfo : SimpleButtonViewInfo
    {
        private readonly MyFormFooterCheckButton _owner;

        public MyFormFooterCheckButtonViewInfo(MyFormFooterCheckButton owner) : base(owner)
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

            // A new painter is created on each call.
            return new MyFormFooterCheckButtonSkinEditorButtonPainter(null, _owner);
        }
    }
}
