using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning.CustomButton.Normal;

namespace SolsaRel.Skinning.CustomDropDownButton.Normal
{
    /// <summary>
    /// Dialog drop-down button: text and arrow in the dialog button colour, painted by
    /// MyDropDownButtonSkinEditorPainter.
    /// </summary>
    public class MyDropDownButton : DropDownButton
    {
        protected override Padding DefaultMargin
        {
            get { return MySimpleButton.ButtonDefaultMargin; }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            Appearance.Font = SkinHelper.DialogButtonFont;
        }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.CreateViewInfo();

            return new MyDropDownButtonViewInfo(this);
        }

        private class MyDropDownButtonViewInfo : DropDownButtonViewInfo
        {
            public MyDropDownButtonViewInfo(MyDropDownButton owner)
                : base(owner)
            {
            }

            protected override EditorButtonPainter GetButtonPainter()
            {
                return new MyDropDownButtonSkinEditorPainter(OwnerControl.LookAndFeel, (MyDropDownButton)OwnerControl);
            }
        }
    }
}
