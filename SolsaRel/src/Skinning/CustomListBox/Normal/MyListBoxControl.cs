using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.General;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;
using SolsaRel.Skinning.CustomTextEdit.Normal;

namespace SolsaRel.Skinning.CustomListBox.Normal
{
    /// <summary>
    /// Skinned list box: dialog font, the state border of the skinned editors, and optionally no
    /// focus rectangle on the items.
    /// </summary>
    public class MyListBoxControl : ListBoxControl, IMyBorderSkinInfoProvider
    {
        public MyBorderSkinInfo BorderSkinInfo { get; private set; }

        [DefaultValue(true)]
        public bool WantHoverBorder { get; set; }

        [DefaultValue(true)]
        public bool WantFocusBorder { get; set; }

        [DefaultValue(true)]
        public bool WantDisabledBorder { get; set; }

        [DefaultValue(false)]
        public bool WantHideFocusRectangle { get; set; }

        public MyListBoxControl()
            : this(MyBorderSkinInfo.Default)
        {
        }

        public MyListBoxControl(MyBorderSkinInfo skinInfo)
        {
            BorderSkinInfo = skinInfo;
            WantHoverBorder = true;
            WantFocusBorder = true;
            WantDisabledBorder = true;

            // The base built its view info before the border info was known.
            if (!DesignModeHelper.IsDesignMode && !BorderSkinInfo.IsEmpty())
                ReflectionHelpers.SetField(this, "viewInfo", CreateViewInfo());
        }

        protected override Padding DefaultMargin
        {
            get { return MyTextEdit.DefMargin; }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            Font = SkinHelper.DialogNormalControlFont;
        }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.CreateViewInfo();

            return new MyListBoxControlViewInfo(this, this);
        }
    }
}
