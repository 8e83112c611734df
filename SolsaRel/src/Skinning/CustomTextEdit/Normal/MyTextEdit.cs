using System.ComponentModel;
using System.Windows.Forms;
using SolsaRel.General;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;

namespace SolsaRel.Skinning.CustomTextEdit.Normal
{
    /// <summary>
    /// Single-line skinned text editor: dialog font and colours, and a border painted by state
    /// from the skin's text border elements.
    /// </summary>
    [Designer(typeof(MySingleLineInputCustomerDesigner))]
    public class MyTextEdit : ExtendedManagedCueTextEdit, IMyBorderSkinInfoProvider
    {
        /// <summary>
        /// The margin of all skinned editors and lists.
        /// </summary>
        public static Padding DefMargin
        {
            get { return new Padding(3, 3, 3, 3); }
        }

        public MyBorderSkinInfo BorderSkinInfo { get; private set; }

        [DefaultValue(true)]
        public bool WantHoverBorder { get; set; }

        [DefaultValue(true)]
        public bool WantFocusBorder { get; set; }

        [DefaultValue(true)]
        public bool WantDisabledBorder { get; set; }

        static MyTextEdit()
        {
            RepositoryItemMyTextEdit.Register();
        }

        public MyTextEdit()
            : this(MyBorderSkinInfo.Default)
        {
        }

        public MyTextEdit(MyBorderSkinInfo skinInfo)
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
            get { return DefMargin; }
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
            get { return RepositoryItemMyTextEdit.EditorName; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemMyTextEdit Properties
        {
            get { return base.Properties as RepositoryItemMyTextEdit; }
        }
    }
}
