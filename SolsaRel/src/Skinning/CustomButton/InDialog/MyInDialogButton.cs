/*
 * Specialises the flexible button for dialogs by naming a different skin element. Its text colour
 * switches between normal and hover according to the Hot flag alone, and everything else is
 * inherited.
 */
using System.ComponentModel;
using System.Drawing;
using SolsaRel.Skinning.CustomButton.Flexible;
using SolsaRel.Skinning.CustomTextEdit;

namespace SolsaRel.Skinning.CustomButton.InDialog
{
    [Designer(typeof(MyButtonCustomerDesigner))]
    public class MyInDialogButton : MyFlexibleColorAndSkinButton
    {
        protected internal override string GetSkinElementName()
        {
            return "ButtonRalvenorInDialog";
        }

        protected internal override Color GetForeColor(DevExpress.Utils.Drawing.ObjectState state)
        {
            return !state.HasFlag(DevExpress.Utils.Drawing.ObjectState.Hot) ?
                SkinHelper.InDialogButtonNormalTextColor : SkinHelper.InDialogButtonHoverTextColor;
        }
    }
}
