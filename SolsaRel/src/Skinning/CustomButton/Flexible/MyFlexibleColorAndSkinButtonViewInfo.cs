/*
 * Supplies view info for a flexible button that, outside design mode, draws with a skin element
 * whose name the owning button chooses, and hands painting to a painter bound to that button. Both
 * overrides use the owner given to the constructor or, if that is null, the control held by the
 * base class.
 */
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomButton.Flexible
{
    public class MyFlexibleColorAndSkinButtonViewInfo : SimpleButtonViewInfo
    {
        private readonly MyFlexibleColorAndSkinButton _owner;

        public MyFlexibleColorAndSkinButtonViewInfo(MyFlexibleColorAndSkinButton owner) : base(owner)
        {
            _owner = owner;
        }

        protected override SkinElement GetSkinElement(string commonElement)
        {
            MyFlexibleColorAndSkinButton owner = _owner ?? (MyFlexibleColorAndSkinButton)OwnerControl;
            // In design mode or with no owner, the default element is kept. Otherwise the element
            // is looked up by the owner's chosen name in the active skin, and the result is
            // returned unchecked.
            if (DesignModeHelper.IsDesignMode || owner == null) return base.GetSkinElement(commonElement);

            Skin skin = CommonSkins.GetSkin(UserLookAndFeel.Default.ActiveLookAndFeel);
            SkinElement skinElement = skin[owner.GetSkinElementName()];

            return skinElement;
        }

        protected override DevExpress.XtraEditors.Drawing.EditorButtonPainter GetButtonPainter()
        {
            if (DesignModeHelper.IsDesignMode) return base.GetButtonPainter();

            // A new painter is built on each call, with no skin provider.
            return new MyFlexibleColorAndSkinButtonSkinEditorPainter(null, _owner ?? (MyFlexibleColorAndSkinButton)OwnerControl);
        }
    }
}
