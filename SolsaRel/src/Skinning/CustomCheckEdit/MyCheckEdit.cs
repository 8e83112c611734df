using System.ComponentModel;
using DevExpress.XtraEditors;

namespace SolsaRel.Skinning.CustomCheckEdit
{
    /// <summary>
    /// Skinned check box with the dialog font and colours, painted by MyCheckEditViewInfo.
    /// </summary>
    public class MyCheckEdit : CheckEdit
    {
        static MyCheckEdit()
        {
            RepositoryItemMyCheckEdit.Register();
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            Properties.Appearance.Font = SkinHelper.DialogNormalControlFont;
            Properties.Appearance.ForeColor = SkinHelper.DialogElementTextColor;
        }

        public override string EditorTypeName
        {
            get { return RepositoryItemMyCheckEdit.EditorName; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemMyCheckEdit Properties
        {
            get { return base.Properties as RepositoryItemMyCheckEdit; }
        }
    }
}
