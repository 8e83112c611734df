using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SolsaRel.General;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;
using SolsaRel.Skinning.CustomTextEdit.Normal;

namespace SolsaRel.Skinning.CustomDateEdit
{
    /// <summary>
    /// Skinned date editor with the dialog font and the state border of the skinned editors.
    /// </summary>
    public class MyDateEdit : DateEdit, IMyBorderSkinInfoProvider
    {
        public MyBorderSkinInfo BorderSkinInfo { get; private set; }

        [DefaultValue(true)]
        public bool WantHoverBorder { get; set; }

        [DefaultValue(true)]
        public bool WantFocusBorder { get; set; }

        [DefaultValue(true)]
        public bool WantDisabledBorder { get; set; }

        static MyDateEdit()
        {
            RepositoryItemMyDateEdit.Register();
        }

        public MyDateEdit()
            : this(MyBorderSkinInfo.Default)
        {
        }

        public MyDateEdit(MyBorderSkinInfo skinInfo)
        {
            BorderSkinInfo = skinInfo;
            WantHoverBorder = true;
            WantFocusBorder = true;
            WantDisabledBorder = true;

            // At run time the view info is rebuilt once the border info is known.
            if (!DesignModeHelper.IsDesignMode && !BorderSkinInfo.IsEmpty())
            {
                this.SetField("_viewInfo", Properties.CreateViewInfo());
            }
        }

        protected override Padding DefaultMargin
        {
            get { return MyTextEdit.DefMargin; }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            ViewInfo.Appearance.Font = SkinHelper.DialogNormalControlFont;
            ForeColor = SkinHelper.DialogElementTextColor;
            ViewInfo.AppearanceDisabled.ForeColor = SkinHelper.DisabledTextColor;
            ViewInfo.AppearanceDisabled.Options.UseForeColor = true;
        }

        public override string EditorTypeName
        {
            get { return RepositoryItemMyDateEdit.EditorName; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemMyDateEdit Properties
        {
            get { return base.Properties as RepositoryItemMyDateEdit; }
        }
    }
}
