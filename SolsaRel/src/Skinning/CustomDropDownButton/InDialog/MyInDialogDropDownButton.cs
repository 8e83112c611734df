/*
 * Gives a dialog drop-down button its own skin element name and a text color that depends on hover
 * state. Both values come from overrides of the flexible color-and-skin base button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using SolsaRel.Skinning.CustomDropDownButton.Flexible;
using SolsaRel.Skinning.CustomTextEdit;

namespace SolsaRel.Skinning.CustomDropDownButton.InDialog
{
  [Designer(typeof(MyButtonCustomerDesigner))]
  public class MyInDialogDropDownButton : MyFlexibleColorAndSkinDropDownButton
  {
    protected internal override String GetSkinElementName()
    {
      return "ButtonRalvenorInDialog";
    }

    protected internal override Color GetForeColor(DevExpress.Utils.Drawing.ObjectState state)
    {
      // HasFlag tests only the Hot bit, so combined states such as Hot with Pressed also get the
      // hover color. Every other state falls through to the normal color.
      if (state.HasFlag(DevExpress.Utils.Drawing.ObjectState.Hot))
      {
        return Skinning.SkinHelper.InDialogButtonHoverTextColor;
      }
      return Skinning.SkinHelper.InDialogButtonNormalTextColor;
    }
  }
}
