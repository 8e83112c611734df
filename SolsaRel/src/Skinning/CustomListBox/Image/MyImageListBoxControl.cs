/*
 * An image list box that uses the shared text edit default margin. After base creation, it sets
 * the dialog normal font from the skin helper.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace SolsaRel.Skinning.CustomListBox.Image
{
    public class MyImageListBoxControl : ImageListBoxControl
    {
        protected override Padding DefaultMargin
        {
            get
            {
                return SolsaRel.Skinning.CustomTextEdit.Normal.MyTextEdit.DefMargin;
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            this.Font = SkinHelper.DialogNormalControlFont;
        }
    }
}
