/*
 * Defines a drop-down button for form footers that styles itself when it is created. Outside
 * design mode, it lays itself out through a custom view info. Its margin comes from the shared
 * simple-button default so both kinds of button use one value, and the designer attribute attaches
 * a custom designer.
 */
using System.Windows.Forms;
using System.Drawing;


using DevExpress.Data.Filtering;

using DevExpress.Data.Access;

using Padding = System.Windows.Forms.Padding;

using ObjectState = DevExpress.Utils.Drawing.ObjectState;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.Skins;
using System.Drawing.Imaging;
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Skinning.CustomButtonEdit;
using SolsaRel.Skinning.CustomTextEdit;

namespace SolsaRel.Skinning.CustomDropDownButton.Footer
{
    [System.ComponentModel.Designer(typeof(MyButtonCustomerDesigner))]
    public class MyFormFooterDropDownButton : DropDownButton
    {
        protected override Padding DefaultMargin
        {
            get
            {
                return MySimpleButton.ButtonDefaultMargin;
            }
        }

        /// <summary>
        /// Set to true each time the control is created, so any value assigned before creation is
        /// overwritten.
        /// </summary>
        public bool WantCenterDropDownArrow { get; set; }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // Focus rectangle and tab stop are turned off only at run time; in the designer they
            // keep their values.
            if (!this.DesignMode)
            {
                this.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
                this.TabStop = false; 
            }

            this.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;

            // The shared dialog button font replaces any appearance font set before creation.
            this.Appearance.Font = SkinHelper.DialogButtonFont;

            WantCenterDropDownArrow = true;
        }

        protected override DevExpress.XtraEditors.ViewInfo.BaseStyleControlViewInfo CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return base.CreateViewInfo();
            }
            else
            {
                return new MyFormFooterDropDownButtonViewInfo(this);
            }
        }
    }
}
