/*
 * Configures how a PageTemplateButton is drawn. Outside design mode it swaps the stock DevExpress
 * skin element and painter for custom ones, using the skin element named in the owner's dimensions
 * settings. Animation is always off.
 */
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using System;

namespace SolsaRel.Specialized.PageTemplateSelection.Button
{
    public class PageTemplateButtonViewInfo : SimpleButtonViewInfo
    {
        private readonly PageTemplateButton _owner;

        public PageTemplateButtonViewInfo(PageTemplateButton owner)
            : base(owner)
        {
            _owner = owner;
        }

        public override Boolean AllowAnimation
        {
            get
            {
                return false;
            }
        }
        
        protected override SkinElement GetSkinElement(String commonElement)
        {
            // _owner is assigned only after base(owner) returns, so any call made during the base
            // constructor sees null here and falls back to the base element.
            if (DesignModeHelper.IsDesignMode || _owner == null)
                return base.GetSkinElement(commonElement);

            Skin skin = CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel);
            // The commonElement argument is ignored. The element comes from the common skin of the
            // default look and feel, named by SkinElementName.
            SkinElement skinElement = skin[_owner.Owner.Dimensions.SkinElementName];

            return skinElement;
        }

        protected override EditorButtonPainter GetButtonPainter()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.GetButtonPainter();

            return new PageTemplateButtonSkinEditorPainter(null, _owner);
        }

    }
}
