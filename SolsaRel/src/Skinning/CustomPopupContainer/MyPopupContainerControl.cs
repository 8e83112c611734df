/*
 * A popup container control that sets the dialog normal font from the skin helper after base
 * creation.
 */
using DevExpress.XtraEditors;

namespace SolsaRel.Skinning.CustomPopupContainer
{
    public class MyPopupContainerControl : PopupContainerControl
    {
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            this.Font = SkinHelper.DialogNormalControlFont;
        }
    }
}
