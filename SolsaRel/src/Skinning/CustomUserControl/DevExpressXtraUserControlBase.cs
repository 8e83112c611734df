using DevExpress.XtraEditors;
using SolsaRel.General.UIUpdating;

namespace SolsaRel.Skinning.CustomUserControl
{
    /// <summary>
    /// Skinned user control base whose derived controls refresh their state in DoUpdateUI.
    /// </summary>
    public class DevExpressXtraUserControlBase : XtraUserControl, IUpdateUI
    {
        public DevExpressXtraUserControlBase()
        {
            Font = SkinHelper.DialogNormalControlFont;
            ForeColor = SkinHelper.DialogElementTextColor;
        }

        public virtual void DoUpdateUI(UpdateUIInformation information)
        {
        }

        public virtual void PerformUpdateUI(object userState = null)
        {
            UpdateUIHelper.PerformUpdateUI(this, this, userState);
        }
    }
}
