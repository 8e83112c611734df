/*
 * Skinned button with glyph skinning and focusability locked off, and with font and margin taken
 * from shared settings. It exposes virtual hooks for the skin element name, text colour and
 * focus-rectangle colour, which subclasses such as MyInDialogButton override. Outside design mode
 * it builds MyFlexibleColorAndSkinButtonViewInfo; in the designer the stock view info is used.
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

namespace SolsaRel.Skinning.CustomButton.Flexible
{
    [Designer(typeof(MyButtonCustomerDesigner))]
    public class MyFlexibleColorAndSkinButton : SimpleButton, IMyButtonOffsetsProvider
    {
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DefaultBoolean AllowGlyphSkinning
        {
            get { return DefaultBoolean.False; }
            set { base.AllowGlyphSkinning = DefaultBoolean.False; }
        }

        /// <summary>
        /// These offsets come from IMyButtonOffsetsProvider. They are plain virtual
        /// auto-properties, and nothing in this class reads them.
        /// </summary>
        public virtual Point InternalImageOffset { get; set; }

        public virtual Point InternalCaptionOffset { get; set; }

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

        /// <summary>
        /// Only the Hot flag matters, so any state containing Hot, such as Hot | Pressed, gets the
        /// hover colour.
        /// </summary>
        protected internal virtual Color GetFocusRectangleColor(ObjectState state)
        {
            if (!state.HasFlag(ObjectState.Hot))
                return SkinHelper.DialogButtonFocusRectangleNormalColor;
            return SkinHelper.DialogButtonFocusRectangleHoverColor;
        }

        public bool WantDrawFocusRectangle { get; set; }

        /// <summary>
        /// Runs at creation and overwrites earlier assignments. A WantDrawFocusRectangle set to
        /// true before this point is reset to false, so it has to be set afterwards.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            AllowGlyphSkinning = DefaultBoolean.False;
            WantDrawFocusRectangle = false;
            Appearance.Font = SkinHelper.DialogButtonFont;
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool AllowFocus
        {
            get { return false; }
            set
            {
                base.AllowFocus = false;
            }
        }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            return !DesignModeHelper.IsDesignMode ? new MyFlexibleColorAndSkinButtonViewInfo(this) : base.CreateViewInfo();
        }
    }
}
