/*
 * Drop-down counterpart of the flexible button. It has the same margin, font, skin element name
 * and colour hooks, plus a flag for centring the drop-down arrow. Outside design mode it builds
 * MyFlexibleColorAndSkinDropDownButtonViewInfo; in the designer the stock view info is used.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Skinning.CustomTextEdit;

namespace SolsaRel.Skinning.CustomDropDownButton.Flexible
{
    [Designer(typeof(MyButtonCustomerDesigner))]
    public class MyFlexibleColorAndSkinDropDownButton : DropDownButton, IMyButtonOffsetsProvider
    {
        /// <summary>
        /// Unlike on the flexible button, these offsets are not virtual.
        /// </summary>
        public Point InternalImageOffset { get; set; }

        public Point InternalCaptionOffset { get; set; }

        protected override Padding DefaultMargin
        {
            get { return MySimpleButton.ButtonDefaultMargin; }
        }

        protected internal virtual string GetSkinElementName()
        {
            return "Button";
        }

        protected internal virtual Color GetForeColor(ObjectState state)
        {
            return SkinHelper.DialogButtonTextColor;
        }

        protected internal virtual Color GetFocusRectangleColor(ObjectState state)
        {
            // Only the Hot flag matters, so a state such as Hot | Pressed gets the hover colour.
            if (!state.HasFlag(ObjectState.Hot))
                return SkinHelper.DialogButtonFocusRectangleNormalColor;
            return SkinHelper.DialogButtonFocusRectangleHoverColor;
        }

        public bool WantDrawFocusRectangle { get; set; }

        public bool WantCenterDropDownArrow { get; set; }

        /// <summary>
        /// Outside design mode the focus rectangle is enabled and the button leaves the tab order.
        /// Glyph skinning, the font and arrow centring are set in both modes, so a
        /// WantCenterDropDownArrow of false set earlier is overwritten.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (!DesignMode)
            {
                ShowFocusRectangle = DefaultBoolean.True;
                TabStop = false;
            }
            AllowGlyphSkinning = DefaultBoolean.False;
            Appearance.Font = SkinHelper.DialogButtonFont;

            WantCenterDropDownArrow = true;
        }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            return !DesignModeHelper.IsDesignMode ? new MyFlexibleColorAndSkinDropDownButtonViewInfo(this) : base.CreateViewInfo();
        }
    }
}
