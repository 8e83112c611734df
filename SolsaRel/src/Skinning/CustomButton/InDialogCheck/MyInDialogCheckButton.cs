/*
 * Check button for dialogs that turns glyph skinning off, uses the shared button margin and the
 * dialog font, and outside design mode builds MyInDialogCheckButtonViewInfo.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Skinning.CustomTextEdit;

namespace SolsaRel.Skinning.CustomButton.InDialogCheck
{
    [Designer(typeof(MyButtonCustomerDesigner))]
    public class MyInDialogCheckButton : CheckButton
    {
        public MyInDialogCheckButton()
        {
            if (!DesignMode)
                AllowGlyphSkinning = DefaultBoolean.False;
        }

        protected override Padding DefaultMargin
        {
            get { return MySimpleButton.ButtonDefaultMargin; }
        }

        public bool WantDrawFocusRectangle { get; set; }

        /// <summary>
        /// WantDrawFocusRectangle is reset only outside design mode, and any earlier true value is
        /// overwritten then. The font is applied in both modes.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (!DesignMode)
            {
                WantDrawFocusRectangle = false;
            }
            Appearance.Font = SkinHelper.DialogNormalControlFont;
        }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            return !DesignModeHelper.IsDesignMode ? new MyInDialogCheckButtonViewInfo(this) : base.CreateViewInfo();
        }
    }
}
