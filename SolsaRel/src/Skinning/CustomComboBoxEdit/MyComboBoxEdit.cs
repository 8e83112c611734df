using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SolsaRel.General;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;
using SolsaRel.Skinning.CustomTextEdit.Normal;

namespace SolsaRel.Skinning.CustomComboBoxEdit
{
    /// <summary>
    /// Skinned drop-down list; with a DisplayMember, items show that property's value.
    /// </summary>
    public class MyComboBoxEdit : ComboBoxEdit, IMyBorderSkinInfoProvider
    {
        public MyBorderSkinInfo BorderSkinInfo { get; private set; }

        /// <summary>
        /// Name of the item property whose value the list shows; empty shows the item's text.
        /// </summary>
        [DefaultValue("")]
        public string DisplayMember { get; set; }

        [DefaultValue(true)]
        public bool WantHoverBorder { get; set; }

        [DefaultValue(true)]
        public bool WantFocusBorder { get; set; }

        [DefaultValue(true)]
        public bool WantDisabledBorder { get; set; }

        static MyComboBoxEdit()
        {
            RepositoryItemMyComboBoxEdit.Register();
        }

        public MyComboBoxEdit()
            : this(MyBorderSkinInfo.Default)
        {
        }

        public MyComboBoxEdit(MyBorderSkinInfo skinInfo)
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
            get { return RepositoryItemMyComboBoxEdit.EditorName; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemMyComboBoxEdit Properties
        {
            get { return base.Properties as RepositoryItemMyComboBoxEdit; }
        }
    }
}
